// Stand-in for SensorToolkit 2's TriggerSensor: detects the colliders that entered its trigger and have not left it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Micosmo.SensorToolkit
{
	public class TriggerSensor : Sensor
	{
		readonly List<Collider> m_Inside = new List<Collider>();

		// Unity's trigger messages; the start or a test calls them when a collider enters or leaves the trigger.
		public void OnTriggerEnter(Collider other)
		{
			if (!m_Inside.Contains(other)) m_Inside.Add(other);
			Pulse();
		}

		public void OnTriggerExit(Collider other)
		{
			m_Inside.Remove(other);
			Pulse();
		}

		protected override IEnumerable<GameObject> Sense()
		{
			m_Inside.RemoveAll(c => !c);
			// as in Unity, a collider disabled inside the trigger gets no exit message: it stays detected
			return m_Inside.Select(c => c.gameObject).ToList();
		}
	}

	// The game only reads its detections; it senses like the 3D trigger sensor.
	public class TriggerSensor2D : TriggerSensor { }
}
