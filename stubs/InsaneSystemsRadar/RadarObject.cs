// Stand-in for Insane Systems Radar: an object shown on the radar, and the radar icon that points back to it.
using UnityEngine;

namespace InsaneSystems.Radar
{
	public class RadarObject : MonoBehaviour
	{
		public bool canClickOnRadar = true;
	}

	public class IconHintData : MonoBehaviour
	{
		public RadarObject selfRadarObject;
	}
}
