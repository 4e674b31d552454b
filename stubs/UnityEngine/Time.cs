// Stand-in for UnityEngine.Time: a fixed step per frame, scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		static float s_DeltaTime;
		static bool s_InFixed;

		public static float timeScale = 1f;

		public static float fixedDeltaTime = 0.02f;

		public static int frameCount { get; private set; }

		/// <summary>
		/// Inside a fixed step this still gives the frame's time, whereas Unity returns fixedTime
		/// there.
		/// </summary>
		public static float time { get; private set; }

		public static float unscaledTime { get; private set; }

		public static float realtimeSinceStartup => unscaledTime;

		public static float fixedTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static float deltaTime => s_InFixed ? fixedDeltaTime : s_DeltaTime;

		internal static void BeginFrame(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			unscaledTime += step;
			s_DeltaTime = step * timeScale;
			time += s_DeltaTime;
		}

		internal static bool StepFixed()
		{
			if (timeScale <= 0f || fixedTime + fixedDeltaTime > time) return false;
			fixedTime += fixedDeltaTime;
			s_InFixed = true;
			return true;
		}

		internal static void EndFixed() => s_InFixed = false;

		internal static void Reset()
		{
			frameCount = 0;
			time = unscaledTime = fixedTime = s_DeltaTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			s_InFixed = false;
		}
	}
}
