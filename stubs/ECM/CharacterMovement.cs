// Stand-in for Easy Character Movement's CharacterMovement: moves its character by its velocity each physics step, with gravity and ground under the feet; sideways it stops (or slides along) at solid colliders higher than a step.
using System.Collections.Generic;
using UnityEngine;

namespace ECM.Components
{
	public struct GroundHit
	{
		public Vector3 groundPoint;
	}

	public class CharacterMovement : MonoBehaviour
	{
		const float Gravity = 9.81f;
		const float StepOffset = 0.3f;

		Rigidbody m_Rigidbody;
		Vector3 m_Velocity;
		bool m_GroundDetection = true;
		float m_LastGroundY;
		internal bool paused;

		public Vector3 velocity
		{
			get => Body != null ? Body.velocity : m_Velocity;
			set { if (Body != null) Body.velocity = value; else m_Velocity = value; }
		}

		public bool isGrounded { get; private set; }

		Rigidbody Body => m_Rigidbody != null ? m_Rigidbody : m_Rigidbody = GetComponent<Rigidbody>();

		// the character moves its own body, so the physics step leaves it be
		void Awake()
		{
			if (Body != null) Body.m_MovedByCharacter = true;
		}

		void Start() => m_LastGroundY = transform.position.y;

		public void ApplyForce(Vector3 force, ForceMode forceMode = ForceMode.Force)
		{
			float mass = Body != null ? Body.mass : 1f;
			if (forceMode == ForceMode.Force) force *= Time.fixedDeltaTime / mass;
			else if (forceMode == ForceMode.Acceleration) force *= Time.fixedDeltaTime;
			else if (forceMode == ForceMode.Impulse) force /= mass;
			velocity += force;
		}

		public void ApplyImpulse(Vector3 impulse) => ApplyForce(impulse, ForceMode.Impulse);

		public void DisableGroundDetection()
		{
			m_GroundDetection = false;
			isGrounded = false;
		}

		public void EnableGroundDetection() => m_GroundDetection = true;

		// The highest top of a solid collider (not this character's) under the position, within a step above it and scanDistance below it.
		public bool ComputeGroundHit(Vector3 position, Quaternion rotation, out GroundHit hitInfo, float scanDistance = Mathf.Infinity)
		{
			hitInfo = default;
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || c.isTrigger || c.transform.IsChildOf(transform)) continue;
				Bounds b = c.bounds;
				Vector3 lo = b.min, hi = b.max;
				if (position.x < lo.x || position.x > hi.x || position.z < lo.z || position.z > hi.z) continue;
				if (hi.y > position.y + StepOffset || position.y - hi.y > scanDistance || (found && hi.y <= hitInfo.groundPoint.y)) continue;
				hitInfo.groundPoint = new Vector3(position.x, hi.y, position.z);
				found = true;
			}
			return found;
		}

		// The sideways move that the character's capsule (above a step's height) makes before the solid colliders of the scene in its way, axis by axis; the velocity into one met is lost.
		Vector3 Sideways(Vector3 step, ref Vector3 v)
		{
			CapsuleCollider capsule = GetComponent<CapsuleCollider>();
			if (Body == null || capsule == null || !capsule.enabled || capsule.isTrigger) return step;
			Bounds b = capsule.bounds;
			Vector3 min = new Vector3(b.min.x, Mathf.Max(b.min.y, transform.position.y + StepOffset), b.min.z);
			var mine = new List<(Collider, Bounds)> { (capsule, new Bounds((min + b.max) * 0.5f, b.max - min)) };
			var others = Collisions.Live().FindAll(o => !o.collider.transform.IsChildOf(transform));
			bool stopX = false, stopZ = false;
			Vector3 moved = Collisions.Sweep(others, Body, mine, step, (axis, d, c, hit) => { if (axis == 0) stopX = true; else stopZ = true; });
			v = new Vector3(stopX ? 0f : v.x, v.y, stopZ ? 0f : v.z);
			return moved;
		}

		void FixedUpdate()
		{
			if (paused || (Body != null && Body.isKinematic)) return;
			float dt = Time.deltaTime;
			Vector3 v = velocity, p = transform.position;
			if (!isGrounded || v.y > 0f) v.y -= Gravity * dt;
			p += Sideways(new Vector3(v.x, 0f, v.z) * dt, ref v) + new Vector3(0f, v.y * dt, 0f);
			// with nothing under the feet, a standing character stays at its height and a jumping one comes back to where it took off
			float ground = ComputeGroundHit(p, transform.rotation, out GroundHit hit) ? hit.groundPoint.y : isGrounded ? p.y : m_LastGroundY;
			isGrounded = m_GroundDetection && v.y <= 0f && p.y <= ground + 0.01f;
			if (isGrounded)
			{
				p.y = ground;
				v.y = 0f;
				m_LastGroundY = ground;
			}
			transform.position = p;
			velocity = v;
		}
	}
}
