/*
 * Records one step between two vertices, with the faces it erased and the edge indices it updated;
 * both lists start empty and safe starts true.
 */
using System.Collections.Generic;

namespace MantisLOD
{
	internal class My_Half_trace
	{
		public bool safe;

		public My_Half_vertex v_from;

		public My_Half_vertex v_to;

		public List<My_Half_face> erased_faces;

		public List<My_Half_edge_index> updated_edge_indices;

		public My_Half_trace()
		{
			erased_faces = new List<My_Half_face>();
			updated_edge_indices = new List<My_Half_edge_index>();
			safe = true;
		}
	}
}
