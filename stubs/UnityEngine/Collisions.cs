// Stand-in for the collision part of Unity's physics step: a loose body falls with gravity and moves by its velocity until one of its colliders' bounds meets a solid collider; then both get OnCollisionEnter,
// with the contact where they met: on the face of the collider met, in the middle of where their bounds overlap, its normal pointing toward the one that gets it.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Collisions
	{
		static readonly Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
		const float Skin = 0.001f;
		static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		/// <summary>The enabled colliders of the active objects, with their bodies and bounds; the loose bodies go into the list given.</summary>
		internal static List<(Collider collider, Rigidbody body, Bounds bounds)> Live(List<Rigidbody> bodies = null)
		{
			var all = new List<(Collider collider, Rigidbody body, Bounds bounds)>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
				{
					if (c is Collider col && col.enabled) all.Add((col, Attached(go), col.bounds));
					else if (bodies != null && c is Rigidbody rb && !rb.isKinematic && !rb.m_MovedByCharacter) bodies.Add(rb);
				}
			}
			return all;
		}

		/// <summary>Moves the loose bodies and returns the enabled colliders with their bodies and bounds after the move (for the trigger step).</summary>
		internal static List<(Collider collider, Rigidbody body, Bounds bounds)> Step()
		{
			var bodies = new List<Rigidbody>();
			var all = Live(bodies);
			var now = new HashSet<(Collider, Collider)>();
			var entered = new List<(Collider, Collider, Vector3, ContactPoint)>();
			foreach (Rigidbody body in bodies)
			{
				if (body.useGravity) body.velocity += s_Gravity * Time.deltaTime;
				Vector3 moved = OutOf(all, body);
				if (body.velocity == Vector3.zero && moved == Vector3.zero) continue;
				var mine = new List<(Collider, Bounds)>();
				foreach ((Collider c, Rigidbody owner, Bounds b) in all)
				{
					if (owner == body && !c.isTrigger) mine.Add((c, new Bounds(b.center + moved, b.size)));
				}
				Vector3 velocity = body.velocity; // as the body comes, before a landing in this step stops it
				moved += Sweep(all, body, mine, velocity * Time.deltaTime, (axis, d, c, hit) =>
				{
					Rigidbody hitBody = hit.attachedRigidbody;
					Vector3 relative = velocity - (hitBody != null ? hitBody.velocity : Vector3.zero);
					// the contact: on the axis, the face of the collider met that the body came to; on the other two, the middle of the bounds' overlap
					float way = Mathf.Sign(Axis(velocity, axis));
					Bounds mb = c.bounds, hb = hit.bounds;
					var contact = new ContactPoint { normal = Along(axis, -way) };
					for (int k = 0; k < 3; k++) contact.point += Along(k, k == axis ? Axis(way > 0f ? hb.min : hb.max, k) : (Mathf.Max(Axis(mb.min, k), Axis(hb.min, k)) + Mathf.Min(Axis(mb.max, k), Axis(hb.max, k))) / 2f);
					// a body that lands comes to rest; one that meets a side stops on that axis only
					body.velocity = axis == 1 && d <= 0f ? Vector3.zero : body.velocity - Along(axis, Axis(body.velocity, axis));
					now.Add((c, hit));
					if (!s_Touching.Contains((c, hit))) entered.Add((c, hit, relative, contact));
				});
				if (moved == Vector3.zero) continue;
				body.transform.position += moved;
				for (int i = 0; i < all.Count; i++)
				{
					if (all[i].collider.transform.IsChildOf(body.transform)) all[i] = (all[i].collider, all[i].body, all[i].collider.bounds);
				}
			}
			s_Touching = now;
			foreach ((Collider mine, Collider other, Vector3 relative, ContactPoint contact) in entered)
			{
				Triggers.Send(mine, "OnCollisionEnter", new Collision { collider = other, relativeVelocity = relative, contacts = new[] { contact } });
				Triggers.Send(other, "OnCollisionEnter", new Collision { collider = mine, relativeVelocity = relative, contacts = new[] { new ContactPoint { point = contact.point, normal = -contact.normal } } });
			}
			return all;
		}

		/// <summary>Moves a body's solid colliders (at the bounds given) by the step, axis by axis, each axis stopping at the first solid collider of another body in the way;
		/// for each axis stopped, calls hit with the axis, the distance moved on it, the collider of the body and the one met. Gives the move.</summary>
		internal static Vector3 Sweep(List<(Collider collider, Rigidbody body, Bounds bounds)> all, Rigidbody body, List<(Collider, Bounds)> mine, Vector3 step, System.Action<int, float, Collider, Collider> hit)
		{
			Vector3 moved = Vector3.zero;
			for (int axis = 0; axis < 3; axis++)
			{
				float d = Axis(step, axis);
				if (d == 0f) continue;
				Collider me = null, met = null;
				foreach ((Collider c, Bounds b) in mine)
				{
					Bounds at = new Bounds(b.center + moved, b.size);
					foreach ((Collider other, Rigidbody otherBody, Bounds ob) in all)
					{
						if (otherBody == body || other.isTrigger || !Beside(at, ob, axis)) continue;
						float gap = d < 0f ? Axis(ob.max, axis) - Axis(at.min, axis) : Axis(ob.min, axis) - Axis(at.max, axis);
						if (d < 0f ? gap <= Skin && gap > d : gap >= -Skin && gap < d)
						{
							d = gap;
							me = c;
							met = other;
						}
					}
				}
				moved += Along(axis, d);
				if (met != null) hit(axis, d, me, met);
			}
			return moved;
		}

		// A body put into a solid collider is pushed out of it the shortest way (upwards on a tie), as Unity's depenetration does; the character's body, whose contacts are not simulated, pushes nothing.
		static Vector3 OutOf(List<(Collider collider, Rigidbody body, Bounds bounds)> all, Rigidbody body)
		{
			Vector3 push = Vector3.zero;
			foreach ((Collider c, Rigidbody owner, Bounds b) in all)
			{
				if (owner != body || c.isTrigger) continue;
				foreach ((Collider other, Rigidbody otherBody, Bounds ob) in all)
				{
					Bounds at = new Bounds(b.center + push, b.size);
					if (otherBody == body || other.isTrigger || (otherBody != null && otherBody.m_MovedByCharacter) || !Inside(at, ob)) continue;
					float best = float.MaxValue;
					Vector3 way = Vector3.zero;
					foreach (int axis in new[] { 1, 0, 2 })
					{
						float up = Axis(ob.max, axis) - Axis(at.min, axis), down = Axis(at.max, axis) - Axis(ob.min, axis);
						if (up < best) (best, way) = (up, Along(axis, up));
						if (down < best) (best, way) = (down, Along(axis, -down));
					}
					push += way;
				}
			}
			return push;
		}

		static bool Inside(Bounds a, Bounds b)
		{
			for (int k = 0; k < 3; k++)
			{
				if (Axis(b.max, k) - Axis(a.min, k) <= Skin || Axis(a.max, k) - Axis(b.min, k) <= Skin) return false;
			}
			return true;
		}

		static Rigidbody Attached(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				foreach (Component c in t.gameObject.m_Components)
				{
					if (c is Rigidbody rb) return rb;
				}
			}
			return null;
		}

		static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

		static Vector3 Along(int axis, float d) => axis == 0 ? new Vector3(d, 0f, 0f) : axis == 1 ? new Vector3(0f, d, 0f) : new Vector3(0f, 0f, d);

		// Whether two bounds overlap on the two axes other than this one.
		static bool Beside(Bounds a, Bounds b, int axis)
		{
			for (int k = 0; k < 3; k++)
			{
				if (k != axis && (Axis(a.min, k) >= Axis(b.max, k) || Axis(a.max, k) <= Axis(b.min, k))) return false;
			}
			return true;
		}
	}
}
