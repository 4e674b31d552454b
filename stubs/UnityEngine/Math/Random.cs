// Stand-in for UnityEngine.Random: the engine's shared random number source.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		/// <summary>
		/// A seed yields System.Random's sequence, not the numbers Unity's generator gives for that
		/// seed.
		/// </summary>
		public static void InitState(int seed) => rng = new System.Random(seed);

		// 0..1 inclusive, as Unity's
		public static float value => rng.Next(0x1000001) / (float)0x1000000;

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive) return minInclusive + rng.Next(maxExclusive - minInclusive);
			if (minInclusive > maxExclusive) return minInclusive - rng.Next(minInclusive - maxExclusive);
			return minInclusive;
		}

		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = value * 2f - 1f;
				float angle = value * 2f * Mathf.PI;
				float r = (float)Math.Sqrt(1f - z * z);
				return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
			}
		}

		public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Cbrt(value);

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = value * 2f * Mathf.PI;
				float r = (float)Math.Sqrt(value);
				return new Vector2(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle));
			}
		}
	}
}
