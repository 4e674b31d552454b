// Stand-in for the trigger part of Unity's physics step: OnTriggerEnter/OnTriggerExit between overlapping colliders, one of them a trigger, one with a rigidbody.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Triggers
	{
		static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		internal static void Step(List<(Collider collider, Rigidbody body, Bounds bounds)> all)
		{
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					var (a, ra, ba) = all[i];
					var (b, rb, bb) = all[j];
					if (!(a.isTrigger || b.isTrigger) || (ra == null && rb == null) || ra == rb) continue;
					if (ba.Intersects(bb)) now.Add((a, b));
				}
			}
			foreach ((Collider a, Collider b) in now)
			{
				if (s_Touching.Contains((a, b))) continue;
				Send(a, "OnTriggerEnter", b);
				Send(b, "OnTriggerEnter", a);
			}
			foreach ((Collider a, Collider b) in s_Touching)
			{
				if (now.Contains((a, b)) || a == null || b == null || !a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
				Send(a, "OnTriggerExit", b);
				Send(b, "OnTriggerExit", a);
			}
			s_Touching = now;
		}

		// Unity sends the message to the collider's object and to its rigidbody's object, disabled behaviours included.
		internal static void Send(Collider to, string message, object arg)
		{
			Invoke(to.gameObject, message, arg);
			Rigidbody body = to.attachedRigidbody;
			if (body != null && body.gameObject != to.gameObject) Invoke(body.gameObject, message, arg);
		}

		/// <summary>Calls the message with its argument (if any) on each behaviour of the object that has it.</summary>
		internal static void Invoke(GameObject go, string message, params object[] args)
		{
			foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
			{
				MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Array.ConvertAll(args, a => a.GetType()), null);
				if (m == null || b == null) continue;
				try
				{
					m.Invoke(b, args);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
			}
		}
	}
}
