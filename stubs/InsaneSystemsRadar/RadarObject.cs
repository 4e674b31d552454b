// Stand-in for Insane Systems Radar: an object shown on the radar.
using UnityEngine;

namespace InsaneSystems.Radar
{
	public class RadarObject : MonoBehaviour
	{
		public bool canClickOnRadar = true;
	}
}
