// Stand-in for the trigger part of Unity's physics step: OnTriggerEnter/OnTriggerExit between overlapping colliders, one of them a trigger, one with a rigidbody; the 2D colliders likewise among themselves.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Triggers
	{
		static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider2D, Collider2D)> s_Touching2D = new HashSet<(Collider2D, Collider2D)>();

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
			s_Touching = Touch(s_Touching, now, "OnTriggerEnter", "OnTriggerExit", c => !c.enabled || !c.gameObject.activeInHierarchy, c => c.attachedRigidbody);
			Step2D();
		}

		// The 2D physics, which never meets the 3D: 2D colliders that overlap in their plane (x and y), one a trigger, one with a 2D rigidbody, get OnTriggerEnter2D/OnTriggerExit2D.
		static void Step2D()
		{
			var all = new List<Collider2D>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
				{
					if (c is Collider2D col && col.enabled) all.Add(col);
				}
			}
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider2D a = all[i], b = all[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (!(a.isTrigger || b.isTrigger) || (ra == null && rb == null) || ra == rb) continue;
					Bounds ba = a.bounds, bb = b.bounds;
					if (ba.min.x <= bb.max.x && bb.min.x <= ba.max.x && ba.min.y <= bb.max.y && bb.min.y <= ba.max.y) now.Add((a, b));
				}
			}
			// a 2D collider disabled or turned off while touching gets its exit message (Physics2D.callbacksOnDisable, on by default)
			s_Touching2D = Touch(s_Touching2D, now, "OnTriggerEnter2D", "OnTriggerExit2D", c => false, c => c.attachedRigidbody);
		}

		// Sends the enter message to the pairs that touch now and did not before, and the exit message to those that did and no longer do, unless one is gone or silent; gives the pairs touching now.
		static HashSet<(T, T)> Touch<T>(HashSet<(T, T)> before, HashSet<(T, T)> now, string enter, string exit, Func<T, bool> silent, Func<T, Component> body) where T : Component
		{
			foreach ((T a, T b) in now)
			{
				if (before.Contains((a, b))) continue;
				Send(a, body(a), enter, b);
				Send(b, body(b), enter, a);
			}
			foreach ((T a, T b) in before)
			{
				if (now.Contains((a, b)) || a == null || b == null || silent(a) || silent(b)) continue;
				Send(a, body(a), exit, b);
				Send(b, body(b), exit, a);
			}
			return now;
		}

		// Unity sends the message to the collider's object and to its rigidbody's object, disabled behaviours included.
		internal static void Send(Collider to, string message, object arg) => Send(to, to.attachedRigidbody, message, arg);

		static void Send(Component to, Component body, string message, object arg)
		{
			Invoke(to.gameObject, message, arg);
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
