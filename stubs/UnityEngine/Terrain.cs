// Stand-in for Unity's terrain (Terrain, TerrainData, trees): holds the data it is given; draws nothing.
using System;

namespace UnityEngine
{
	public class Terrain : Behaviour
	{
		public TerrainData terrainData;
	}

	public sealed class TerrainData : Object
	{
		public Vector3 size;
		public TreeInstance[] treeInstances = new TreeInstance[0];
		public TreePrototype[] treePrototypes = new TreePrototype[0];
	}

	/// <summary>A tree placed on a terrain; position is normalised (0..1) over the terrain's size.</summary>
	public struct TreeInstance
	{
		public Vector3 position;
		public int prototypeIndex;
	}

	[Serializable]
	public sealed class TreePrototype
	{
		public GameObject prefab;
	}
}
