/*
 * Record pairing a half-edge with two integer indices, from and to.
 */
namespace MantisLOD
{
	internal class My_Half_edge_index
	{
		public My_Half_edge edge;

		public int index_from;

		public int index_to;
	}
}
