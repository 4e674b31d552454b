/*
 * Runs one NPC's per-frame logic. Until loaded, it polls every 0.025 s until the world reports
 * that all players have spawned and play can start, then calls LoadNPC once; nothing else runs
 * while isReady is false. After that, every instance updates UI, animation and the highlight and
 * minimap visibility for its own local player. Only the instance with state authority runs the AI:
 * targeting, anger and disturbance bookkeeping, police calls, stamina, and a priority-ordered
 * chain of states. Waking up, knocked down, tied up, critical hit, door opening, sitting up,
 * sleeping and sitting return early and block everything below them. Lower states set
 * AI.destination, AI.maxSpeed and animator flags, and sight, drone sight and hearing run last.
 */
using Fusion;
using UnityEngine;
using System;

public partial class NPC : NetworkBehaviour
{
    #region Updates

    /// <summary>
    /// Accumulates time between load attempts and is reset to 0 after every attempt, whether or not
    /// the load went ahead.
    /// </summary>
    public float loadTimer;

    private void Update()
    {
        // Load attempts are throttled to one every 0.025 s. tryToLoad is cleared only when both
        // world checks pass, so LoadNPC runs once and the polling stops.
        if (tryToLoad)
        {
            loadTimer += Time.deltaTime;
            if(loadTimer >= 0.025f)
            {
                loadTimer = 0;
                if (WM.allPlayersSpawned() && WM.isReadyToPlay())
                {
                    tryToLoad = false;
                    LoadNPC();
                }
            }
        }

        // Until isReady is true, the rest of the frame is skipped, including all authority AI.
        // This method never sets isReady.
        if(isReady == false)
        {
            return;
        }

        UIController();

        Animator();

        TryGetBehaviours();
        CheckOptimization();

        // The highlight logic runs on each instance against that instance's local player,
        // regardless of authority, so outline and minimap visibility can differ per client.
        if (WM.localPlayer != null)
        {
            if (isHighlighted == false)
            {
                // While not highlighted, the distance test runs once per second. An NPC within the
                // local player's distanceToSpotNPCs gets highlighted for highlightTimeNPC seconds.
                highlightCheckDistTimer += Time.deltaTime;

                if (highlightCheckDistTimer >= 1.0f)
                {
                    highlightCheckDistTimer = 0.0f;
                    if (Vector3.Distance(transform.position, WM.localPlayer.transform.position) <= WM.localPlayer.skillManager.distanceToSpotNPCs)
                    {
                        if (isHighlighted == false)
                        {
                            Highlight(WM.localPlayer.skillManager.highlightTimeNPC);
                        }
                    }
                }
            }
            else
            {
                // While highlighted, the countdown runs every frame and the minimap icon and
                // canvas layer are reapplied each frame, so any other change to them is undone
                // until the highlight expires.
                highlightTime -= Time.deltaTime;

                if (minimapIcon.enabled == false)
                {
                    minimapIcon.enabled = true;
                }

                if(canvas.gameObject.layer != 13)
                {
                    canvas.gameObject.layer = 13;
                }

                // Shares highlightCheckDistTimer with the not-highlighted branch, but here the
                // check runs every 0.5 s.
                highlightCheckDistTimer += Time.deltaTime;

                if(highlightCheckDistTimer >= 0.5f)
                {
                    highlightCheckDistTimer = 0.0f;
                    // The outline stays on unless the NPC is both outside a 75 degree cone around
                    // the player's forward and farther than about 3.16 m (sqrMagnitude 10). The
                    // vector points from the player to the NPC and SignedAngle is taken about the
                    // Y axis. For example, an NPC directly behind at 2 m (angle 180, sqr 4) stays
                    // outlined, while one behind at 4 m (sqr 16) is hidden.
                    bool shouldBeHighlighted = true;
                    if (WM.localPlayer != null)
                    {
                        Vector3 dirToPlayerLocal = (transform.position - WM.localPlayer.transform.position);
                        if (Mathf.Abs(Vector3.SignedAngle(WM.localPlayer.transform.forward, dirToPlayerLocal, Vector3.up)) > 75f)
                        {
                            if((transform.position - WM.localPlayer.transform.position).sqrMagnitude > 10f)
                            {
                                shouldBeHighlighted = false;
                            }
                        }
                    }

                    if(highlight.highlighted != shouldBeHighlighted)
                    {
                        highlight.highlighted = shouldBeHighlighted;
                    }
                    // When the NPC is 45 m or more away and the spotting range is below 45, the
                    // countdown is zeroed. It drops below 0 on the next frame, and because the
                    // distance then exceeds the range, the highlight is switched off instead of
                    // running out the timer.
                    if(Vector3.Distance(transform.position, WM.localPlayer.transform.position) >= 45 && WM.localPlayer.skillManager.distanceToSpotNPCs < 45)
                    {
                        highlightTime = 0;
                    }
                }

                // When the countdown expires, an NPC still inside the spotting range is re-armed
                // for 10 s. Otherwise outline and icon are turned off and the canvas layer is set
                // to 2, which returns to the not-highlighted branch and its 1 s distance check.
                if (highlightTime < 0.0f)
                {
                    if (Vector3.Distance(transform.position, WM.localPlayer.transform.position) > WM.localPlayer.skillManager.distanceToSpotNPCs)
                    {
                        isHighlighted = false;
                        highlight.highlighted = false;
                        minimapIcon.enabled = false;
                        canvas.gameObject.layer = 2;
                    }
                    else
                    {
                        highlightTime = 10.0f;
                    }
                }
            }
        }

        // Everything below changes AI and behaviour state and runs only where this object has
        // state authority. Other instances run just the visual part above.
        if (HasStateAuthority)
        {
            GetNearestPlayer(false);
            GetNearestDrone();
            CanViewRoutines();
            VoiceDelays();
            // Movement is allowed or blocked every frame before any state branch runs: it is off
            // whenever the NPC is knocked down or tied up.
            AI.canMove = !knockedDown && !isTiedUp;
            // A knocked-down NPC that cannot get up counts in 30 s cycles. Only police types are
            // despawned when a cycle ends; others just restart the count. The return stops the
            // frame from touching the despawned object.
            if (knockedDown == true && canGetUp == false)
            {
                destroyNPCTimer += Time.deltaTime;
                if(destroyNPCTimer > 30)
                {
                    destroyNPCTimer = 0;
                    if(isWanderingPolice || isPolice == true)
                    {
                        Runner.Despawn(gameObject.GetComponent<NetworkObject>());
                        return;
                    }
                }
            }
            if(deadBodyTrigger != null)
            {
                // The dead-body trigger is active exactly while the NPC is down or tied up.
                deadBodyTrigger.SetActive(knockedDown || isTiedUp);
            }

            // While calledCops is set, disturbance is held at 0 every frame, so the disturbance
            // threshold below cannot start another call.
            if(calledCops == true)
            {
                disturbance = 0;
            }

            // Stamina drains only while the running animation flag is set: 2.5 when checking out
            // and 5 when charging the player.
            if (animatorRunning)
            {
                if(checkOut == true)
                {
                    DrainStamina(2.5f);
                }
                else if (runAtPlayer == true)
                {
                    DrainStamina(5f);
                }
            }

            // Door opening runs at 1.3 for police types, for armed NPCs, and for NPCs checking out
            // with anger at least half the notice threshold. This value scales doorOpenTimer, so
            // the 0.8 s finish is reached after about 0.615 s instead of 0.8 s.
            if((currentAnger >= thresholdToNoticePlayer * 0.5f && checkOut == true) || isWanderingPolice || isPolice || weaponActive)
            {
                openSpeed = 1.3f;
            }
            else
            {
                openSpeed = 1.0f;
            }
            
            // A change of the environment hour picks a new routine, but only when the NPC is in
            // none of the listed alert or incapacitated states. prevHour is not updated in this
            // method.
            if (prevHour != WM.enviro.Time.hours && !weaponActive && !checkOut && !runAway && !surprised && !isPolice && !knockedDown && !wakingUp)
            {
                SetNewBehaviour(false);
            }
            
            // The door sensor only runs while the NPC is allowed to move and is not already
            // opening a door, so a door being opened is not detected again.
            if (AI.maxSpeed > 0 && opening == false)
            {
                DoorSensor();
            }

            // Forgets the remembered hurt NPC once that NPC is neither knocked down nor tied up.
            if (lastFoundHurtNPC != null && (lastFoundHurtNPC.knockedDown == false && lastFoundHurtNPC.isTiedUp == false))
            {
                lastFoundHurtNPC = null;
            }

            // The disturbance call fires once per NPC, because disturbed is set here and never
            // cleared in this method. It applies only on difficulty presets above 0, and only to
            // non-police NPCs that are conscious, alive and untied. It messages players within 30
            // before calling the cops.
            if (disturbance >= disturbanceToCallCops && disturbed == false && calledCops == false && isPolice == false && isWanderingPolice == false && WM.difficultyManager.currentPreset > 0 && knockedDown == false && health > 0 && isTiedUp == false)
            {
                disturbed = true;
                WM.RPC_SendMessageToNearbyPlayers(30, transform.position, "npc disturbed", "bad", false);
                CallCops();
            }

            // Once the police chase level is 0 or below and the NPC is calm and upright,
            // calledCops and the post-chase flag are cleared so later calls become possible.
            // disturbed stays set.
            if (calledCops == true && policeManager.currentChaseLevel <= 0 && surprised == false && callingCops == false && knockedDown == false && runAway == false)
            {
                calledCops = false;
                calledCopsAfterChase = false;
            }

            if(reduceScoreDelay == true)
            {
                scoreDelayTimer -= Time.deltaTime;
                if(scoreDelayTimer <= 0)
                {
                    reduceScoreDelay = false;
                }
            }

            // A call in progress is cancelled completely if the NPC is tied up or knocked down,
            // and the return skips the rest of the frame. Otherwise, after copsCallTime the police
            // get the NPC's position (unless it was sent earlier), its search points, and a chase
            // at chaseLevel.
            if (callingCops == true)
            {
                if(isTiedUp == true || knockedDown == true)
                {
                    callingCopsTimer = 0;
                    callingCops = false;
                    calledCops = false;
                    return;
                }
                callingCopsTimer += Time.deltaTime;
                if(callingCopsTimer >= copsCallTime)
                {
                    callingCopsTimer = 0;
                    if(updatedPolicePositionBeforeCall == false)
                    {
                        policeManager.RPC_UpdateLastPosition(transform.position, false);
                    }

                    policeManager.AddNewPointsFromNPC(this);
                    policeManager.PoliceCalled(chaseLevel);
                    callingCops = false;
                }
            }

            // Counts down the dodge cooldown and clamps the timer at 0 when the cooldown ends.
            if (dodgeCooldown == true)
            {
                dodgeCooldownTimer -= Time.deltaTime;
                if (dodgeCooldownTimer <= 0)
                {
                    dodgeCooldownTimer = 0;
                    dodgeCooldown = false;
                }
            }

            // Sleepiness decays at 25 per second once sleepinessCooldownF has run out. While the
            // NPC is knocked down, it also raises knockdownTime by sleepiness times 0.01 per
            // second. For example, sleepiness 100 adds 1 per second. Because the check happens
            // before the addition, knockdownTime can overshoot 1; the knocked-down branch clamps
            // it.
            if (sleepiness > 0)
            {
                if (sleepinessCooldownF > 0)
                {
                    sleepinessCooldownF -= Time.deltaTime;
                }
                else
                {
                    sleepiness -= Time.deltaTime * 25;
                }
                if (knockdownTime < 1f && knockedDown == true)
                {
                    knockdownTime += Time.deltaTime * sleepiness * 0.01f;
                }
            }

            // Eases rigidbodySpeed toward AI.maxSpeed at rate 15 per second, clamps it to between
            // 0.25 and maxRigidSpeed, and then applies runSpeedMulti. The multiplier comes after
            // the clamp, so a drained NPC can sit at 0.1875 (0.25 times 0.75). runSpeedMulti is
            // only set further down, so this uses the previous frame's value.
            rigidbodySpeed = Mathf.Lerp(rigidbodySpeed, AI.maxSpeed, Time.deltaTime * 15);
            if(rigidbodySpeed > maxRigidSpeed)
            {
                rigidbodySpeed = maxRigidSpeed;
            }
            if(rigidbodySpeed < 0.25f)
            {
                rigidbodySpeed = 0.25f;
            }

            rigidbodySpeed *= runSpeedMulti;

            // Rotation is switched back on once lookAtTimer passes 0.1 s. This method does not
            // reset lookAtTimer.
            if(AI.enableRotation == false)
            {
                lookAtTimer += Time.deltaTime;
                if(lookAtTimer >= 0.1f)
                {
                    AI.enableRotation = true;
                }
            }

            // Waking up holds the NPC still for 1.75 s and then calls AfterWakingUp. The return
            // blocks every state below, including stamina regeneration and the senses.
            if (wakingUp == true)
            {
                animatorWakeUp = true;
                AI.maxSpeed = 0;
                lookAtHeadWeight = 0;
                universalStateTimer += Time.deltaTime;
                if(universalStateTimer > 1.75f)
                {
                    universalStateTimer = 0;
                    AfterWakingUp();
                }
                return;
            }

            // knockdownType 0 selects the knocked-down animation and any other value the tazed
            // one. When the NPC can get up, knockdownTime is clamped to 1 and falls by 1/75 per
            // second, so a full knockdown of 1 lasts 75 s before WakeUp. An NPC that cannot get up
            // stays in this branch.
            if (knockedDown == true)
            {
                if (knockdownType == 0)
                {
                    animatorKnockedDown = true;
                    animatorTazed = false;
                }
                else
                {
                    animatorTazed = true;
                    animatorKnockedDown = false;
                }
                AI.maxSpeed = 0;
                lookAtHeadWeight = 0;
                grounderIKWeight = 0.05f;
                if (canGetUp == true)
                {
                    if(knockdownTime > 1f)
                    {
                        knockdownTime = 1f;
                    }
                    knockdownTime -= Time.deltaTime / 75;

                    if (knockdownTime <= 0)
                    {
                        WakeUp();
                    }
                }
                return;
            }

            // Tied up: the NPC kneels and IncreaseAnger(5) is called every frame. breakTiesTimer
            // counts down to BreakOffZipTie; its starting value is not set in this method.
            if (isTiedUp == true)
            {
                AI.maxSpeed = 0f;
                lookAtHeadWeight = 0f;
                animatorKneel = true;
                IncreaseAnger(5);
                breakTiesTimer -= Time.deltaTime;
                if(breakTiesTimer <= 0)
                {
                    BreakOffZipTie();
                }
                return;
            }

            // Stamina regenerates at 2.5 per second except during staminaCooldown, which must
            // count out first. The drained flag clears at half of maxStamina. For example, with
            // maxStamina 100 it takes 20 s from empty to reach 50.
            if (currentStamina < maxStamina)
            {
                if (!staminaCooldown)
                {
                    currentStamina += (Time.deltaTime * 2.5f);
                    if (staminaDrainedCooldown == true && currentStamina >= (maxStamina / 2))
                    {
                        staminaDrainedCooldown = false;
                    }
                }
                else
                {
                    staminaCooldownTimer -= Time.deltaTime;
                    if (staminaCooldownTimer <= 0f)
                    {
                        staminaCooldown = false;
                    }
                }
            }

            // A drained NPC moves at 0.75 of run speed here and in rigidbodySpeed, and attacks
            // slower below.
            if(staminaDrainedCooldown == true)
            {
                runSpeedMulti = 0.75f;
            }
            else
            {
                runSpeedMulti = 1;
            }

            // A critical hit freezes the NPC for 1.5 s, then FightOrFlight(false) picks its
            // reaction.
            if (criticalHit)
            {
                AI.maxSpeed = 0;
                animatorCriticalHit = true;
                lookAtHeadWeight = 0;
                critTimer += Time.deltaTime;
                if(critTimer > 1.5f)
                {
                    critTimer = 0;
                    FightOrFlight(false);
                }
                return;
            }

            // Past 0.2 s (scaled by openSpeed), the open RPC is sent on every frame the door still
            // reports closed. At 0.8 s the door is handed to the close delay, and
            // doorCloseSensorTimer is set to -1.
            if (opening == true)
            {
                AI.maxSpeed = 0;
                animatorOpening = true;
                doorOpenTimer += Time.deltaTime * openSpeed;
                if(doorOpenTimer > 0.2f)
                {
                    if (detectedDoor.isOpen == false)
                    {
                        detectedDoor.RPC_OpenClose(false, true, false);
                    }
                }
                if(doorOpenTimer > 0.8f)
                {
                    doorCloseSensorTimer = -1f;
                    doorOpenTimer = 0;
                    AllAnimatorFalse();
                    closeDoorDelay = true;
                    closeDoorDelayTimer = 0f;
                    doorToClose = detectedDoor;
                    opening = false;
                }
                return;
            }

            // The close delay only advances while the NPC may move, 1.5 times faster when running,
            // so the door shuts after 0.75 s of walking or 0.5 s of running. It is skipped if the
            // door is gone, already closed, or the NPC is surprised. doorToClose is cleared in
            // every case.
            if (closeDoorDelay == true)
            {
                if (AI.maxSpeed > 0)
                {
                    float multip = animatorRunning ? 1.5f : 1f;
                    closeDoorDelayTimer += Time.deltaTime * multip;
                }
                if (closeDoorDelayTimer > 0.75f)
                {
                    closeDoorDelayTimer = 0f;
                    closeDoorDelay = false;
                    if (doorToClose != null && doorToClose.isOpen == true && surprised == false)
                    {
                        doorToClose.RPC_OpenClose(false, true, false);
                    }
                    doorToClose = null;
                }
            }

            // Sitting up turns off pathfinding and eases the NPC onto bedSitPoint for 1.25 s, then
            // hands control back to the AI.
            if(sitUp == true)
            {
                AI.enabled = false;
                transform.position = Vector3.Lerp(transform.position, bedSitPoint.position, Time.deltaTime * 10);
                transform.rotation = Quaternion.Lerp(transform.rotation, bedSitPoint.rotation, Time.deltaTime * 10);
                animatorSitUp = true;
                sitTimer += Time.deltaTime;
                if (sitTimer >= 1.25f)
                {
                    AI.enabled = true;
                    sitTimer = 0f;
                    sitUp = false;
                    animatorSitUp = false;
                }
                return;
            }

            // policemanAngerGrowth accumulates the seconds a policeman spends charging, aiming or
            // attacking. Every 12.5 s of it calls for backup and resets.
            if(isPolice == true || isWanderingPolice == true)
            {
                if(policemanAngerGrowth >= 12.5f)
                {
                    policemanAngerGrowth = 0.0f;
                    CallBackup();
                }
            }

            if (weaponActive == true)
            {
                if(staminaDrainedCooldown == false)
                {
                    attackSpeed = 1f;
                }
                else
                {
                    attackSpeed = 0.9f;
                }
                // If the target is missing or dead, the take-out voice plays once and the NPC
                // retargets, disarms and searches a random point within 5 of itself. Police also
                // report the suspect down and zero policeCheckAmount, so the police check-out
                // branch below ends in PoliceReturn.
                if(nearestPlayer == null || nearestPlayer.isDead)
                {
                    if (playedDeadPlayerVoice == false)
                    {
                        playedDeadPlayerVoice = true;
                        if (voiceAsset.takeOutPlayerVoices.Count > 0)
                        {
                            int randomVoice = UnityEngine.Random.Range(0, voiceAsset.takeOutPlayerVoices.Count);
                            RPC_PlayerDeathVoice(randomVoice);
                        }
                    }
                    GetNearestPlayer(true);
                    UpdateDistanceToPlayer(true);
                    seesPlayer = false;
                    seePlayerTimer = 0;
                    DisableWeapon();
                    CheckOutArea(PickRandomPointWithOrigin(5f, transform.position));
                    if (isPolice == true)
                    {
                        policeManager.RPC_PlaySuspectDown();
                        policeCheckAmount = 0;
                    }
                    return;
                }
                // Dodging turns off pathfinding and moves the NPC back by hand at 4 per second
                // from 0.05 s to 0.95 s, but only while a 0.2-long rear sensor is clear. After 1
                // s, a player within 2.5 is attacked with melee, or with the taser if the NPC has
                // one. Otherwise the dodge ends at 1.4 s, or once the rear has been blocked for
                // more than 0.5 s.
                if(isDodging == true)
                {
                    AI.maxSpeed = 0f;
                    AI.enabled = false;
                    dodgeTimer += Time.deltaTime;
                    backSensor.Length = 0.2f;
                    backSensor.Pulse();
                    UpdateDistanceToPlayer(false);
                    animatorDodge = true;
                    if(backSensor.IsObstructed == true)
                    {
                        backSensorTimer += Time.deltaTime;
                    }
                    else
                    {
                        backSensorTimer = 0;
                    }
                    if(dodgeTimer < 0.95f && dodgeTimer > 0.05f && backSensor.IsObstructed == false)
                    {
                        LookAtPosition(nearestPlayer.transform.position);
                        transform.position -= transform.forward * Time.deltaTime * 4f;
                    }
                    if (distanceToPlayer < 2.5f && dodgeTimer > 1f)
                    {
                        AllBoolsFalse(true);
                        AllAnimatorFalse();
                        if(hasTaser == false)
                        {
                            TriggerMeleeAttack(-1);
                        }
                        else
                        {
                            ShootTaser();
                        }
                        return;
                    }
                    if(dodgeTimer > 1.4f || backSensorTimer > 0.5f)
                    {
                        AllBoolsFalse(true);
                        AllAnimatorFalse();
                        FightOrFlight(false);
                        return;
                    }
                    return;
                }
                else if (runAtPlayer == true)
                {
                    if(nearestPlayer == null || nearestPlayer.isDead == true)
                    {
                        CheckOutArea(transform.position);
                        return;
                    }

                    // The chase retargets the player's current position and sends the chased RPC
                    // on every frame.
                    AI.destination = nearestPlayer.transform.position;
                    UpdateDistanceToPlayer(false);
                    nearestPlayer.RPC_SetChased();

                    runAtPlayerTimer += Time.deltaTime;
                    // Chase time feeds backup calls for police and runAtPlayerAnger for civilians.
                    // After 15 s of chasing, a civilian calls the cops once per chase, guarded by
                    // calledCopsAfterChase.
                    if(isPolice == true || isWanderingPolice == true)
                    {
                        policemanAngerGrowth += Time.deltaTime;
                    }
                    else
                    {
                        runAtPlayerAnger += Time.deltaTime;
                    }

                    if(runAtPlayerAnger > 15f)
                    {
                        runAtPlayerAnger = 0;
                        if(calledCopsAfterChase == false && calledCops == false)
                        {
                            calledCopsAfterChase = true;
                            CallCops();
                        }
                    }

                    // Once the player has been lost for 0.5 s, the chase timer runs six times as
                    // fast (1 plus 5), so the NPC switches to running sooner.
                    if(lostPlayerTimer >= 0.5f)
                    {
                        runAtPlayerTimer += Time.deltaTime * 5;
                    }

                    // The NPC runs once the chase has lasted 1.5 s or the player is more than 5
                    // away. Otherwise it walks at 1.25 times walk speed, halved when within 2 and
                    // not seeing the player. For example, walkSpeed 2 gives 2.5, or 1.25 in that
                    // close blind case.
                    if (runAtPlayerTimer >= 1.5f || distanceToPlayer > 5f)
                    {
                        animatorRunning = true;
                        animatorWalking = false;
                        AI.maxSpeed = runSpeed * runSpeedMulti;
                    }
                    else
                    {
                        float multip = 1f;
                        if(distanceToPlayer < 2f && seesPlayer == false)
                        {
                            multip = 0.5f;
                        }

                        animatorRunning = false;
                        animatorWalking = true;
                        AI.maxSpeed = walkSpeed * 1.25f * multip;
                    }

                    // After losePlayerTime without sight, the NPC gives up. Police also retarget
                    // and queue search points, and every NPC then checks a random point within 5
                    // of the police manager's last seen position.
                    if (lostPlayerTimer >= losePlayerTime)
                    {
                        seesPlayer = false;
                        DisableWeapon();
                        if (isPolice == true || isWanderingPolice == true)
                        {
                            GetNearestPlayer(true);
                            AddPoliceCheckPointsAfterChase();
                        }
                        CheckOutArea(PickRandomPointWithOrigin(5f, policeManager.lastSeenPosition));
                        return;
                    }

                    // Melee range is 1.65, or 1.5 against players tagged OtherPlayer, and is
                    // scaled by 0.95 without a weapon item, giving 1.5675 or 1.425.
                    float meleeAttackRange = 1.65f;

                    if(nearestPlayer.gameObject.CompareTag("OtherPlayer") == true)
                    {
                        meleeAttackRange = 1.5f;
                    }

                    if(weaponItem == null)
                    {
                        meleeAttackRange *= 0.95f;
                    }

                    // An NPC marked scaredByGun that faces the Silenced Pistol drops its weapon
                    // and decides again through FightOrFlight.
                    if(scaredByGun == true && nearestPlayer.weaponManager.currentEquipped == "Silenced Pistol")
                    {
                        scaredByGun = false;
                        hasWeapon = false;
                        weaponActive = false;
                        RPC_CheckWeapon(0.05f);
                        AllBoolsFalse(true);
                        AllAnimatorFalse();
                        FightOrFlight(false);
                        return;
                    }

                    // Against a driving player the only action is a kick-out, within 4 and in
                    // sight. On foot, melee fires when the path ends or the player is in range and
                    // seen. The taser fires only with ammo, 0.5 s of sight, and a range of
                    // shootDistance, cut to 80% for targets moving at 1.5 or faster. For example,
                    // shootDistance 10 gives 10 and 8.
                    if (nearestPlayer.drivingCar == true)
                    {
                        if(distanceToPlayer <= 4f && seesPlayer == true)
                        {
                            nearestPlayer.RPC_KickedOutCar();
                        }
                    }
                    else if (AI.reachedDestination || ((distanceToPlayer <= meleeAttackRange) && seesPlayer == true))
                    {
                        TriggerMeleeAttack(-1);
                    }
                    else if (hasTaser == true && (((distanceToPlayer < shootDistance && nearestPlayer.rigidVelocity < 1.5f) || (distanceToPlayer < (shootDistance * 0.8f) && nearestPlayer.rigidVelocity >= 1.5f)) && ammoLeft > 0 && seePlayerTimer > 0.5f))
                    {
                        ShootTaser();
                    }
                }
                else if (shootTaser == true)
                {
                    // Aiming holds still at a point 0.5 above the player. The NPC goes back to
                    // charging if the player is lost for over 0.3 s, the taser is gone, or the
                    // player is beyond 1.25 times shootDistance. Within 1.6 to 1.85 and in sight,
                    // it switches to melee variant 1 or 2, since the int Range upper bound is
                    // exclusive.
                    AI.maxSpeed = 0;
                    LookAtPosition(nearestPlayer.transform.position + new Vector3(0, 0.5f, 0));
                    UpdateDistanceToPlayer(false);
                    animatorAimGun = true;
                    if (lostPlayerTimer > 0.3f || hasTaser == false || distanceToPlayer > (shootDistance * 1.25f))
                    {
                        AllAnimatorFalse();
                        AllBoolsFalse(true);
                        runAtPlayer = true;
                        return;
                    }
                    
                    if(isPolice == true || isWanderingPolice == true)
                    {
                        policemanAngerGrowth += Time.deltaTime;
                    }
                    if (distanceToPlayer <= 1.6f + UnityEngine.Random.Range(0, 0.25f) && seesPlayer == true)
                    {
                        TriggerMeleeAttack(UnityEngine.Random.Range(1, 3));
                    }
                }
                else if (meleeAttack == true)
                {
                    // The attack ends when GetCurrentAnimatorTime(animator, 1) reaches timing
                    // after 0.5 s, or when attackTime reaches twice timing as a fallback. Timing
                    // is 0.8, or 0.75 past 3, so the fallback is 1.6 or 1.5. The distance is then
                    // re-measured: beyond 1.5 the NPC charges, otherwise it attacks again.
                    if (isPolice == true || isWanderingPolice == true)
                    {
                        policemanAngerGrowth += Time.deltaTime;
                    }
                    AI.maxSpeed = 0;
                    LookAtPosition(nearestPlayer.transform.position);
                    attackTime += Time.deltaTime * attackSpeed * attackSpeedMulti;
                    float timing = 0.8f;
                    if(distanceToPlayer > 3f)
                    {
                        timing = 0.75f;
                    }
                    if ((GetCurrentAnimatorTime(animator, 1) >= timing && attackTime > 0.5f) || attackTime >= (timing * 2f))
                    {
                        AllAnimatorFalse();
                        AllBoolsFalse(true);
                        UpdateDistanceToPlayer(true);
                        if (distanceToPlayer > 1.5f)
                        {
                            runAtPlayer = true;
                        }
                        else
                        {
                            TriggerMeleeAttack(-1);
                        }
                    }
                }
                // Reached by every armed sub-state except dodging and the ones that returned
                // above.
                Dodge();
            }

            // CallCops is invoked on every frame spent running away. The NPC runs to currentDest
            // and, once stopped and slow (0.3 or less), plays the scared pose. It returns to its
            // routine once anger falls to 85% of the notice threshold.
            if (runAway == true)
            {
                CallCops();
                AI.destination = currentDest;
                float distToDest = Vector3.Distance(transform.position, AI.destination);
                CheckReachedEnd();
                if (AI.reachedDestination || reachedEnd == true)
                {
                    if (rigidbodySpeed <= 0.3f || AI.maxSpeed == 0)
                    {
                        animatorRunning = false;
                        animatorScared = true;
                    }
                    AI.maxSpeed = 0;
                }
                else
                {
                    animatorRunning = true;
                    animatorScared = false;
                    AI.maxSpeed = runSpeed * runSpeedMulti;
                }

                if (currentAnger <= thresholdToNoticePlayer * 0.85f)
                {
                    SetNewBehaviour(true);
                }
            }

            // Surprise freezes the NPC facing the nearest player for 1.7 s, then it runs away.
            // This shares checkOutTimer with the check-out branch.
            if (surprised == true)
            {
                animatorSurprised = true;
                AI.maxSpeed = 0;
                checkOutTimer += Time.deltaTime;
                if (nearestPlayer != null)
                {
                    LookAtPosition(nearestPlayer.transform.position);
                }
                if (checkOutTimer > 1.7f)
                {
                    checkOutTimer = 0;
                    RunAway();
                }
            }

            // A returning policeman runs to returnPositionCop. On arrival, or within 1.5, its car
            // is told to leave and the NPC despawns. The return skips the rest of the frame.
            if (returnPolice == true)
            {
                AI.destination = returnPositionCop;
                float distToDest = Vector3.Distance(transform.position, returnPositionCop);
                CheckReachedEnd();
                if (AI.reachedDestination || distToDest < 1.5f || reachedEnd == true)
                {
                    assignedPoliceCar.LeaveLocation();
                    Runner.Despawn(GetComponent<NetworkObject>());
                    return;
                }
                AI.maxSpeed = runSpeed * runSpeedMulti;
                animatorWalking = false;
                animatorLookAround = false;
                animatorRunning = true;
            }

            if (checkOut == true)
            {
                // A checking-out NPC that has seen the player for 0.75 s, with anger at least
                // minAngerToCheckAtGlimpse, moves its target to the player once the player is more
                // than 1 away from it.
                if (seesPlayer == true && seePlayerTimer > 0.75f && checkIfSeesAtGlimpse == true)
                {
                    if (currentAnger >= minAngerToCheckAtGlimpse)
                    {
                        if(nearestPlayer != null && nearestPlayer.isDead == false && Vector3.Distance(currentDest, nearestPlayer.transform.position) > 1)
                        {
                            currentDest = nearestPlayer.transform.position;
                        }
                    }
                }
                AI.destination = currentDest;
                float distToDest = Vector3.Distance(transform.position, currentDest);

                CheckReachedEnd();
                // On arrival the NPC looks around for 2.5 s of timer. The timer runs at 0.35 speed
                // while the NPC sees a player, so this takes about 7.1 s.
                if (AI.reachedDestination || reachedEnd == true || distToDest <= AI.endReachedDistance)
                {
                    animatorRunning = false;
                    animatorWalking = false;
                    animatorLookAround = true;
                    AI.maxSpeed = 0;
                    float speed = 1.0f;
                    if(seesPlayer == true)
                    {
                        speed = 0.35f;
                    }
                    checkOutTimer += Time.deltaTime * speed;
                    if(checkOutTimer >= 2.5f)
                    {
                        checkOutTimer = 0;
                        // Civilians with anger of 75 or less go back to their routine. Angrier
                        // ones take the next queued point, or else a random point within 15.
                        if (isPolice == false)
                        {
                            if (currentAnger <= 75)
                            {
                                SetNewBehaviour(true);
                            }
                            else if (pointsToCheck.Count > 0)
                            {
                                CheckOutArea(pointsToCheck[0]);
                                pointsToCheck.RemoveAt(0);
                            }
                            else
                            {
                                CheckOutArea(PickRandomPointWithOrigin(15f, transform.position));
                            }
                        }
                        else
                        {
                            // Police drop the point just searched and then go to the new head of
                            // the list, so at least two points are needed. Each step spends one
                            // policeCheckAmount. The search voice plays at most once, with
                            // Range(0, 50) above 20, which is 29 of 50 values (58%). Any exception
                            // sends the policeman home.
                            if (pointsToCheckPolice.Count > 1 && policeCheckAmount > 0)
                            {
                                try
                                {
                                    pointsToCheckPolice.RemoveAt(0);
                                    CheckOutArea(pointsToCheckPolice[0]);
                                    policeCheckAmount--;
                                    if (playedRandomCheckoutVoice == false)
                                    {
                                        if (UnityEngine.Random.Range(0, 50) > 20)
                                        {
                                            playedRandomCheckoutVoice = true;
                                            int randomVoice = UnityEngine.Random.Range(0, voiceAsset.checkOutRandomVoices.Count);
                                            RPC_SearchVoice(randomVoice);
                                        }
                                    }
                                }
                                catch
                                {
                                    Debug.Log("Couldnt check out area for police. Policeman returning home");
                                    PoliceReturn(false);
                                }
                            }
                            else
                            {
                                // With no points or checks left, the policeman returns. The
                                // end-chase voice is skipped if the suspect-down path already set
                                // playedDeadPlayerVoice.
                                PoliceReturn(false);
                                if(playedDeadPlayerVoice == false)
                                {
                                    int randomVoice = UnityEngine.Random.Range(0, voiceAsset.endChaseVoices.Count);
                                    RPC_ChaseEndVoice(randomVoice);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // On the way to the check point, the NPC runs if angerOverTime is 50 or more,
                    // disturbance is at least half the call threshold, it is set to always run, or
                    // cops were called; otherwise it walks.
                    checkOutTimer = 0;
                    animatorLookAround = false;
                    if (angerOverTime >= 50 || disturbance >= disturbanceToCallCops * 0.5f || alwaysRunWhenCheckout == true || calledCops == true)
                    {
                        AI.maxSpeed = runSpeed * runSpeedMulti;
                        animatorWalking = false;
                        animatorRunning = true;
                    }
                    else
                    {
                        AI.maxSpeed = walkSpeed;
                        animatorWalking = true;
                        animatorRunning = false;
                    }
                }
            }

            // Calm NPCs say an ambient line every 15 to 89 s, because the int Range upper bound is
            // exclusive.
            if(moveToDestination == true || sitting == true || isOnSidewalk == true)
            {
                randomVoiceTimer -= Time.deltaTime;
                if(randomVoiceTimer <= 0)
                {
                    randomVoiceTimer = UnityEngine.Random.Range(15, 90);
                    if (voiceAsset.randomAmbientVoices.Count > 0)
                    {
                        int randomVoice = UnityEngine.Random.Range(0, voiceAsset.randomAmbientVoices.Count);
                        RPC_RandomVoice(randomVoice);
                    }
                }
            }

            if (moveToDestination == true)
            {
                AI.destination = currentDest;
                AI.maxSpeed = walkSpeed;
                animatorWalking = true;
                float distToDest = Vector3.Distance(transform.position, AI.destination);
                CheckReachedEnd();
                // On arrival, the next state is chosen from the behaviour flags in order: sidewalk
                // stroll, sit at point, sleep, and otherwise idle at the destination.
                if (AI.reachedDestination || reachedEnd == true)
                {
                    AllAnimatorFalse();
                    AllBoolsFalse(true);
                    if(currentBehaviour.sidewalkStroll == true)
                    {
                        BeginSidewalkStroll();
                    }
                    else if (currentBehaviour.sitAtPoint == true)
                    {
                        sitting = true;
                    }
                    else if (currentBehaviour.sleep == true)
                    {
                        sitDownToSleep = true;
                    }
                    else
                    {
                        atDestination = true;
                    }
                }
            }

            if (returnHomeFromSidewalk == true)
            {
                AI.destination = currentDest;
                AI.maxSpeed = walkSpeed;
                animatorWalking = true;
                float distToDest = Vector3.Distance(transform.position, AI.destination);
                // Arrival counts when the path reports the destination reached, or within 2 at the
                // end of the path. The NPC then walks back to the behaviour's point.
                if (AI.reachedDestination || (distToDest < 2f && AI.reachedEndOfPath))
                {
                    AllBoolsFalse(true);
                    AllAnimatorFalse();
                    MoveToDestination(currentBehaviour.pointToReach.position);
                }
            }

            // The stroll walks the sidewalk points in a loop, wrapping the index to 0 after the
            // last one. Reaching a waypoint ends the frame early.
            if(isOnSidewalk == true)
            {
                AI.destination = currentBehaviour.sidewalkPoints[currentBehaviour.currentSidewalkIndex].position;
                animatorWalking = true;
                AI.maxSpeed = walkSpeed;
                float distToDest = Vector3.Distance(transform.position, AI.destination);
                if (AI.reachedDestination || (distToDest < 2f && AI.reachedEndOfPath))
                {
                    currentBehaviour.currentSidewalkIndex += 1;
                    if (currentBehaviour.currentSidewalkIndex >= currentBehaviour.sidewalkPoints.Count)
                    {
                        currentBehaviour.currentSidewalkIndex = 0;
                    }
                    return;
                }
            }

            // Easing toward the bed uses unscaled time, while the 2 s sit timer uses scaled time.
            // bedSitPoint is stored here for the later sit-up.
            if (sitDownToSleep == true)
            {
                transform.position = Vector3.Lerp(transform.position, currentBehaviour.bedSitPoint.position, Time.unscaledDeltaTime * 10);
                transform.rotation = Quaternion.Lerp(transform.rotation, currentBehaviour.bedSitPoint.rotation, Time.unscaledDeltaTime * 10);
                AI.enabled = false;
                animatorSitDown = true;
                bedSitPoint = currentBehaviour.bedSitPoint;
                sitTimer += Time.deltaTime;
                if (sitTimer >= 2)
                {
                    sitTimer = 0;
                    AllBoolsFalse(true);
                    AllAnimatorFalse();
                    sleeping = true;
                }
                return;
            }

            if (sleeping == true)
            {
                AI.enabled = false;
                transform.position = Vector3.Lerp(transform.position, currentBehaviour.bedSleepPoint.position, Time.unscaledDeltaTime * 15);
                transform.rotation = Quaternion.Lerp(transform.rotation, currentBehaviour.bedSleepPoint.rotation, Time.unscaledDeltaTime * 15);
                lookAtHeadWeight = 0f;
                animatorSleeping = true;
                return;
            }

            if (sitting == true)
            {
                // A sitting behaviour without a point is abandoned for a new one.
                if(currentBehaviour.pointToReach == null)
                {
                    SetNewBehaviour(true);
                    return;
                }
                AI.enabled = false;
                transform.position = Vector3.Lerp(transform.position, currentBehaviour.pointToReach.position, Time.unscaledDeltaTime * 10);
                transform.rotation = Quaternion.Lerp(transform.rotation, currentBehaviour.pointToReach.rotation, Time.unscaledDeltaTime * 10);
                animatorSitting = true;
                return;
            }

            // Idle animation flags are copied from the behaviour, and head look-at is off while
            // working or drinking.
            if (atDestination == true)
            {
                animatorIdle1 = currentBehaviour.idle1;
                animatorIdle2 = currentBehaviour.idle2;
                animatorWorkOn = currentBehaviour.workOn;
                animatorDance = currentBehaviour.dance;
                animatorDrink = currentBehaviour.drink;
                if (animatorWorkOn || animatorDrink)
                {
                    lookAtHeadWeight = 0f;
                }
                else
                {
                    lookAtHeadWeight = 1f;
                }
                AI.maxSpeed = 0;
                LookAtPosition(AI.destination);
                // The NPC moves to a random spot near its point every 5 to 14 s. The move is
                // skipped only when it both sees a player and that player is on its possession.
                if (currentBehaviour.randomlySwitchPosition == true)
                {
                    randomPositionSwitchTimer -= Time.deltaTime;
                    if (randomPositionSwitchTimer <= 0)
                    {
                        randomPositionSwitchTimer = UnityEngine.Random.Range(5, 15);
                        if(seesPlayer == false || playerOnMyPossesion == false)
                        {
                            AllBoolsFalse(true);
                            AllAnimatorFalse();
                            MoveToDestination(PickRandomPoint(currentBehaviour.pointToReach.position, currentBehaviour.randomPositionRange, 0, 10));
                        }
                    }
                }
            }

            // Anger decays only after the cooldown ends, and only while no police chase is active
            // or the NPC is police. Anger falls by 5 per second times angerReduceMultiplier,
            // halved during check-out. angerOverTime falls by 0.5 per second once disturbance is
            // 0.
            if (isAngerCooldown == true)
            {
                angerCooldownTimer -= Time.deltaTime;
                if (angerCooldownTimer <= 0)
                {
                    isAngerCooldown = false;
                }
            }
            else
            {
                if (policeManager.currentChaseLevel <= 0 || isPolice == true)
                {
                    if (surprised == false && callingCops == false)
                    {
                        float multip = 1;
                        if (checkOut == true)
                        {
                            multip = 0.5f;
                        }
                        if (currentAnger > 0)
                        {
                            currentAnger -= Time.deltaTime * 5 * multip * angerReduceMultiplier;
                        }
                        if (angerOverTime > 0 && disturbance <= 0)
                        {
                            angerOverTime -= Time.deltaTime * (0.5f);
                        }

                        //jobs reduce anger from police
                        if (WM.tutorialJobs != null && WM.tutorialJobs.tutorialActive == true)
                        {
                            if (WM.tutorialJobs.tutorialJobs[WM.tutorialJobs.currentActiveJob].blockPolice == true)
                            {
                                currentAnger -= Time.deltaTime * 5 * angerReduceMultiplier;
                            }
                        }

                        // Disturbance decays only once anger is gone and the NPC is not checking
                        // out, at 1/25 per second times the multiplier. For example, disturbance
                        // 10 with multiplier 1 takes 250 s to clear.
                        if (currentAnger <= 0 && disturbance > 0 && checkOut == false)
                        {
                            disturbance -= Time.deltaTime / 25f * angerReduceMultiplier;
                        }
                    }
                }
            }

            //player on NPC possesion check
            if (isPolice == true)
            {
                playerOnMyPossesion = true;
            }
            else if (isWanderingPolice == true)
            {
                if (policeManager.lastSeenPosition != Vector3.zero)
                {
                    playerOnMyPossesion = true;
                }
                else
                {
                    playerOnMyPossesion = false;
                }
            }
            else
            {
                if (nearestPlayer != null && nearestPlayer.currentPosessionNumber == possesionNumber)
                {
                    playerOnMyPossesion = true;
                }
                else
                {
                    playerOnMyPossesion = false;
                }
            }

            // The senses run last, so they only update on frames where no earlier state returned.
            Sight();
            DroneSight();
            Hearing();
        }
    }

    #endregion
}
