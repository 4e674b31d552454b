// Stand-in for A* Pathfinding's graph types: a recast graph with no navmesh, where the nearest node to a point is the point itself.
using System;
using UnityEngine;

namespace Pathfinding
{
	public class NNConstraint
	{
		public static NNConstraint Walkable => new NNConstraint();
	}

	public class GraphNode
	{
		public Vector3 position;
		public bool Walkable = true;
	}

	public struct NNInfo
	{
		public GraphNode node;
		public Vector3 position;
	}

	[Serializable]
	public class RecastGraph
	{
		public NNInfo GetNearest(Vector3 position, NNConstraint constraint = null) => new NNInfo { node = new GraphNode { position = position }, position = position };
	}

	[Serializable]
	public class AstarData
	{
		public RecastGraph recastGraph = new RecastGraph();
	}

	[Serializable]
	public struct GraphMask
	{
		public uint value;

		public static GraphMask everything => new GraphMask { value = uint.MaxValue };
	}

	public class Seeker : MonoBehaviour
	{
		public GraphMask graphMask = GraphMask.everything;
	}

	public class NavmeshCut : MonoBehaviour { }
}
