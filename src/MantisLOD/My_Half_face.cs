/*
 * Mesh face record: a half-edge, material number, normal vector and an alive flag that starts
 * true.
 */
namespace MantisLOD
{
	internal class My_Half_face
	{
		public My_Half_edge edge;

		public int mat;

		public bool alive;

		public UnityEngine.Vector3 n;

		public My_Half_face()
		{
			alive = true;
		}
	}
}
