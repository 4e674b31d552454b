// Stand-in for Easy Character Movement's vector extensions: a direction given relative to a transform, turned into world space.
using UnityEngine;

namespace ECM.Common
{
	public static class Extensions
	{
		public static Vector3 relativeTo(this Vector3 vector3, Transform relativeToThis, bool isPlanar = true)
		{
			if (!isPlanar) return relativeToThis.TransformDirection(vector3);
			Vector3 forward = relativeToThis.forward;
			forward.y = 0f;
			return forward.sqrMagnitude > 0f ? Quaternion.LookRotation(forward) * vector3 : vector3;
		}
	}
}
