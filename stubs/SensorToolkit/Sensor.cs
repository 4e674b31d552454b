// Stand-in for Micosmo SensorToolkit 2's Sensor: the GameObjects a sensor detects, refreshed by Pulse (and each frame), with detection events.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Micosmo.SensorToolkit
{
	public abstract class Sensor : MonoBehaviour
	{
		public List<GameObject> IgnoreList = new List<GameObject>();

		// The signal filter set in a scene: when on, only objects with one of the allowed tags are detected.
		public bool EnableTagFilter;
		public List<string> AllowedTags = new List<string>();

		// Raised by Pulse for each object newly detected / no longer detected (a scene wires its handlers here).
		public UnityEvent<GameObject> OnDetected = new UnityEvent<GameObject>();
		public UnityEvent<GameObject> OnLostDetection = new UnityEvent<GameObject>();

		List<GameObject> m_Detections = new List<GameObject>();

		public List<GameObject> Detections => m_Detections;

		// What the sensor senses right now (before the ignore list).
		protected abstract IEnumerable<GameObject> Sense();

		void Update() => Pulse();

		public void Pulse() => SetDetections(Sense().Where(g => g && g.activeInHierarchy && !IgnoreList.Contains(g) && (!EnableTagFilter || AllowedTags.Contains(g.tag))).Distinct().ToList());

		public void Clear() => SetDetections(new List<GameObject>());

		void SetDetections(List<GameObject> now)
		{
			List<GameObject> before = m_Detections;
			m_Detections = now;
			foreach (GameObject g in before.Where(g => !now.Contains(g))) OnLostDetection.Invoke(g);
			foreach (GameObject g in now.Where(g => !before.Contains(g))) OnDetected.Invoke(g);
		}

		protected virtual float DistanceTo(GameObject g) => Vector3.Distance(transform.position, g.transform.position);

		public GameObject GetNearestDetection() => GetDetectionsByDistance().FirstOrDefault();

		public List<GameObject> GetDetections(List<GameObject> storeIn = null)
		{
			storeIn ??= new List<GameObject>();
			storeIn.Clear();
			storeIn.AddRange(m_Detections.Where(g => g));
			return storeIn;
		}

		public List<GameObject> GetDetectionsByDistance()
		{
			List<GameObject> list = GetDetections();
			list.Sort((a, b) => DistanceTo(a).CompareTo(DistanceTo(b)));
			return list;
		}

		public List<T> GetDetectedComponents<T>(List<T> storeIn) where T : Component => Components(GetDetections(), storeIn);

		public List<T> GetDetectedComponentsByDistance<T>(List<T> storeIn) where T : Component => Components(GetDetectionsByDistance(), storeIn);

		static List<T> Components<T>(List<GameObject> from, List<T> storeIn) where T : Component
		{
			storeIn.Clear();
			foreach (GameObject g in from)
			{
				T c = g.GetComponent<T>();
				if (c) storeIn.Add(c);
			}
			return storeIn;
		}
	}
}
