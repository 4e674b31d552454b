// Stand-in for the HBAO ambient occlusion image effect: a camera component switched on and off; draws nothing.
using UnityEngine;

namespace HorizonBasedAmbientOcclusion
{
	public class HBAO : MonoBehaviour { }
}
