/*
 * Once the world is ready, the instance with state authority hides every object in `randoms` on
 * every client. Then, if its roll passes, it enables one of them chosen at random, along with any
 * inactive network-object children.
 */
using System.Collections.Generic;
using UnityEngine;
using Fusion;

public class RandomItemActivate : NetworkBehaviour
{
    public int chanceToActivate = 100;
    public List<GameObject> randoms;
    float extraChanceVIP;

    bool checkIfLoaded = false;
    float checkTimer;

    WorldManager WM;

    private void Start()
    {
        WM = WorldManager.Instance;
        checkIfLoaded = true;
    }

    public void ActivateItem()
    {
            if (HasStateAuthority == false)
                return;

            RPC_DeactivateAll();

            // increase the chances to spawn this item depending on the base chance of VIP Loot
            extraChanceVIP = WM.difficultyManager.presets[WM.difficultyManager.currentPreset].baseChanceForVIPItems;
            // Example: with a `chanceToActivate` of 40 and a VIP base of 20, the total is 50,
            // which passes on rolls 0–50. The default of 100 always passes.
            extraChanceVIP /= 2;

            int chance = Random.Range(0, 100);

            if (chanceToActivate + extraChanceVIP >= chance)
            {
                if (randoms.Count > 0)
                {
                    int r = Random.Range(0, randoms.Count);

                    // If the chosen entry is null, nothing is activated and no other entry is
                    // tried.
                    if (randoms[r] != null)
                        RPC_ActivateObject(r);
                }
            }
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_DeactivateAll()
    {
        foreach (GameObject i in randoms)
        {
            if (i != null)
                i.gameObject.SetActive(false);
        }
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_ActivateObject(int index)
    {
        if (randoms[index] == null)
            return;

        randoms[index].SetActive(true);

        // The `true` argument reaches children under inactive parents and switches on any network
        // objects left disabled.
        foreach (NetworkObject thing in randoms[index].GetComponentsInChildren<NetworkObject>(true))
        {
            if (thing.gameObject.activeInHierarchy == false)
            {
                thing.gameObject.SetActive(true);
                Debug.Log($"Enabled child {thing.transform.name} on {transform.name}");
            }
        }
    }

    private void Update()
    {
        if (checkIfLoaded == true)
        {
            checkTimer += Time.deltaTime;

            // Checks readiness about once per second and stops after the first successful check.
            if (checkTimer > 1)
            {
                checkTimer = 0;

                if (WM.isReadyToPlay() == true && WM.allPlayersSpawned() == true)
                {
                    checkIfLoaded = false;
                    ActivateItem();
                }
            }
        }
    }
}
