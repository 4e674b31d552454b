// Stand-in for the parts of Unity's 2D physics that the scenes use: 2D colliders, whose bounds lie flat in their object's plane, and the 2D rigidbody that lets two of them meet.
// They are apart from the 3D physics (no cast, sweep or 3D trigger sees them); the trigger step pairs them among themselves.
namespace UnityEngine
{
	public class Collider2D : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		protected virtual Vector2 LocalSize => Vector2.one;

		public Bounds bounds => new Bounds(transform.position, Vector3.Scale(transform.lossyScale, LocalSize));

		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		protected override Vector2 LocalSize => size;
	}

	public class Rigidbody2D : Component
	{
		public bool isKinematic;
	}
}
