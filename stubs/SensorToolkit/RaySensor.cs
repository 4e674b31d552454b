// Stand-in for SensorToolkit 2's RaySensor: casts along its forward for Length against the live colliders' bounds; the nearest hit is the detection and the obstruction; trigger volumes are not hit, as by the game's physics queries, nor colliders off the layers it detects on.
using System.Collections.Generic;
using UnityEngine;

namespace Micosmo.SensorToolkit
{
	public struct RayHit
	{
		public Vector3 Point;
		public Vector3 Normal;
		public float Distance;
	}

	public class RaySensor : Sensor
	{
		public float Length = 1f;

		// The layers set in the scene that the ray hits (all unless the scene names some).
		public LayerMask DetectsOnLayers = ~0;

		readonly Dictionary<GameObject, RayHit> m_Hits = new Dictionary<GameObject, RayHit>();
		RayHit m_Obstruction;

		public bool IsObstructed { get; private set; }

		protected override IEnumerable<GameObject> Sense()
		{
			m_Hits.Clear();
			IsObstructed = false;
			Ray ray = new Ray(transform.position, transform.forward);
			Collider nearest = null;
			float best = float.MaxValue;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || c.isTrigger || (DetectsOnLayers & (1 << c.gameObject.layer)) == 0 || IgnoreList.Contains(c.gameObject)) continue;
				Bounds b = c.bounds;
				// like a physics ray, a collider the ray starts inside is not hit
				if (b.Contains(ray.origin) || !b.IntersectRay(ray, out float d) || d > Length || d >= best) continue;
				nearest = c;
				best = d;
			}
			if (nearest == null) return new GameObject[0];
			Vector3 point = ray.GetPoint(best);
			m_Obstruction = new RayHit { Point = point, Normal = FaceNormal(nearest.bounds, point), Distance = best };
			m_Hits[nearest.gameObject] = m_Obstruction;
			IsObstructed = true;
			return new[] { nearest.gameObject };
		}

		static Vector3 FaceNormal(Bounds b, Vector3 p)
		{
			Vector3 d = p - b.center, e = b.extents;
			float x = e.x > 0f ? Mathf.Abs(d.x) / e.x : 0f, y = e.y > 0f ? Mathf.Abs(d.y) / e.y : 0f, z = e.z > 0f ? Mathf.Abs(d.z) / e.z : 0f;
			if (x >= y && x >= z) return new Vector3(Mathf.Sign(d.x), 0f, 0f);
			return y >= z ? new Vector3(0f, Mathf.Sign(d.y), 0f) : new Vector3(0f, 0f, Mathf.Sign(d.z));
		}

		protected override float DistanceTo(GameObject g) => m_Hits.TryGetValue(g, out RayHit h) ? h.Distance : float.MaxValue;

		public RayHit GetDetectionRayHit(GameObject detectedGameObject) => detectedGameObject != null && m_Hits.TryGetValue(detectedGameObject, out RayHit h) ? h : default;

		public RayHit GetObstructionRayHit() => IsObstructed ? m_Obstruction : default;
	}
}
