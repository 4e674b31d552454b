// Stand-in for Enviro 3's manager: a time-of-day clock that runs through a day in its cycle length; sky and reflections draw nothing.
using System;
using UnityEngine;

namespace Enviro
{
	[Serializable]
	public class EnviroTimeSettings
	{
		public bool simulate = true;
		public float cycleLengthInMinutes = 10f;
	}

	[Serializable]
	public class EnviroTimeModule
	{
		public EnviroTimeSettings Settings = new EnviroTimeSettings();

		[SerializeField] float m_TimeOfDay = 12f;

		public int hours => (int)m_TimeOfDay;

		public int minutes => (int)((m_TimeOfDay - hours) * 60f);

		public float GetTimeOfDay() => m_TimeOfDay;

		public void SetTimeOfDay(float timeOfDay) => m_TimeOfDay = (timeOfDay % 24f + 24f) % 24f;

		public string GetTimeString() => hours.ToString("00") + ":" + minutes.ToString("00");

		public void UpdateModule()
		{
			if (Settings.simulate && Settings.cycleLengthInMinutes > 0f) SetTimeOfDay(m_TimeOfDay + UnityEngine.Time.deltaTime * 24f / (Settings.cycleLengthInMinutes * 60f));
		}
	}

	[Serializable]
	public class EnviroReflectionsModule
	{
		/// <summary>
		/// Empty in this stub, so no reflection probe is rendered, unlike Enviro, which renders its
		/// global reflection probe here.
		/// </summary>
		public void RenderGlobalReflectionProbe(bool forced = false, bool forceAll = false) { }

		public void UpdateDefaultReflectionTextureMode() { }
	}

	public class EnviroManager : MonoBehaviour
	{
		public EnviroTimeModule Time = new EnviroTimeModule();
		public EnviroReflectionsModule Reflections = new EnviroReflectionsModule();

		public bool isNight => Time.GetTimeOfDay() < 6f || Time.GetTimeOfDay() >= 18f;

		void Update() => Time.UpdateModule();
	}
}
