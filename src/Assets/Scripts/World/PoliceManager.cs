/*
 * Runs a networked wanted level on the state authority. PoliceCalled, PolicemanDown and
 * PolicemanLeft raise or lower currentChaseLevel. Update then turns a positive level into police
 * cars, a drone and a helicopter through TrySpawnPolice. RPC_UpdateLastPosition records where the
 * player was last seen, moves the minimap search area there, and sends the wandering policeman and
 * idle spawned officers toward it, at most once per two seconds. The dispatch audio and minimap
 * RPCs run on every peer. WM is cached in Start and read by most methods, so they depend on Start
 * having run.
 */
using UnityEngine;
using Fusion;
using System.Linq;
using System;
using System.Collections.Generic;
using I2.Loc;

public class PoliceManager : NetworkBehaviour
{
    public NetworkObject policeCar;
    public NetworkObject helicopterPrefab;
    public NetworkObject policeDronePrefab;
    public List<Transform> spawnPoints;
    /// <summary>
    /// Cars currently in play. TrySpawnPolice adds to it, and PolicemanDown and PolicemanLeft
    /// remove from it.
    /// </summary>
    public List<PoliceCar> spawnedPolice;
    public Transform heliSpawn;
    public NetworkObject spawnedHelicopter;
    public Transform droneSpawn;
    public NetworkObject spawnedDrone;
    /// <summary>
    /// After a drone spawn attempt these block the next attempt for 60 seconds; Update counts the
    /// timer down.
    /// </summary>
    private bool droneSpawnDelay;
    private float droneSpawnDelayTimer;
    public NPC wanderingPoliceman;
    public Transform minimapSearchArea;
    /// <summary>
    /// Accumulated in Update and reset by each spawn attempt or by a tracked car leaving.
    /// </summary>
    private float spawnPoliceTimer;
    [Networked] public bool disruptedNetwork { get; set; }
    [Networked] public int currentChaseLevel { get; set; } //0 = off; 1 = 1 star; 2 = 2 stars; 3 = 3 stars
    /// <summary>
    /// Caps currentChaseLevel in PoliceCalled, PolicemanDown and TrySpawnPolice; Update separately
    /// clamps the level to 3.
    /// </summary>
    [Networked] public int maxChaseLevel { get; set; }
    [Networked] public Vector3 lastSeenPosition { get; set; }

    /// <summary>
    /// Throttle flag: while set, RPC_UpdateLastPosition only stores the position, and Update clears
    /// the flag once positionUpdateDelay runs out.
    /// </summary>
    private bool callPositionUpdate;
    private float positionUpdateDelay;
    public List<Vector3> npcWhoCalledPoints;

    /// <summary>
    /// Stops the tutorial teleport from repeating more than once per 10 seconds.
    /// </summary>
    private bool tutorialSentPlayerBack;
    private float sentPlayerBackTimer;

    public bool policeAlertedInThisRun;
    public bool anyoneAlertedInThisRun;

    public bool calledBackup;
    /// <summary>
    /// Counts up in Update; calledBackup is cleared once it reaches 45 seconds.
    /// </summary>
    private float backupCallDelay;

    [Header("Audio")]
    public AudioSource dispatchSource;
    public List<AudioClip> policeCalledClips;
    public List<AudioClip> policeDownClips;
    public List<AudioClip> policeLeaveClips;
    public AudioClip suspectDownClip;

    public float timeToSpawnPolice = 3f;
    /// <summary>
    /// Set by Update when the level reaches 3, and consumed by PolicemanLeft when the level drops
    /// to zero.
    /// </summary>
    private bool activate3StarAchievement;

    private WorldManager WM;

    void Start()
    {
        WM = WorldManager.Instance;
    }

    /// <summary>
    /// Replaces the stored points with the reporting NPC's behaviour destinations, except sidewalk
    /// strolls, plus its non-null extra police checkpoints.
    /// </summary>
    public void AddNewPointsFromNPC(NPC npc)
    {
        npcWhoCalledPoints.Clear();

        foreach (NPC_Behaviour behaviour in npc.allBehaviours)
        {
            if (behaviour.pointToReach != null)
            {
                if (!behaviour.sidewalkStroll)
                {
                    npcWhoCalledPoints.Add(behaviour.pointToReach.position);
                }
            }
        }

        if(npc.extraPoliceCheckPoints.Count > 0)
        {
            foreach(Transform t in npc.extraPoliceCheckPoints)
            {
                if (t != null)
                {
                    npcWhoCalledPoints.Add(t.position);
                }
            }
        }

        // LINQ OrderBy computes one random key per element, so this gives a random permutation of
        // the points.
        npcWhoCalledPoints = npcWhoCalledPoints.OrderBy(x => UnityEngine.Random.value).ToList();
    }

    /// <summary>
    /// Acts only on the first tracked car: if it has no officer out, the car drives away; otherwise
    /// its officer is sent back with PoliceReturn.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_CallOffCops()
    {
        if (spawnedPolice[0].spawnedPoliceman == null)
        {
            spawnedPolice[0].LeaveLocation();
            return;
        }
        spawnedPolice[0].spawnedPoliceman.GetComponent<NPC>().PoliceReturn();
        return;
    }

    [Rpc]
    public void RPC_PlaySuspectDown()
    {
        // Stopping first keeps a new dispatch line from layering over the one still playing.
        dispatchSource.Stop();
        dispatchSource.PlayOneShot(suspectDownClip);
    }

    [Rpc]
    public void RPC_PlayCalledClip()
    {
        dispatchSource.Stop();
        // The int overload of Random.Range excludes the upper bound, so any index from 0 to
        // Count-1 can be picked.
        dispatchSource.PlayOneShot(policeCalledClips[UnityEngine.Random.Range(0, policeCalledClips.Count)]);
    }

    [Rpc]
    public void RPC_PlayLeaveClip()
    {
        dispatchSource.Stop();
        dispatchSource.PlayOneShot(policeLeaveClips[UnityEngine.Random.Range(0, policeLeaveClips.Count)]);
    }

    [Rpc]
    public void RPC_PlayPoliceDownClip()
    {
        dispatchSource.Stop();
        dispatchSource.PlayOneShot(policeDownClips[UnityEngine.Random.Range(0, policeDownClips.Count)]);
    }

    [Rpc]
    public void RPC_ForceUpdateLastPosition(Vector3 pos)
    {
        // Clearing the throttle lets the full refresh below run even inside the two-second window,
        // with the wandering policeman included.
        callPositionUpdate = false;
        RPC_UpdateLastPosition(pos, false);
    }

    [Rpc]
    public void RPC_UpdateLastPosition(Vector3 pos, bool excludeWanderingPolice = false)
    {
        // The position is stored on every call; only the follow-up work below is throttled.
        lastSeenPosition = pos;

        if (HasStateAuthority)
        {
            if (!callPositionUpdate)
            {
                RPC_UpdateMinimapArea();
                if (wanderingPoliceman != null)
                {
                    // The policeman is alerted only within 45 units of the sighting and only when
                    // he is not armed, charging or already checking out. For example, a sighting
                    // 30 units away alerts him, but one 50 units away does not.
                    if(wanderingPoliceman.gameObject.activeInHierarchy && !excludeWanderingPolice &&
                    Vector3.Distance(pos, wanderingPoliceman.transform.position) < 45f &&
                    !wanderingPoliceman.weaponActive && 
                    !wanderingPoliceman.runAtPlayer &&
                    !wanderingPoliceman.checkOut) 
                    { 
                        wanderingPoliceman.RPC_AlertToLocation(lastSeenPosition, 75f);
                    }
                }

                if (npcWhoCalledPoints.Count > 0)
                {
                    // Caller points are dropped once the player is seen more than 15 units from
                    // the first point.
                    if (Vector3.Distance(lastSeenPosition, npcWhoCalledPoints[0]) > 15)
                    {
                        npcWhoCalledPoints.Clear();
                    }
                }

                if(spawnedPolice.Count > 0)
                {
                    foreach(PoliceCar car in spawnedPolice)
                    {
                        if(car.GetComponent<PoliceCar>().spawnedPoliceman != null)
                        {
                            NPC policeNPC = car.GetComponent<PoliceCar>().spawnedPoliceman.GetComponent<NPC>();
                            // An officer is redirected only if his destination is more than 2
                            // units from the sighting and he is not chasing, attacking, seeing the
                            // player or ignoring everything.
                            if (Vector3.Distance(policeNPC.AI.destination, lastSeenPosition) > 2 && !policeNPC.runAtPlayer 
                                && !policeNPC.meleeAttack && !policeNPC.seesPlayer && !policeNPC.ignoreEverything)
                            {
                                policeNPC.CheckOutArea(lastSeenPosition);
                                policeNPC.AddPoliceCheckPointsAfterChase();
                            }
                        }
                    }
                }

                callPositionUpdate = true;
                // Keeps further updates from redoing this work for 2 seconds.
                positionUpdateDelay = 2f;
            }
        }
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_PoliceCalled(int chaseLevel)
    {
        PoliceCalled(chaseLevel);
    }

    /// <summary>
    /// Ignored off the state authority. For example, with a preset minimum of 2 and a level of 0, a
    /// call with 1 is raised to 2. If the level is already 2, the 1 is added as is, giving 3 before
    /// the maxChaseLevel cap.
    /// </summary>
    public void PoliceCalled(int chaseLevel = 1)
    {
        if (!HasStateAuthority)
        {
            return;
        }

        int minChaseLevel = WM.difficultyManager.GetCurrentPreset().minWantedLevel;
        if(chaseLevel < minChaseLevel && currentChaseLevel < minChaseLevel)
        {
            chaseLevel = minChaseLevel;
        }

        // When the active tutorial job blocks police, the player is teleported to the first spawn,
        // the level is forced to 0 and the rest is skipped.
        if(WM.tutorialJobs != null && WM.tutorialJobs.tutorialActive && WM.tutorialJobs.tutorialJobs[WM.tutorialJobs.currentActiveJob].blockPolice)
        {
            if (!tutorialSentPlayerBack)
            {
                WM.localPlayer.SetPlayerPosition(WM.spawnPoints[WM.spawnPointIndex].playerSpawns[0].position, WM.spawnPoints[WM.spawnPointIndex].playerSpawns[0].eulerAngles);
                WM.localPlayer.ShowMessage(LocalizationManager.GetTranslation("try again tutorial"), 6, "normal", false);
                tutorialSentPlayerBack = true;
                sentPlayerBackTimer = 10f;
            }

            currentChaseLevel = 0;
            return;
        }


        // Extra awareness and the call counter are applied only when a chase starts from zero.
        if (currentChaseLevel <= 0)
        {
            WM.difficultyManager.ActivateExtraAwareness(WM.difficultyManager.GetCurrentPreset().extraAwarenessHours, 1.25f);
            WM.policeCalledTimes++;
        }
        currentChaseLevel += chaseLevel;

        if(currentChaseLevel > maxChaseLevel)
        {
            currentChaseLevel = maxChaseLevel;
        }

        // A disrupted network raises the star count that triggers extra location security from 2
        // to 3; presets at index 0 never trigger it.
        int securityLimit = disruptedNetwork ? 3 : 2;
        
        if(currentChaseLevel >= securityLimit && WM.difficultyManager.currentPreset > 0)
        {
            WM.IncreaseLocationSecurity();
        }

        WM.challengesManager.RPC_FailChallenge("police_called");

        RPC_UpdateMinimapArea();
        RPC_PlayCalledClip();
    }

    [Rpc]
    public void RPC_UpdateMinimapArea()
    {
        // Runs on every peer and reads the networked position and level, so the area shows only
        // while the level is positive and the preset does not hide it.
        minimapSearchArea.transform.position = lastSeenPosition;

        if (!WM.difficultyManager.GetCurrentPreset().hidePoliceSearchArea)
        {
            minimapSearchArea.gameObject.SetActive(currentChaseLevel > 0);
        } else
        {
            minimapSearchArea.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Acts only for tracked cars. The level rises by two, capped: for example, level 1 with a max
    /// of 3 becomes 3.
    /// </summary>
    public void PolicemanDown(PoliceCar car)
    {
        if (spawnedPolice.Contains(car))
        {
            spawnedPolice.Remove(car);
            car.LeaveLocation();
            int chase = currentChaseLevel + 2;
            if(chase > maxChaseLevel)
            {
                chase = maxChaseLevel;
            }
            currentChaseLevel = chase;
            RPC_PlayPoliceDownClip();
            RPC_UpdateMinimapArea();
        }
    }


    public void PolicemanLeft(PoliceCar car)
    {
        if (spawnedPolice.Contains(car))
        {
            spawnedPolice.Remove(car);
            // Resetting the timer makes a replacement car wait a full spawn interval.
            spawnPoliceTimer = 0;
            currentChaseLevel -= 1;


        }

        // This check runs whether or not the car was tracked.
        if(currentChaseLevel <= 0)
        {
            RPC_PlayLeaveClip();
            RPC_UpdateMinimapArea();

            if (activate3StarAchievement)
            {
                activate3StarAchievement = false;
                WM.RPC_UnlockAchievement("3_STAR_ESCAPE");
            }
        }
    }

    /// <summary>
    /// Returns the point nearest lastSeenPosition, or null for an empty array.
    /// </summary>
    private Transform GetClosestTransform(Transform[] spawnPoints)
    {
        Transform bestTarget = null;
        float closestDistanceSqr = Mathf.Infinity;
        Vector3 currentPosition = lastSeenPosition;
        foreach (Transform potentialTarget in spawnPoints)
        {
            float dSqrToTarget = Vector3.Distance(potentialTarget.position, currentPosition);
            if (dSqrToTarget < closestDistanceSqr)
            {
                closestDistanceSqr = dSqrToTarget;
                bestTarget = potentialTarget;
            }
        }

        return bestTarget;
    }

    public void TrySpawnPolice()
    {
        if(currentChaseLevel > maxChaseLevel)
        {
            currentChaseLevel = maxChaseLevel;
        }

        // At most one car per call, limited by both the level and a hard cap of two. For example,
        // at level 3 with one car, a second car spawns; after that, no more are added.
        if(spawnedPolice.Count < currentChaseLevel && spawnedPolice.Count < 2)
        {
            Transform spawnPoint = GetClosestTransform(spawnPoints.ToArray());
            NetworkObject car = Runner.Spawn(policeCar, spawnPoint.position, spawnPoint.rotation);
            spawnedPolice.Add(car.GetComponent<PoliceCar>());
        }

        // Entered at level 2 exactly, or whenever WM.policeAlertActive is set.
        if (((currentChaseLevel == 2 && currentChaseLevel < 3) || WM.policeAlertActive))
        {
            if(spawnedDrone == null && !droneSpawnDelay && WM.difficultyManager.GetCurrentPreset().spawnPoliceDrones)
            {
                droneSpawnDelay = true;
                // The 60-second delay starts even if a bonus then prevents the spawn.
                droneSpawnDelayTimer = 60f;

                // A drone spawns only if no active bonus has disablePoliceDrones set.
                bool anyBonusActive = true;
                foreach(BonusPenalty b in WM.bonusManager.allBonuses)
                {
                    if (b.disablePoliceDrones && b.isActive)
                    {
                        anyBonusActive = false;
                    }
                }

                if (anyBonusActive)
                {
                    spawnedDrone = Runner.Spawn(policeDronePrefab, droneSpawn.transform.position, Quaternion.identity);
                }
            }
        }

        // Only one helicopter exists at a time; another spawns once the reference becomes null.
        if (currentChaseLevel >= 3 && spawnedHelicopter == null)
        {
            spawnedHelicopter = Runner.Spawn(helicopterPrefab, heliSpawn.transform.position, Quaternion.identity);
        }
    }

    private void Update()
    {
        // All timers and spawning run only on the state authority, and only after the world is
        // ready.
        if (!WM.isReadyToPlay() || !HasStateAuthority)
        {
            return;
        }

        if (droneSpawnDelay)
        {
            droneSpawnDelayTimer -= Time.deltaTime;
            if(droneSpawnDelayTimer <= 0)
            {
                droneSpawnDelay = false;
            }
        }

        if (calledBackup)
        {
            backupCallDelay += Time.deltaTime;
            if(backupCallDelay >= 45)
            {
                backupCallDelay = 0;
                calledBackup = false;
            }
        }

        if (tutorialSentPlayerBack)
        {
            sentPlayerBackTimer -= Time.deltaTime;
            if(sentPlayerBackTimer <= 0)
            {
                tutorialSentPlayerBack = false;
            }
        }

        if (currentChaseLevel > 0)
        {
            policeAlertedInThisRun = true;

            // Clamps to 3 whatever maxChaseLevel is.
            if(currentChaseLevel > 3)
            {
                currentChaseLevel = 3;
            }

            if (currentChaseLevel >= 3)
            {
                activate3StarAchievement = true;
            }


            // A disrupted network halves the timer's rate: with the default 3 seconds, attempts
            // come every 6 seconds.
            spawnPoliceTimer += Time.deltaTime * (disruptedNetwork ? 0.5f : 1f);
            if (spawnPoliceTimer > timeToSpawnPolice)
            {
                spawnPoliceTimer = 0;
                TrySpawnPolice();
            }
        }
        else if(currentChaseLevel < 0)
        {
            // A negative level, possible after PolicemanLeft decrements it, is reset to 0.
            currentChaseLevel = 0;
        }

        if (callPositionUpdate)
        {
            positionUpdateDelay -= Time.deltaTime;
            if(positionUpdateDelay <= 0)
            {
                callPositionUpdate = false;
            }
        }
    }
}
