// Stand-in for the A* Pathfinding Project's AstarPath: the scene's pathfinding object; its graph counts every point as walkable.
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	public static AstarPath active;

	public AstarData data = new AstarData();

	void Awake() => active = this;

	void OnDestroy()
	{
		if (active == this) active = null;
	}

	public NNInfo GetNearest(Vector3 position, NNConstraint constraint) => data.recastGraph.GetNearest(position, constraint);
}
