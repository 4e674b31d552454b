/*
 * Runs an NPC's perception, alarm and daily routine, plus its networked hint and interrogation
 * effects. GetNearestPlayer and GetNearestDrone refresh cached targets on timers, and Sight and
 * DroneSight read those targets. Each sight method sets its field-of-view flags, aims and pulses a
 * sensor, and raises anger while the target stays visible. Crossing an anger threshold leads to
 * SpottedPlayer or CallCops. The RPC methods spread highlights and interrogation markers to every
 * peer, and UIController turns the anger, knockdown and tied-up state into a world-space canvas
 * over the head.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fusion;

public partial class NPC : NetworkBehaviour
{
    #region RPC

    /// <summary>
    /// Each peer runs this loop, but it highlights only when the nearest player is this peer's own
    /// local player. The highlight duration comes from that player's skill manager.
    /// </summary>
    [Rpc]
    public void RPC_MarkForNearestPlayer()
    {
        // nearestPlayer is null when GetNearestPlayer found no living player or hit an exception,
        // so there is nobody to mark.
        if (nearestPlayer == null)
        {
            return;
        }

        foreach (GameObject checkedPlayerObj in WM.allPlayers)
        {
            if (checkedPlayerObj == nearestPlayer.gameObject)
            {
                if (checkedPlayerObj == WM.localPlayer.gameObject)
                {
                    Highlight(WM.localPlayer.skillManager.highlightTimeNPC);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Only records the target and raises the flag. Nothing in this method moves the NPC.
    /// </summary>
    public void MoveToDestination(Vector3 pos)
    {
        currentDest = pos;
        moveToDestination = true;
    }

    /// <summary>
    /// Builds a 24-entry schedule with one behaviour per hour, 0 to 23, and appends it to
    /// randomizedBehaviours. The list is not cleared first, so a second call appends another 24
    /// entries. It then rebuilds behaviourIndexes from the schedule.
    /// </summary>
    public void RandomizeBehaviours()
    {
        // The fallback pool holds every behaviour that neither sits at a point nor sleeps. If no
        // behaviour qualifies, the fallback is drawn from all behaviours.
        List<NPC_Behaviour> _asleepBehavs = new List<NPC_Behaviour>();

        foreach (NPC_Behaviour behaviourToCheck in allBehaviours)
        {
            if (!behaviourToCheck.sitAtPoint && !behaviourToCheck.sleep)
            {
                _asleepBehavs.Add(behaviourToCheck);
            }
        }

        for (int i = 0; i < 24; i++)
        {
            NPC_Behaviour behaviourToAdd = null;
            if (_asleepBehavs.Count > 0)
            {
                behaviourToAdd = _asleepBehavs[UnityEngine.Random.Range(0, _asleepBehavs.Count)];
            }
            else
            {
                behaviourToAdd = allBehaviours[UnityEngine.Random.Range(0, allBehaviours.Count)];
            }
            List<NPC_Behaviour> unorderedBehaviours = allBehaviours;

            NPC_Behaviour selectedBehaviour = null;

            // OrderBy with ToList builds a new shuffled list, so allBehaviours keeps its own
            // order. The index lookup further down depends on that order.
            unorderedBehaviours = unorderedBehaviours.OrderBy(x => UnityEngine.Random.value).ToList();

            foreach (NPC_Behaviour behaviourToCheck in unorderedBehaviours)
            {
                // A behaviour with an empty hours list may run at any hour. Otherwise the current
                // hour i must be listed.
                if (behaviourToCheck.hours.Count <= 0 || behaviourToCheck.hours.Contains(i))
                {
                    int chance = behaviourToCheck.chance;
                    int rngNumber = UnityEngine.Random.Range(0, 100);
                    // Random.Range(0, 100) returns 0 to 99, so chance 30 succeeds on 31 of 100
                    // rolls and chance 99 or more always succeeds. Every success overwrites the
                    // earlier one, so the last winner in the shuffled order is kept.
                    if (chance >= rngNumber) // success
                    {
                        selectedBehaviour = behaviourToCheck;
                    }
                }
            }
            if (selectedBehaviour != null)
            {
                randomizedBehaviours.Add(selectedBehaviour);
            }
            else
            {
                randomizedBehaviours.Add(behaviourToAdd);
            }
        }

        // Each scheduled behaviour is turned into its position in allBehaviours, and the digits
        // are appended with no separator. For example, indices 3, 0 and 12 give "3012". A
        // behaviour stored at several positions appends each matching index.
        for (int i = 0; i < randomizedBehaviours.Count; i++)
        {
            for (int j = 0; j < allBehaviours.Count; j++)
            {
                if (allBehaviours[j] == randomizedBehaviours[i])
                {
                    behaviourIndexes += j.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Linear scan for the object nearest this NPC, skipping null entries. Because the comparison
    /// is strict, the earlier of two equally distant objects wins. Returns null for an empty array
    /// or one holding only nulls.
    /// </summary>
    GameObject GetClosestObject(GameObject[] enemies)
    {
        GameObject tMin = null;
        float minDist = Mathf.Infinity;
        Vector3 currentPos = transform.position;
        foreach (GameObject t in enemies)
        {
            if (t != null)
            {
                float dist = Vector3.Distance(t.transform.position, currentPos);
                if (dist < minDist)
                {
                    tMin = t;
                    minDist = dist;
                }
            }
        }
        return tMin;
    }

    #region RPC

    /// <summary>
    /// Every receiver checks its own local player's distance. The highlight turns on only if that
    /// player is within 45 units.
    /// </summary>
    [Rpc]
    public void RPC_Highlight(float time)
    {
        if (Vector3.Distance(transform.position, WM.localPlayer.transform.position) < 45)
        {
            highlightCheckDistTimer = 0.5f;
            isHighlighted = true;
            highlightTime = time;
        }
    }

    #endregion

    /// <summary>
    /// Does nothing while the NPC is knocked down. The duration is refreshed on every call, but the
    /// mark sound and the broadcast happen only on the call that first turns the highlight on, so
    /// repeated calls just extend it.
    /// </summary>
    public void Highlight(float time)
    {
        if (knockedDown)
        {
            return;
        }
        highlightTime = time;
        if (!isHighlighted)
        {
            if (WM.localPlayer != null)
            {
                WM.localPlayer.PlayMarkSound();
            }
            isHighlighted = true;
            RPC_Highlight(time);
        }
    }

    /// <summary>
    /// Re-picks the nearest drone once per second of accumulated frame time. Between picks the
    /// cached drone stays in use.
    /// </summary>
    public void GetNearestDrone()
    {
        nearestDroneTimer += Time.deltaTime;

        if (nearestDroneTimer >= 1f)
        {
            nearestDroneTimer = 0f;
            if (WM != null && WM.allDrones.Count > 0)
            {
                nearestDrone = GetClosestObject(WM.allDrones.ToArray()).GetComponent<DroneController>();
            }
            else
            {
                nearestDrone = null;
            }
        }
    }

    /// <summary>
    /// Refreshes nearestPlayer every half second. The timer pauses while weaponActive is set, so a
    /// refresh then happens only when immidiate is true.
    /// </summary>
    public void GetNearestPlayer(bool immidiate = false) {
        
        bool isPlayerNearestTimerActive = true;

        if (weaponActive)
        {
            isPlayerNearestTimerActive = false;
        }

        if (isPlayerNearestTimerActive)
        {
            nearestPlayerTimer += Time.deltaTime;
        }

        if (nearestPlayerTimer > 0.5f || immidiate)
        {
            // Any exception clears the target, including the one from reading WM.allPlayers when
            // WM is null or from a player object without FPP_Player.
            try
            {
                nearestPlayerTimer = 0f;
                List<GameObject> alivePlayers = new List<GameObject>();
                foreach (GameObject checkedPlayerObj in WM.allPlayers)
                {
                    if (checkedPlayerObj != null)
                    {
                        // Dead players are left out, so a dead player can never become the target.
                        if (!checkedPlayerObj.GetComponent<FPP_Player>().isDead)
                        {
                            alivePlayers.Add(checkedPlayerObj);
                        }
                    }
                }
                if (WM != null && alivePlayers.Count > 0)
                {
                    nearestPlayer = GetClosestObject(alivePlayers.ToArray()).GetComponent<FPP_Player>();
                }
                else
                {
                    nearestPlayer = null;
                }
            }
            catch
            {
                nearestPlayer = null;
            }
        }
    }

    /// <summary>
    /// Every 0.25 seconds, recomputes whether the nearest drone is in view and actually visible.
    /// The anger gain below runs every frame while seesDrone holds.
    /// </summary>
    public void DroneSight()
    {
        checkDroneSightTimer += Time.deltaTime;

        float distToDrone = 0f;
        // This local is set only on check frames. On the frames between checks it stays at 1.
        float angerDisMulti = 1f;

        if (checkDroneSightTimer >= 0.25f)
        {
            checkDroneSightTimer = 0f;

            // sight
            droneSightSensor.transform.position = headT.transform.position;

            if (nearestDrone != null)
            {
                distToDrone = Vector3.Distance(transform.position, nearestDrone.transform.position);
                Vector3 targetDirAngle = (nearestDrone.transform.position - transform.position);
                // find angle
                angleToDrone = Vector3.Angle(targetDirAngle, transform.forward);

                bool differentHeight = false;

                // A drone more than 3 units above or below the NPC's pivot counts as out of view,
                // whatever the angle.
                if (nearestDrone.transform.position.y - 3f > transform.position.y || nearestDrone.transform.position.y + 3f < transform.position.y)
                {
                    differentHeight = true;
                }

                // Vector3.Angle is unsigned, from 0 to 180, so this is in effect a cone of
                // maxLookAngle degrees around forward.
                if (angleToDrone >= -maxLookAngle && angleToDrone <= maxLookAngle && !differentHeight)
                {
                    droneInFOV = true;
                }
                else
                {
                    droneInFOV = false;
                }
            }
            else
            {
                droneInFOV = false;
            }

            if (droneInFOV && !sleeping && !knockedDown && !wakingUp && !isTiedUp)
            {
                droneSightSensor.transform.LookAt(nearestDrone.transform.position);
                // The sensor reaches 15 units. seesDrone is set only if the first detection is the
                // drone itself, so anything in between blocks the view.
                droneSightSensor.Length = 15f;
                droneSightSensor.Pulse();
                if (droneSightSensor.GetNearestDetection() == nearestDrone.gameObject)
                {
                    seesDrone = true;
                }
                else
                {
                    seesDrone = false;
                }
            }
            else
            {
                seesDrone = false;
            }

            // Example: at 12 units (48/60)*1.25 gives 1.0, at 0 units it gives 1.25, and at 36
            // units it gives 0.5. Anything farther is clamped up to 0.5.
            angerDisMulti = (60f - distToDrone) / 60f * 1.25f;
            if (angerDisMulti < 0.5f)
            {
                angerDisMulti = 0.5f;
            }
        }

        if (seesDrone)
        {
            IncreaseAnger(25f * angerDisMulti * extraSightMultiplier);
            nearestPlayer.RPC_SetSeenBySomething(false, 0f);
            if (nearestDrone != null)
            {
                nearestDrone.RPC_SetSeen(currentAnger, thresholdToNoticePlayer);
            }
            else
            {
                seesDrone = false;
                return;
            }
            // Police are called only at 95 anger or more, with no active chase and no call already
            // running. callCopsDroneDelay then blocks another drone-triggered call for 10 seconds.
            if (currentAnger >= 95f && policeManager.currentChaseLevel <= 0 && !callingCops && !callCopsDroneDelay)
            {
                WM.policeManager.anyoneAlertedInThisRun = true;
                policeManager.RPC_UpdateLastPosition(nearestDrone.transform.position, isWanderingPolice);
                updatedPolicePositionBeforeCall = true;
                callCopsDroneDelay = true;
                CallCops();
            }
        }

        if (callCopsDroneDelay)
        {
            // This timer advances only while the delay flag is set. When it passes 10 seconds it
            // resets to zero together with the flag.
            droneCallDelayTimer += Time.deltaTime;

            if (droneCallDelayTimer > 10f)
            {
                droneCallDelayTimer = 0f;
                callCopsDroneDelay = false;
            }
        }
    }

    /// <summary>
    /// Sets reachedEnd after more than 0.25 seconds at the path end. Away from the end the timer
    /// drains at one fifth of the frame time, so brief interruptions keep most of the progress.
    /// This method never clears reachedEnd.
    /// </summary>
    public void CheckReachedEnd()
    {
        if (AI.reachedEndOfPath)
        {
            reachedEndTimer += Time.deltaTime;
            if (reachedEndTimer > 0.25f)
            {
                reachedEnd = true;
            }
        }
        else if (reachedEndTimer > 0f)
        {
            reachedEndTimer -= Time.deltaTime / 5f;
        }
    }

    public void Sight()
    {
        // This runs every frame, so losing the target or setting ignoreEverything clears sight at
        // once without waiting for the next check.
        if (nearestPlayer == null || ignoreEverything)
        {
            seesPlayer = false;
        }
        checkSightTimer += Time.deltaTime;

        if (checkSightTimer >= 0.25f)
        {
            checkSightTimer = 0f;
            // sight
            sightSensor.transform.position = headT.transform.position; // set origin for the sensor to be our head

            #region bools related to showing disapointment if player was seen before knockout
            // Any sign of alarm marks that the player was seen. The flag is cleared only by the
            // 10-second reset at the end of this method.
            if (seePlayerTimer > 0.5f || weaponActive || surprised || callingCops || runAway || (checkOut && angerOverTime >= 75f))
            {
                sawPlayerBeforeKnockdown = true;
            }
            #endregion

            AtGlimpseChecker();

            if (nearestPlayer != null)
            {
                UpdateDistanceToPlayer(true);
                Vector3 targetDirAngle = (nearestPlayer.transform.position - transform.position);
                angleToPlayer = Vector3.Angle(targetDirAngle, transform.forward);

                bool differentHeight = false;

                // The vertical tolerance doubles from 3 to 6 units while the player is inside.
                float maxDistofYDiff = 3f;
                if (nearestPlayer.isInside)
                {
                    maxDistofYDiff = 6f;
                }

                if (nearestPlayer.transform.position.y - maxDistofYDiff > transform.position.y || nearestPlayer.transform.position.y + maxDistofYDiff < transform.position.y)
                {
                    differentHeight = true;
                }

                float maxAngleCheck = maxLookAngle;

                if (animatorLookAround)
                {
                    // The look-around bonus of 2.5 degrees applies only if the result stays at or
                    // below 87.5. A maxLookAngle of 85 becomes 87.5, while 86 stays 86.
                    if (maxAngleCheck + 2.5f <= 87.5f)
                    {
                        maxAngleCheck += 2.5f;
                    }
                }

                if (angleToPlayer >= -maxAngleCheck && angleToPlayer <= maxAngleCheck && !differentHeight)
                {
                    playerInFOV = true;
                }
                else
                {
                    playerInFOV = false;
                }
            }
            else
            {
                playerInFOV = false;
            }

            if (playerInFOV)
            {
                // A sleeping NPC can still notice a player whose flashlight is on, but at the
                // greatly reduced range set below.
                if (!sleeping || nearestPlayer.flashlightOn)
                {
                    if (!knockedDown && !wakingUp && !isTiedUp && !isBlind)
                    {
                        // Example: detectionDistance 20 with extraDistMulti 1 gives 20. It is
                        // halved to 10 for a civilian when the player is off the NPC's possession,
                        // then becomes 13.5 when looking around, 10.125 when stamina is drained,
                        // and about 1.52 when asleep.
                        float distance = nearestPlayer.detectionDistance * WM.difficultyManager.extraDistMulti;

                        if (!isPolice && !isWanderingPolice && nearestPlayer.currentPosessionNumber != possesionNumber)
                        {
                            distance *= 0.5f;
                        }

                        if (animatorLookAround)
                        {
                            distance *= 1.35f;
                        }

                        if (staminaDrainedCooldown)
                        {
                            distance *= 0.75f;
                        }

                        if (sleeping)
                        {
                            distance *= 0.15f;
                        }

                        // Aims one unit above the player's pivot rather than at the feet.
                        sightSensor.transform.LookAt(nearestPlayer.transform.position + new Vector3(0f, 1f, 0f));
                        sightSensor.Length = distance;
                        sightSensor.Pulse();
                        if (sightSensor.GetNearestDetection() == nearestPlayer.gameObject)
                        {
                            seesPlayer = true;
                        }
                        else if(sightSensor.GetNearestDetection() != null && sightSensor.GetNearestDetection().GetComponent<CarTrigger>() && sightSensor.GetNearestDetection().GetComponent<CarTrigger>().carScript.playerNickname == nearestPlayer.nickname)
                        {
                            // A hit on a car trigger whose car carries the target player's
                            // nickname also counts as seeing that player.
                            seesPlayer = true;
                        }
                        else
                        {
                            seesPlayer = false;
                        }
                    }
                    else
                    {
                        seesPlayer = false;
                    }
                }
                else
                {
                    seesPlayer = false;
                }
            }
            else
            {
                seesPlayer = false;
            }

            // Example: with maxLookAngle 60, a player 10 degrees off forward gives 2.5. At 50
            // degrees the result of 0.5 is clamped up to 0.75.
            angleSightMultiplier = (maxLookAngle - angleToPlayer) / 20f;
            if (angleSightMultiplier < 0.75f)
            {
                angleSightMultiplier = 0.75f;
            }

            // The 0.5 to 3 clamp comes before the sleep and close-range factors, so the final
            // value can go beyond 3. Example: at 2 units, 28/15 is about 1.87, then ×2 and ×4 give
            // about 14.9.
            distanceSightMultiplier = (30f - distanceToPlayer) / 15f;
            if (distanceSightMultiplier < 0.5f)
            {
                distanceSightMultiplier = 0.5f;
            }

            if (distanceSightMultiplier > 3)
            {
                distanceSightMultiplier = 3f;
            }

            if (sleeping)
            {
                distanceSightMultiplier *= 0.25f;
            }

            if (distanceToPlayer <= 5)
            {
                distanceSightMultiplier *= 2;
            }

            if (distanceToPlayer <= 2.5f)
            {
                distanceSightMultiplier *= 4;
            }
            

            #region update last position for police
            // Only on check frames, and only after more than half a second of continuous sight by
            // an alarmed NPC, is the player's position sent to the police manager.
            if (runAway || weaponActive ||surprised)
            {
                if (seePlayerTimer > 0.5f && seesPlayer)
                {
                    policeManager.RPC_UpdateLastPosition(nearestPlayer.transform.position, isWanderingPolice);
                    updatedPolicePositionBeforeCall = true;
                }
            }
            #endregion
        }

        #region npc is angry

        if (seesPlayer)
        {
            // seePlayerTimer measures continuous sight and drops to zero as soon as sight is lost.
            // lostPlayerTimer stops growing once it reaches 10.
            seePlayerTimer += Time.deltaTime;
            lostPlayerTimer = 0f;
        }
        else
        {
            seePlayerTimer = 0f;
            if (lostPlayerTimer < 10f)
            {
                lostPlayerTimer += Time.deltaTime;
            }
        }

        if (seesPlayer)
        {
            // Anger rises only when there is a reason to care: the player is on this NPC's
            // possession or acting illegally, the NPC is already alarmed, or it is checking out
            // with at least 50 anger.
            if (playerOnMyPossesion || nearestPlayer.doingIllegalStuff || runAway || runAtPlayer || weaponActive || (checkOut && currentAnger >= 50f))
            {
                // Longer continuous sight speeds up the gain. The multiplier is seePlayerTimer
                // clamped to 0.75 to 3.5.
                float timeMulti = seePlayerTimer;

                if (timeMulti < 0.75f)
                {
                    timeMulti = 0.75f;
                }

                if (timeMulti > 3.5f)
                {
                    timeMulti = 3.5f;
                }

                IncreaseAnger(nearestPlayer.detectionSpeed * angleSightMultiplier * distanceSightMultiplier * extraSightMultiplier * spotPlayerMultiplier * WM.difficultyManager.extraSightMulti * timeMulti);

                bool getsConfused = true;

                if (weaponActive || runAway)
                {
                    getsConfused = false;
                }

                // The confusion ratio is anger divided by the notice threshold. During a check-out
                // with glimpse checks enabled, minAngerToCheckAtGlimpse is used instead. For
                // example, anger 40 against a threshold of 80 sends 0.5.
                float angerStatus = thresholdToNoticePlayer;

                if (checkIfSeesAtGlimpse)
                {
                    if (checkOut)
                    {
                        angerStatus = minAngerToCheckAtGlimpse;
                    }
                }

                float processedAngerForConfusion = currentAnger / angerStatus;
               
                nearestPlayer.RPC_SetSeenBySomething(getsConfused, processedAngerForConfusion);

                // This is checked on every frame with sight, so SpottedPlayer keeps being called
                // while anger stays at or above the threshold.
                if (currentAnger >= thresholdToNoticePlayer)
                {
                    SpottedPlayer();
                }
            }
        }
        #endregion

        #region bools related to showing disapointment if player was seen before knockout
        if (sawPlayerBeforeKnockdown)
        {
            // Checks every 10 seconds. If the NPC is still seeing, chasing, checking out or
            // fleeing, the flag stays and the wait starts over.
            resetSawPlayerKnockdownTimer += Time.deltaTime;
            if (resetSawPlayerKnockdownTimer > 10)
            {
                resetSawPlayerKnockdownTimer = 0f;
                if (!seesPlayer && !runAtPlayer && !checkOut && !runAway)
                {
                    sawPlayerBeforeKnockdown = false;
                }
            }
        }
        #endregion
    }

    #region RPC

    /// <summary>
    /// Runs on the state authority. It is ignored while the NPC is knocked down, asleep, waking up,
    /// already alarmed or told to ignore stolen items. Otherwise anger jumps to its maximum, nearby
    /// players within 120 units get the message, and the NPC goes to investigate pos.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_NoticedStolenItem(Vector3 pos, float disturbanceAdd, string message) {
        
        if (dontNoticeStolenItems || knockedDown || sleeping || runAway || weaponActive || surprised || wakingUp)
        {
            return;
        }
        currentAnger = maxAnger;
        disturbance += disturbanceAdd;
        angerOverTime += 100f;

        WM.RPC_SendMessageToNearbyPlayers(120f, transform.position, message, "bad", false);

        CheckOutArea(pos);
    }

    /// <summary>
    /// Each active worthwhile object, taken in shuffled order, gets its own roll. A roll of 25 to
    /// 99 out of 0 to 99 succeeds, a 75% chance. The first matching branch decides what is
    /// revealed. Any success counts as finding something, even when no branch matches and nothing
    /// is shown.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_Interrogate()
    {
        bool foundSomething = false;
        wasInterrogated = true;
        if (worthwhileObjects.Count > 0 && worthwhileMarker != null)
        {
            SteamAchievementManager.UnlockAchievement("INTERROGATOR");
            worthwhileObjects = worthwhileObjects.OrderBy(x => UnityEngine.Random.value).ToList();
            foreach (GameObject worthwhileObject in worthwhileObjects)
            {
                if (worthwhileObject != null)
                {
                    if (worthwhileObject.activeInHierarchy)
                    {
                        int random = UnityEngine.Random.Range(0, 100);
                        Vector3 markerPosition = worthwhileObject.transform.position;
                        // When the object has a collider, the marker goes at the centre of its
                        // bounds instead of the transform pivot.
                        if (worthwhileObject.GetComponent<Collider>()) // recheck position
                        {
                            markerPosition = worthwhileObject.GetComponent<Collider>().bounds.center;
                        }

                        if (random >= 25) // success
                        {
                            foundSomething = true;

                            if (worthwhileObject.GetComponentInChildren<Safe>()) // safe, marker displays the combination
                            {
                                Safe safe = worthwhileObject.GetComponentInChildren<Safe>();

                                string combination = "";

                                // Joins the safe's values with dashes, so 4, 1 and 7 become
                                // "4-1-7".
                                for (int i = 0; i < safe.values.Count; i++)
                                {
                                    combination += safe.values[i].ToString();
                                    if (i < safe.values.Count - 1)
                                    {
                                        combination += "-";
                                    }
                                }

                                RPC_SpawnWorthwileMarker(markerPosition, combination);
                            }
                            else if (worthwhileObject.GetComponentInChildren<ElectronicSafe>()) // electronic safe, marker displays the combination
                            {
                                RPC_SpawnWorthwileMarker(markerPosition, worthwhileObject.GetComponentInChildren<ElectronicSafe>().code);
                            }
                            else if (worthwhileObject.GetComponent<Keypad>() && !worthwhileObject.GetComponent<Keypad>().isUnlocked) // keypad, marker displays the code
                            {
                                RPC_SpawnWorthwileMarker(markerPosition, worthwhileObject.GetComponent<Keypad>().code);
                            }
                            else if (worthwhileObject.GetComponent<Pickupable>() && worthwhileObject.GetComponent<Pickupable>().assignedItem.isKey) // key, marker shows there is a key
                            {
                                RPC_SpawnWorthwileMarker(markerPosition, "key");
                            }
                            else if (worthwhileObject.GetComponent<SecurityCamera>() && !worthwhileObject.GetComponent<SecurityCamera>().isMarked) // camera
                            {
                                // A camera that is not yet marked gets marked directly, with no
                                // floating marker.
                                worthwhileObject.GetComponent<SecurityCamera>().RPC_Mark(true);
                            }
                            else if(worthwhileObject.GetComponentInChildren<SoundTrap>() || worthwhileObject.GetComponentInChildren<GunTrap>()) // sound or gun trap
                            {
                                RPC_SpawnWorthwileMarker(markerPosition, "trap");
                            }
                        }
                    }
                }
            }
        }

        if (foundSomething)
        {
            WM.RPC_SendMessageToNearbyPlayers(30f, transform.position, "points of interest nearby have been marked", "good", false);

            // The voice index is chosen once here and passed into the RPC.
            int random = UnityEngine.Random.Range(0, voiceAsset.interrogationSuccessVoices.Count);
            RPC_InterrogateSuccessVoice(random);
        }
        else
        {
            WM.RPC_SendMessageToNearbyPlayers(30f, transform.position, "you didnt find out anything worthwhile", "bad", false);

            int random = UnityEngine.Random.Range(0, voiceAsset.interrogationFailVoices.Count);
            RPC_InterrogateFailVoice(random);
        }
    }   

    /// <summary>
    /// Each receiver creates its own copy of the marker at the given position and shows the given
    /// text on it.
    /// </summary>
    [Rpc]
    public void RPC_SpawnWorthwileMarker(Vector3 position, string text)
    {
        GameObject spawnedMarker = Instantiate(worthwhileMarker, position, Quaternion.identity);
        spawnedMarker.GetComponent<ExclamationMarker>().display = text;
    }
    #endregion

    /// <summary>
    /// Exits early when any required reference is missing or the canvas object is inactive.
    /// Otherwise it updates each status panel and keeps the canvas 0.25 units above the head.
    /// </summary>
    public void UIController()
    {
        if (headT == null || canvas == null || WM == null || WM.localPlayer == null)
        {
            return;
        }

        if (!canvas.canvasObj.activeInHierarchy)
        {
            return;
        }

        if (currentAnger > 5f && WM.localPlayer != null && !knockedDown && !isTiedUp)
        {
            // Shown only above 5 anger, and hidden when the difficulty preset turns off visibility
            // hints. Example: 30 out of 100 anger fills 0.3 of the bar.
            canvas.angerUI.SetActive(!WM.difficultyManager.GetCurrentPreset().disableVisibilityHint);
            canvas.angerFillUI.fillAmount = currentAnger / maxAnger;
        }
        else
        {
            canvas.angerUI.SetActive(false);
        }

        if (knockedDown && WM.localPlayer != null && canGetUp)
        {
            canvas.knockdownUI.SetActive(true);
            // knockdownTime is used directly as the fill fraction.
            canvas.knockdownFillUI.fillAmount = knockdownTime;
        }
        else
        {
            canvas.knockdownUI.SetActive(false);
        }

        if (isTiedUp && !knockedDown && WM.localPlayer != null)
        {
            canvas.tiedUI.SetActive(true);
            canvas.tiedFillUI.fillAmount = (breakTiesTimer) / maxTiesTime;
        }
        else
        {
            canvas.tiedUI.SetActive(false);
        }

        // The knockdown and dead panels are mutually exclusive: canGetUp decides which one a
        // knocked-down NPC shows.
        if (knockedDown && WM.localPlayer != null && !canGetUp)
        {
            canvas.deadUI.SetActive(true);
        }
        else
        {
            canvas.deadUI.SetActive(false);
        }

        canvas.canvasObj.transform.position = headT.position + new Vector3(0f, 0.25f, 0f);
    }
}
