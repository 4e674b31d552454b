/*
 * Breaks a dropped crate on its first collision, on the state-authority peer only. It spawns a
 * broken version, deals 100 damage to a player it hit, spawns each listed item nearby and then
 * despawns itself. The spawned flag stops a second collision from starting another break.
 */
using Fusion;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DropBox : NetworkBehaviour
{
    public GameObject[] spawnOnBreak;
    public GameObject brokenPrefab;

    bool spawned;

    public IEnumerator SpawnItems(Collision collision)
    {
        if (!spawned)
        {
            Runner.Spawn(brokenPrefab, transform.position, transform.rotation);

            if (collision.gameObject.GetComponent<FPP_Player>())
            {
                collision.gameObject.GetComponent<FPP_Player>().RPC_DealDamage(100);
            }

            foreach (GameObject item in spawnOnBreak)
            {
                // Each item lands at a random offset of up to half a unit on both horizontal axes,
                // 0.75 units above the box.
                Vector3 spawnPos = transform.position + new Vector3(Random.Range(-0.5f, 0.5f), 0.75f, Random.Range(-0.5f, 0.5f));

                NetworkObject spawnedItem = Runner.Spawn(item, spawnPos, Quaternion.identity);

                // Pickupable items are staggered by 0.05 seconds each, so the break spans several
                // frames.
                if (item.GetComponent<Pickupable>())
                {
                    yield return new WaitForSeconds(0.05f);
                }

                if (spawnedItem.GetComponent<Pickupable>())
                {
                    spawnedItem.GetComponent<Pickupable>().RPC_SpawnMarkerForAll();
                    spawnedItem.GetComponent<Pickupable>().droppedByPlayer = true;
                    spawnedItem.transform.eulerAngles += item.GetComponent<Pickupable>().assignedItem.placementExtraRotation;
                }

                if (spawnedItem.GetComponent<FurnitureObject>())
                {
                    spawnedItem.GetComponent<FurnitureObject>().RPC_SetRigidbodyKinematic(false);
                    spawnedItem.transform.localEulerAngles = item.transform.localEulerAngles;
                }

                // Reapplies the spawn point after the rotation changes above.
                spawnedItem.transform.position = spawnPos;
            }

            Runner.Despawn(gameObject.GetComponent<NetworkObject>());
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (HasStateAuthority)
        {
            if (!spawned)
            {
                StartCoroutine(SpawnItems(collision));
                spawned = true;
            }
        }
    }
}
