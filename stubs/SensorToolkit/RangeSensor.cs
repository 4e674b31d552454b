// Stand-in for SensorToolkit 2's RangeSensor: detects the GameObjects whose collider bounds come within its sphere (trigger volumes only where the scene lets it, else not, as by the game's physics queries).
using System.Collections.Generic;
using UnityEngine;

namespace Micosmo.SensorToolkit
{
	[System.Serializable]
	public class SphereShape
	{
		public float Radius = 1f;
	}

	public class RangeSensor : Sensor
	{
		public SphereShape Sphere = new SphereShape();

		public bool IgnoreTriggerColliders = true;

		protected override IEnumerable<GameObject> Sense()
		{
			Vector3 p = transform.position;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || (c.isTrigger && IgnoreTriggerColliders) || c.gameObject == gameObject) continue;
				Bounds b = c.bounds;
				Vector3 lo = b.min, hi = b.max;
				Vector3 closest = new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
				if ((closest - p).sqrMagnitude <= Sphere.Radius * Sphere.Radius) yield return c.gameObject;
			}
		}
	}
}
