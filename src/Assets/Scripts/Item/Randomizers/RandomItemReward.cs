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
        int r = Random.Range(0, randomItemsInside.Count);

        //if the the item required a playerpref to spawn, check if that playerpref is activated to spawn it
        while (randomItemsInside[r].requiredPlayerPrefToSpawn != "" && PlayerPrefs.GetInt(randomItemsInside[r].requiredPlayerPrefToSpawn) == 0)
        {
            r = Random.Range(0, randomItemsInside.Count);
        }

        Item newItem = randomItemsInside[r];

        Runner.Spawn(newItem.itemDropPrefab, transform.position + new Vector3(0, 0.25f, 0), Quaternion.Euler(newItem.placementExtraRotation));
        Runner.Spawn(dustSpawn, transform.position + new Vector3(0, 0.25f, 0), Quaternion.identity);

        Runner.Despawn(gameObject.GetComponent<NetworkObject>());
    }

    #endregion
}
