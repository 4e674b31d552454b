/*
 * Shows or hides a set of scene objects to match whether a job is accepted. Once per second it
 * polls until the world is ready and all players have spawned, then sets the objects through an
 * RPC. After that, if the job was active, it hides them once the job fails or completes. The
 * accepted flag is read only once.
 */
using Fusion;
using System.Collections.Generic;
using UnityEngine;

public class JobObject : NetworkBehaviour
{
    public JobInstance jobToActivate;
    public List<GameObject> objectsToActivate;
    WorldManager WM;

    float checkIfLoaded;
    bool checkedd = false;

    bool jobActive;
    private void Start()
    {
        WM = WorldManager.Instance;
    }

    [Rpc]
    public void RPC_SetObjects(bool boool)
    {
        foreach(GameObject obj in objectsToActivate)
        {
            // Null entries are skipped, so destroyed objects in the list cause no error.
            if(obj != null)
                obj.SetActive(boool);
        }
    }
    

    private void Update()
    {
        if (checkedd == false)
        {
            checkIfLoaded += Time.deltaTime;
            if (checkIfLoaded > 1)
            {
                checkIfLoaded = 0;
                if (WM.isReadyToPlay() && WM.allPlayersSpawned())
                {
                    checkedd = true;
                    RPC_SetObjects(jobToActivate.isAccepted);
                    jobActive = jobToActivate.isAccepted;
                }
            }
        }
        else
        {
            if (jobActive)
            {
                if (jobToActivate.isFailed || jobToActivate.isCompleted)
                {
                    jobActive = false;

                    RPC_SetObjects(false);
                }
            }
        }
    }
}
