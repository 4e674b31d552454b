// Stand-in for Unity's Ray and RaycastHit: a ray (origin, unit direction) and what a physics cast hit.
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 dir;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }

		public Vector3 origin { get; set; }
		public Vector3 direction { get => dir; set => dir = value.normalized; }

		public Vector3 GetPoint(float distance) => origin + dir * distance;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		// settable here (read-only in Unity) so the physics stand-in can fill it
		public Collider collider { get; set; }
		public Transform transform => collider != null ? collider.transform : null;
	}
}
