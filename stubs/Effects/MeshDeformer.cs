// Stand-in for Battlehub MeshDeformer 2: its meshes are not drawn, so wrapping and deforming them leaves nothing to change.
using UnityEngine;

namespace Battlehub.MeshDeformer2
{
	public class MeshDeformer : MonoBehaviour
	{
		public void WrapAndDeformAll() { }
	}
}
