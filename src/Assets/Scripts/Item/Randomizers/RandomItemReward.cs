/*
 * When any peer calls the RPC, the state authority picks a random eligible item, spawns its drop
 * prefab and a dust effect just above this object, then despawns this object.
 */
using Fusion;
using System.Collections.Generic;
using UnityEngine;

public class RandomItemReward : NetworkBehaviour
{

    public List<Item> randomItemsInside;
    public NetworkObject dustSpawn;

    #region RPC

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_TriggerOpen()
    {
        //if the the item required a playerpref to spawn, check if that playerpref is activated to spawn it
        List<int> allowed = new List<int>();
        for (int i = 0; i < randomItemsInside.Count; i++)
        {
            // PlayerPrefs is read on the state authority; a missing key reads as 0, so that item
            // is skipped.
            if (randomItemsInside[i].requiredPlayerPrefToSpawn == "" || PlayerPrefs.GetInt(randomItemsInside[i].requiredPlayerPrefToSpawn) != 0)
                allowed.Add(i);
        }

        // With nothing eligible, nothing spawns and this object stays in place.
        if (allowed.Count == 0)
            return;

        // The integer Random.Range excludes its upper bound, so every index in allowed can be
        // picked.
        int r = allowed[Random.Range(0, allowed.Count)];

        Item newItem = randomItemsInside[r];

        Runner.Spawn(newItem.itemDropPrefab, transform.position + new Vector3(0, 0.25f, 0), Quaternion.Euler(newItem.placementExtraRotation));
        Runner.Spawn(dustSpawn, transform.position + new Vector3(0, 0.25f, 0), Quaternion.identity);

        Runner.Despawn(gameObject.GetComponent<NetworkObject>());
    }

    #endregion
}
