// Stand-in for SensorToolkit 2's TriggerSensor and TriggerSensor2D: each detects the colliders that entered its trigger and have not left it, the 3D one by the 3D trigger messages, the 2D one by the 2D ones.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Micosmo.SensorToolkit
{
	public abstract class TriggerSensing : Sensor
	{
		readonly List<Component> m_Inside = new List<Component>();

		protected void Enter(Component other)
		{
			if (!m_Inside.Contains(other)) m_Inside.Add(other);
			Pulse();
		}

		protected void Exit(Component other)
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

	public class TriggerSensor : TriggerSensing
	{
		// Unity's trigger messages, which the engine's physics step sends when a collider enters or leaves the trigger.
		public void OnTriggerEnter(Collider other) => Enter(other);

		public void OnTriggerExit(Collider other) => Exit(other);
	}

	// 2D and 3D physics never meet: it senses the 2D colliders only.
	public class TriggerSensor2D : TriggerSensing
	{
		public void OnTriggerEnter2D(Collider2D other) => Enter(other);

		public void OnTriggerExit2D(Collider2D other) => Exit(other);
	}
}
