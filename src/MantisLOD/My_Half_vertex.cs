/*
 * Mesh vertex record: a position and its half-edge list, which starts empty; it starts alive, off
 * the boundary and off the symmetry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MantisLOD
{
	internal class My_Half_vertex
	{
		public List<My_Half_edge> edges;

		public Vector3 position;

		public bool alive;

		public bool on_boundary;

		public bool on_symmetry;

		public My_Half_vertex()
		{
			edges = new List<My_Half_edge>();
			alive = true;
			on_boundary = false;
			on_symmetry = false;
		}
	}
}
