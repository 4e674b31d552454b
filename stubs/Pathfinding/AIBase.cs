// Stand-in for A* Pathfinding's movement scripts (AIBase, RichAI): each frame the agent moves straight toward its destination at maxSpeed.
using UnityEngine;

namespace Pathfinding
{
	public class AIBase : MonoBehaviour
	{
		public float maxSpeed = 1f;
		public float endReachedDistance = 0.2f;
		public bool enableRotation = true;
		public bool canMove = true;

		public Vector3 destination { get; set; } = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

		public Vector3 velocity { get; private set; }

		bool HasDestination => !float.IsInfinity(destination.x);

		public bool reachedDestination => HasDestination && Vector3.Distance(transform.position, destination) <= endReachedDistance;

		public bool reachedEndOfPath => reachedDestination;

		void Update()
		{
			velocity = Vector3.zero;
			if (!canMove || !HasDestination || Time.deltaTime <= 0f) return;
			Vector3 to = destination - transform.position;
			float distance = to.magnitude;
			if (distance <= endReachedDistance) return;
			Vector3 dir = to / distance;
			float step = System.Math.Min(maxSpeed * Time.deltaTime, distance);
			transform.position += dir * step;
			velocity = dir * (step / Time.deltaTime);
			// Turns at once to face the heading; A* agents turn gradually at their rotationSpeed.
			if (enableRotation && (dir.x != 0f || dir.z != 0f)) transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.z));
		}
	}

	public class RichAI : AIBase { }
}
