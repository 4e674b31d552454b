// Stand-in for Final IK's LookAtIK and GrounderIK: the solvers hold their bones and weights; no pose is solved.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
	[Serializable]
	public class IKSolverLookAt
	{
		[Serializable]
		public class LookAtBone
		{
			public Transform transform;
		}

		public LookAtBone head = new LookAtBone();
		public LookAtBone[] spine = new LookAtBone[0];
		public float headWeight = 0.5f;
	}

	public class LookAtIK : MonoBehaviour
	{
		public IKSolverLookAt solver = new IKSolverLookAt();
	}

	public class GrounderIK : MonoBehaviour
	{
		public float weight = 1f;
	}
}
