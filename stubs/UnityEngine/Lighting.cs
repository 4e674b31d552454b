// Stand-in for Unity's lights (Light, LensFlare): they hold their settings and light nothing.
namespace UnityEngine
{
	public enum LightType { Spot, Directional, Point, Area }

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public float intensity = 1f;
		public float range = 10f;
		public float spotAngle = 30f;
		public LightShadows shadows;
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f;
	}
}
