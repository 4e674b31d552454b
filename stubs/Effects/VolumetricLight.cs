// Stand-in for Kronnect Volumetric Lights: a light's volumetric effect switched on and off; draws nothing.
using UnityEngine;

namespace VolumetricLights
{
	public class VolumetricLight : MonoBehaviour { }
}
