// Stand-in for the Terrain Scanner demo's SensorDetector: a scan effect that holds the settings of the last scan started; draws nothing.
using UnityEngine;

namespace TerrainScannerDEMO
{
	public class SensorDetector : MonoBehaviour
	{
		public float scanDistance;
		public float scanDuration;
		public Material scanMaterial;

		public void StartSensor(float distance, float duration, Material material)
		{
			scanDistance = distance;
			scanDuration = duration;
			scanMaterial = material;
		}
	}
}
