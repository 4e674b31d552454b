/*
 * On start, finds each tree instance on the attached terrain whose prototype prefab is listed in
 * bushPrefabs, converts its position to world space, records it in foundPositions and spawns a
 * copy of bushTrigger there with no rotation.
 */
using System.Collections.Generic;
using UnityEngine;

public class TerrainBushes : MonoBehaviour
{
    Terrain terrain;
    public GameObject bushTrigger;
    public List<GameObject> bushPrefabs;
    public List<Vector3> foundPositions;

    void Start()
    {
        terrain = this.gameObject.GetComponent<Terrain>();

        TerrainData terrainData = terrain.terrainData;

        foreach (TreeInstance tree in terrainData.treeInstances)
        {
            if (bushPrefabs.Contains(terrain.terrainData.treePrototypes[tree.prototypeIndex].prefab))
            {
                Vector3 pos = tree.position;
                // Tree positions are stored as 0–1 fractions of the terrain, so each axis is
                // scaled by the terrain size (x 0.5 on a 200-wide terrain gives 100);
                // TransformPoint then applies the terrain's own transform.
                Vector3 worldPosition = new Vector3(pos.x * terrainData.size.x, pos.y * terrainData.size.y, pos.z * terrainData.size.z);
                Vector3 calculatedPosition = terrain.transform.TransformPoint(worldPosition);

                foundPositions.Add(calculatedPosition);
            }
        }

        for (int i = 0; i < foundPositions.Count; i++)
        {
            Instantiate(bushTrigger, foundPositions[i], Quaternion.identity);
        }
    }
}
