/*
 * Holds the shared timed-job state, with networked properties carrying the description, active
 * flag, remaining time and job count to every peer. A begin request goes to the state authority,
 * which draws a job type, searches the scene for a fitting target and starts a two-minute job
 * whose marker is built on every peer. On the state authority, Update first waits for the world to
 * be ready, then every half second tests whether the target meets the job's goal and pays the
 * reward, or fails the job when time runs out.
 */
using UnityEngine;
using Fusion;
using System.Collections.Generic;
using I2.Loc;

public class TimedJobsManager : NetworkBehaviour
{
    private static TimedJobsManager _instance;

    /// <summary>
    /// Each Awake overwrites the static field, so Instance returns the manager that woke most
    /// recently.
    /// </summary>
    private void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        checkLoad = true;
    }

    public static TimedJobsManager Instance
    {
        get { return _instance; }
    }

    [Networked]
    [DrawIf(nameof(IsEditorWritable), true)]
    public string currentJobDesc { get; set; }
    /// <summary>
    /// This field is not networked; it is set in ActivateRandomTimedJob and read in Update, which
    /// returns early on peers without state authority.
    /// </summary>
    private int currentJobType;
    [Networked]
    [DrawIf(nameof(IsEditorWritable), true)]
    public bool timedJobActive { get; set; }
    [Networked]
    [DrawIf(nameof(IsEditorWritable), true)]
    public float timeLeft { get; set; }
    [Networked]
    [DrawIf(nameof(IsEditorWritable), true)]
    public int jobsLeft { get; set; } = 3;

    public int moneyReward = 250;
    public int XPReward = 10;

    private float checkJobObjectTimer;

    /// <summary>
    /// RPC_SpawnJobMarker sets this on every peer; Update tests it for null or for the goal state.
    /// </summary>
    public NetworkObject currentObjectOfInterest;
    public GameObject jobMarkerPrefab;
    public GameObject spawnedMarker;

    /// <summary>
    /// Set in Start and cleared once the world is ready, so the reward bonus to jobsLeft is applied
    /// only once.
    /// </summary>
    private bool checkLoad;

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_BeginJob()
    {
        ActivateRandomTimedJob();
    }

    public void ActivateRandomTimedJob()
    {
        // The upper bound is exclusive, so rand is 0 to 4; both 0 and 1 select the steal job,
        // giving it twice the chance of each other type.
        int rand = Random.Range(0, 5);
        currentJobType = rand;
        if (rand == 0 || rand == 1)
        {
           
            GameObject[] sceneItems = GameObject.FindGameObjectsWithTag("Pickupable");
            List<Pickupable> possiblePickupableItems = new List<Pickupable>();
            // Collects items inside an active safe's trigger or the truck saver's sensor; these
            // are excluded as steal targets below.
            List<Pickupable> itemsInSaveStuff = new List<Pickupable>();

            GameObject[] safes = GameObject.FindGameObjectsWithTag("Safe");
            foreach (GameObject candidate in safes)
            {
                if (candidate.gameObject.activeInHierarchy && candidate.GetComponent<Safe>().itemTrigger.Detections.Count>0)
                {
                    foreach(GameObject ite in candidate.GetComponent<Safe>().itemTrigger.Detections)
                    {
                        if (ite.GetComponent<Pickupable>())
                        {
                            itemsInSaveStuff.Add(ite.GetComponent<Pickupable>());
                        }
                    }
                }
            }

            if (WorldManager.Instance.truckItemsSaver != null)
            {
                foreach(GameObject ite in WorldManager.Instance.truckItemsSaver.sensor.Detections)
                {
                    if (ite.GetComponent<Pickupable>())
                    {
                        itemsInSaveStuff.Add(ite.GetComponent<Pickupable>());
                    }
                }
            }

            // A steal target must be loot, not dropped by a player, not the "package to plant"
            // item, and not stored in a safe or the truck.
            foreach(GameObject candidate in sceneItems)
            {
                if (candidate.GetComponent<Pickupable>() && candidate.GetComponent<Pickupable>().assignedItem!=null && 
                    candidate.GetComponent<Pickupable>().assignedItem.isLoot && candidate.GetComponent<Pickupable>().droppedByPlayer== false
                     && candidate.GetComponent<Pickupable>().assignedItem.itemName != "package to plant"
                      && itemsInSaveStuff.Contains(candidate.GetComponent<Pickupable>()) == false)
                {
                    possiblePickupableItems.Add(candidate.GetComponent<Pickupable>());
                }
            }
            // With no candidate, StartJob is not called, so no job starts and jobsLeft is
            // unchanged; the other branches behave the same way.
            if (possiblePickupableItems.Count > 0)
            {
                int rand2 = Random.Range(0, possiblePickupableItems.Count);
                StartJob("Steal marked item in time", possiblePickupableItems[rand2].GetComponent<NetworkObject>().Id, Vector3.zero);
            } 
        }
        else if (rand == 2)
        {
            GameObject[] sceneObjects = GameObject.FindGameObjectsWithTag("Openable");
            List<Openable> possibleOpenables = new List<Openable>();
            foreach (GameObject candidate in sceneObjects)
            {
                // Only locked openables that cannot be opened with a key and are not set to unlock
                // on ceiling detection qualify.
                if (candidate.GetComponent<Openable>() && candidate.GetComponent<Openable>().isLocked
                     && candidate.GetComponent<Openable>().canOpenWithKey == false
                     && candidate.GetComponent<Openable>().unlockIfCeilingDetected == false)
                {
                    possibleOpenables.Add(candidate.GetComponent<Openable>());
                }
            }
            if (possibleOpenables.Count > 0)
            {
                int rand2 = Random.Range(0, possibleOpenables.Count);
                StartJob("Unlock marked lock", possibleOpenables[rand2].GetComponent<NetworkObject>().Id, Vector3.zero);
            }

        } else if (rand == 3)
        {
            // This branch scans every network object of the runner rather than tagged scene
            // objects.
            NetworkObject[] worldObjects = Runner.GetAllNetworkObjects().ToArray();
            List<Destroyable> possibleDestroyables = new List<Destroyable>();
            foreach (NetworkObject candidate in worldObjects)
            {
                if (candidate.GetComponent<Destroyable>() && candidate.gameObject.activeInHierarchy)
                {
                    if (candidate.GetComponent<Openable>() && candidate.GetComponent<Openable>().windowEnterables != null)
                    {
                        // Destroyables that are also openables with windowEnterables set are kept
                        // only on a roll of 6 to 9, so four of ten values.
                        if (Random.Range(0, 10) > 5)
                        {
                            possibleDestroyables.Add(candidate.GetComponent<Destroyable>());
                        }
                    }
                    else
                    {
                        possibleDestroyables.Add(candidate.GetComponent<Destroyable>());
                    }
                    
                }
            }
            if (possibleDestroyables.Count > 0)
            {
                int rand2 = Random.Range(0, possibleDestroyables.Count);
                StartJob("Destroy marked object", possibleDestroyables[rand2].GetComponent<NetworkObject>().Id, Vector3.zero);
            }
        }
        else if (rand == 4)
        {
            GameObject[] sceneNpcs = GameObject.FindGameObjectsWithTag("NPC");
            List<NPC> possibleNpcs = new List<NPC>();
            foreach (GameObject candidate in sceneNpcs)
            {
                // Police and wandering police NPCs are never chosen as knock-down targets.
                if (candidate.GetComponent<NPC>() && candidate.GetComponent<NPC>().isWanderingPolice==false
                    && candidate.GetComponent<NPC>().isPolice ==false)
                {
                    possibleNpcs.Add(candidate.GetComponent<NPC>());
                }
            }
            if (possibleNpcs.Count > 0)
            {
                int rand2 = Random.Range(0, possibleNpcs.Count);
                // Lifts the marker half a unit above the NPC's collider centre.
                StartJob("Knock down marked person", possibleNpcs[rand2].GetComponent<NetworkObject>().Id, new Vector3(0, 0.5f, 0));
            }
        }

        
    }

    public void StartJob(string desc, NetworkId objId, Vector3 extraMarkerPos)
    {
        // Each job lasts 2 * 60 = 120 seconds, counted down in Update.
        timeLeft = 2 * 60f;
        timedJobActive = true;
        currentJobDesc = desc;
        jobsLeft--;
        // The RPC runs on every peer, so each one builds its own local marker object.
        RPC_SpawnJobMarker(objId, currentJobDesc, extraMarkerPos);

        WorldManager.Instance.RPC_TimedJobAccepted(currentJobDesc);

    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_SpawnJobMarker(NetworkId objOfInterest, string markerText, Vector3 extraPos)
    {
        currentObjectOfInterest = Runner.FindObject(objOfInterest);
        // NPC markers are parented to the NPC so they move with it; other markers stay at a fixed
        // world position.
        if (currentObjectOfInterest.GetComponent<NPC>())
        {
            spawnedMarker = Instantiate(jobMarkerPrefab, currentObjectOfInterest.gameObject.transform);

        }
        else
        {
            spawnedMarker = Instantiate(jobMarkerPrefab);
        }

        // Without a collider, the marker falls back to the object's transform position plus the
        // offset.
        Collider col = currentObjectOfInterest.gameObject.GetComponent<Collider>();
        if (col != null)
        {
            Vector3 worldPositionOfCollider = col.bounds.center;
            spawnedMarker.transform.position = worldPositionOfCollider + extraPos;
        }
        else
        {
            spawnedMarker.transform.position = currentObjectOfInterest.transform.position + extraPos;
        }
        spawnedMarker.transform.localScale = jobMarkerPrefab.transform.localScale;
        spawnedMarker.GetComponent<ExclamationMarker>().display = markerText;
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_RemoveJobMarker()
    {
        if (spawnedMarker != null)
        {
            Destroy(spawnedMarker.gameObject);
        }
    }


    /// <summary>
    /// Clears the active flag, removes every marker and pays the reward, doubled when
    /// timedJobsReward2 is unlocked; for example, 250 money and 10 XP become 500 and 20.
    /// </summary>
    public void JobCompleted()
    {
        timedJobActive = false;
        RPC_RemoveJobMarker();
        bool unlockedReward2 = WorldManager.Instance.victoryManager.CheckIfRewardUnlocked("timedJobsReward2");

        int moneyR = moneyReward; int XPR = XPReward;
        if (unlockedReward2){moneyR *= 2; XPR *= 2;}

        WorldManager.Instance.quotaManager.RPC_AddValue(moneyR);
        WorldManager.Instance.RPC_AddXP(XPR);
        WorldManager.Instance.RPC_JobCompletedMessage("$"+ moneyR.ToString() + "; " + XPR.ToString()+ "XP");
        WorldManager.Instance.challengesManager.RPC_AdvanceChallenge("timed_job_completed");
        WorldManager.Instance.RPC_UnlockAchievement("TIMED_JOB");
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_JobFailedMessage()
    {
        WorldManager.Instance.localPlayer.ShowMessage(LocalizationManager.GetTranslation("timed job failed", true, 0, true, false, null, null, true), 4f, "bad");
    }

    private void Update()
    {
        // Only the state authority advances the timer and judges completion; other peers just read
        // the networked values.
        if (!HasStateAuthority)
        {
            return;
        }
        
        // Update does nothing else until the world is ready; an unlocked timedJobsReward then adds
        // one job, for example raising 3 to 4.
        if (checkLoad)
        {
            if (WorldManager.Instance!=null && WorldManager.Instance.isReadyToPlay())
            {
                if (WorldManager.Instance.victoryManager.CheckIfRewardUnlocked("timedJobsReward"))
                {
                    jobsLeft++;
                }
                checkLoad = false;
            }
            return;
        }

        if (timedJobActive)
        {
            // Completion is tested every half second, while the timer below counts down every
            // frame.
            checkJobObjectTimer += Time.deltaTime;
            if (checkJobObjectTimer >= 0.5f)
            {
                checkJobObjectTimer = 0;
                // A steal job counts as done once the item's network object no longer exists.
                if (currentJobType == 0 || currentJobType == 1)
                {
                    if (currentObjectOfInterest == null)
                    {
                        JobCompleted();
                    }
                }
                else if (currentJobType == 2)
                {
                    if (currentObjectOfInterest == null)
                    {
                        JobCompleted();
                    }
                    else if (currentObjectOfInterest.gameObject.activeInHierarchy==false || currentObjectOfInterest.GetComponent<Openable>().isLocked==false)
                    {
                        // A lock job also completes when the openable is deactivated or no longer
                        // locked.
                        JobCompleted();
                    }

                } else if (currentJobType == 3)
                {
                    if (currentObjectOfInterest == null)
                    {
                        JobCompleted();
                    }
                    else if (currentObjectOfInterest.gameObject.activeInHierarchy == false || currentObjectOfInterest.GetComponent<Destroyable>() == null)
                    {
                        // A destroy job completes when the object is gone, inactive or no longer
                        // has a Destroyable.
                        JobCompleted();
                    }
                } else if (currentJobType == 4)
                {
                    if (currentObjectOfInterest == null)
                    {
                        JobCompleted();
                    }
                    else if (currentObjectOfInterest.GetComponent<NPC>().knockedDown)
                    {
                        // A knock-down job completes when the marked NPC is gone or knocked down.
                        JobCompleted();
                    }
                }
            }
            
            timeLeft -= Time.deltaTime;
            // On expiry the job ends without a reward: the failure message and marker removal run
            // on every peer, and jobsLeft stays reduced.
            if (timeLeft <= 0f)
            {
                timedJobActive = false;
                RPC_JobFailedMessage();
                RPC_RemoveJobMarker();
            }
        }
    }


}
