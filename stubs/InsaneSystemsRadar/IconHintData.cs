// Stand-in for Insane Systems Radar's icon data: the object that an icon on the radar stands for.
using UnityEngine;

namespace InsaneSystems.Radar
{
	public class IconHintData : MonoBehaviour
	{
		public RadarObject selfRadarObject;
	}
}
