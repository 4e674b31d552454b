/*
 * Turns a list of objects on or off depending on whether a possession's security level is above
 * zero. The start coroutine waits for the world to be ready and all players to be spawned. The
 * state authority then polls once a second for the matching possession to finish loading. When it
 * is loaded, the authority sends a single RPC that switches the objects on every peer.
 */
using Fusion;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SecurityObject : NetworkBehaviour
{
    WorldManager WM;
    public string posessionNr;
    Posession posession;
    public List<GameObject> objectsToActivateOnIncreased;

    IEnumerator Start()
    {
        WM = GameObject.FindGameObjectWithTag("WorldManager").GetComponent<WorldManager>();
        // Polls every 0.1 s. Only the state authority goes on to load, so only it sends RPC_Set.
        while (!WM.isReadyToPlay() || !WM.allPlayersSpawned()) { yield return new WaitForSeconds(0.1f); }
        if (HasStateAuthority)
        {
            tryLoad = true;
        }
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_Set(bool tru)
    {
        foreach (GameObject wp in objectsToActivateOnIncreased)
        {
            wp.SetActive(tru);
        }
    }

    bool tryLoad;
    float checkTimer;
    private void Update()
    {
        if (tryLoad)
        {
            checkTimer += Time.deltaTime;
            if (checkTimer > 1) 
            { 
                checkTimer = 0;
                GameObject[] waypointsObj = GameObject.FindGameObjectsWithTag("PosessionScript");
                foreach (GameObject wp in waypointsObj)
                {
                    // A possession counts only once it is loaded. Until then the search repeats on
                    // the next check.
                    if (wp.GetComponent<Posession>().posessionNumber == posessionNr)
                    {
                        if (wp.GetComponent<Posession>().isLoaded)
                        {
                            posession = wp.GetComponent<Posession>();
                            tryLoad = false;
                        }
                    }
                }
                // Runs only on the check that found the possession, because tryLoad is false after
                // that, so the RPC is sent once.
                if(posession != null)
                {
                    if(posession.currentSecurityLevel > 0)
                    {
                        RPC_Set(true);
                    }
                    else
                    {
                        RPC_Set(false);
                    }
                }
            }
        }
    }
}
