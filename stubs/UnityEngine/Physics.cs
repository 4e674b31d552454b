// Stand-in for Unity's physics: colliders with bounds, joints and materials that hold their settings, rigidbodies that fall and collide in the physics step (Collisions), and casts answered from the live colliders.
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material;

		protected virtual Vector3 LocalSize => Vector3.one;

		protected virtual Vector3 LocalCenter => Vector3.zero;

		/// <summary>
		/// Rotation is ignored; Unity's bounds enclose the rotated collider.
		/// </summary>
		public Bounds bounds => new Bounds(transform.TransformPoint(LocalCenter), Vector3.Scale(transform.lossyScale, LocalSize));

		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
	}

	public class PhysicMaterial : Object { }

	public struct SoftJointLimit
	{
		public float limit;
	}

	public class CharacterJoint : Component
	{
		public SoftJointLimit swing2Limit;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		protected override Vector3 LocalSize => size;

		protected override Vector3 LocalCenter => center;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;

		protected override Vector3 LocalSize => new Vector3(radius * 2f, height, radius * 2f);

		protected override Vector3 LocalCenter => center;
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;
		[System.NonSerialized] internal bool m_MovedByCharacter;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			// No timestep is applied: Force acts as Impulse and Acceleration as VelocityChange,
			// while Unity scales both by the fixed delta time; Force 10 on mass 2 adds 5 here, 0.1
			// with a 0.02 step.
			velocity += mode == ForceMode.VelocityChange || mode == ForceMode.Acceleration ? force : force / mass;
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);

		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic) angularVelocity += transform.TransformDirection(torque) / mass;
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 away = transform.position - explosionPosition;
			if (explosionRadius > 0f && away.magnitude > explosionRadius) return;
			// Full force applies anywhere in the radius; Unity weakens it with distance.
			AddForce((away.normalized + Vector3.up * upwardsModifier).normalized * explosionForce, mode);
		}

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void MovePosition(Vector3 position) => transform.position = position;

		public void MoveRotation(Quaternion rot) => transform.rotation = rot;

		public void WakeUp() { }

		public bool IsSleeping() => velocity == Vector3.zero && angularVelocity == Vector3.zero;
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
	}

	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];

		public GameObject gameObject => collider != null ? collider.gameObject : null;

		public Transform transform => collider != null ? collider.transform : null;

		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast(ray, 0f, out hitInfo, maxDistance, layerMask);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast(new Ray(origin, direction), 0f, out hitInfo, maxDistance, layerMask);

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => Cast(new Ray(origin, direction), radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction == QueryTriggerInteraction.Ignore);

		static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, bool ignoreTriggers = false)
		{
			hitInfo = default;
			float best = float.MaxValue;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || (ignoreTriggers && c.isTrigger) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				// Each collider, capsules too, is hit as this box grown by radius, with the normal
				// set against the ray; Unity uses true shapes and surface normals.
				b.extents += Vector3.one * radius;
				if (b.IntersectRay(ray, out float d) && d <= maxDistance && d < best)
				{
					best = d;
					hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = -ray.direction, distance = d, collider = c };
				}
			}
			return best < float.MaxValue;
		}
	}
}
