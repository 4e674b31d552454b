/*
 * Drives an NPC's reactions to players and to the world: being zip-tied and breaking free, calling
 * the police, opening and re-closing doors, finding hurt NPCs, being knocked down and dropping
 * loot, hearing the nearest player, growing sleepy, showing or hiding its weapon, picking a
 * behaviour for each in-game hour, and culling its rendering by camera distance. The methods share
 * flags such as knockedDown, isTiedUp, weaponActive, calledCops and checkOut, which they set,
 * reset and check to gate one another. Several timers advance by Time.deltaTime, so
 * CheckOptimization, DoorSensor, Hearing and AddSleepiness are meant to be called once per frame.
 * Game state is mostly changed only under HasStateAuthority, while the RPCs play sounds,
 * animations and weapon visibility on every client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion;
using UnityEngine.Rendering;

public partial class NPC : NetworkBehaviour {      
    [Rpc]
    public void RPC_TieUp() {
        // The sound plays on every client that receives the RPC, but the tie state below is set
        // only on the state authority.
        Instantiate(tieUpSound, transform.position, Quaternion.identity);

        if(HasStateAuthority) { 
            isTiedUp = true;
            // Random.Range with ints excludes the maximum, so the base is 105 to 119 seconds. For
            // example, 90 + 20 = 110 becomes 55 when maxHealth is at least 300, and 82.5 when it
            // is from 150 to 299.
            breakTiesTimer = 90 + UnityEngine.Random.Range(15, 30);

            if(maxHealth >= 300)
                breakTiesTimer *= 0.5f;
            else if (maxHealth >= 150)
                breakTiesTimer *= 0.75f;

            // maxTiesTime is taken after the health scaling but before the bonuses, so stacked
            // bonus time can push breakTiesTimer above it.
            maxTiesTime = breakTiesTimer;

            foreach(BonusPenalty bonus in WM.bonusManager.allBonuses)
            {
                if (bonus.isActive && bonus.increaseTiedUpTime > 0)
                    breakTiesTimer += bonus.increaseTiedUpTime;
            }
            
            WM.challengesManager.RPC_AdvanceChallenge("zip_tied");
        }
    }

    /// <summary>
    /// calledCops is cleared so that the CallCops below is not blocked by an earlier call. isTiedUp
    /// must be cleared first, because CallCops returns early while it is true.
    /// </summary>
    public void BreakOffZipTie() {
        isTiedUp = false;
        AllBoolsFalse(true);
        AllAnimatorFalse();
        calledCops = false;
        WM.RPC_SendMessageToNearbyPlayers(45, transform.position, "npc broke off zip tie", "bad", false);

        if(!hasWeapon)    
            FightOrFlight(true);
        else
        {
            CallCops();
            // An armed NPC calls the police and then investigates a random point picked around its
            // own position.
            CheckOutArea(PickRandomPointWithOrigin(10, transform.position));
        }
    }

    [Rpc]
    public void RPC_CallCopsSound() {
        sfxSource.pitch = 1f;

        // A disrupted network picks the longer clip, which matches the longer copsCallTime that
        // CallCops sets in the same case.
        if (policeManager.disruptedNetwork) { 
            if (callCopsLongerClip != null)
                sfxSource.PlayOneShot(callCopsLongerClip);
        }
        else {
            if (callCopsClip != null)
                sfxSource.PlayOneShot(callCopsClip);
        }
    }

    public void CallCops() {
        // A call happens only once until calledCops is reset, which only BreakOffZipTie and
        // RPC_KnockDown do in this code.
        if (!HasStateAuthority || calledCops || callingCops || isTiedUp || knockedDown)
            return;

        callingCops = true;
        calledCops = true;
        callingCopsTimer = 0;

        if (policeManager.disruptedNetwork)
            copsCallTime = 7;
        else
            copsCallTime = 4;

        // The base time is scaled by callCopsTimeMulti. For example, a disrupted network with a
        // multiplier of 1.5 gives 7 * 1.5 = 10.5.
        copsCallTime *= callCopsTimeMulti;
        RPC_CallCopsSound();
    }

    public void CanViewRoutines() {
        if (weaponActive || runAway ||surprised || isTiedUp || knockedDown || checkOut || isPolice || isWanderingPolice) {
            canViewRoutines = false;
            return;
        }
        else
            canViewRoutines = true;
    }

    public void CheckOptimization() {
        // check highlight
        if (highlight.highlighted) {
            highlight.enabled = true;
            highlightOptimizeTimer = 0;
        }
        else
        {
            // The highlight component stays enabled for 0.5 seconds after the highlight ends and
            // is then switched off.
            if (highlight.enabled)
            {
                highlightOptimizeTimer += Time.deltaTime;

                if (highlightOptimizeTimer >= 0.5f)
                {
                    highlightOptimizeTimer = 0;
                    highlight.enabled = false;
                }
            }
        }

        // check distance from player
        checkDistToLocalTimer += Time.deltaTime;

        // The distance work below runs about once per second, not every frame.
        if (checkDistToLocalTimer >= 1)
        {
            checkDistToLocalTimer = 0;
            currentCamera = Camera.main;

            // With no main camera, the method returns and the previous culling settings stay in
            // place.
            if(currentCamera == null) return;

            float distance = Vector3.Distance(currentCamera.transform.position, transform.position);

            // An NPC that cannot move (maxSpeed 0) is fully culled at any distance. For example,
            // at 40 units the animator uses CullUpdateTransforms, and the renderers stay on with
            // shadows off.
            if (distance > 45 || AI.maxSpeed <= 0)
            {
                animator.cullingMode = AnimatorCullingMode.CullCompletely;
            }
            else if (distance > 30)
            {
                animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
            }
            else
            {
                animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            }

            // Beyond 75 units the renderers are turned off. Within that range they cast shadows
            // only at 30 units or less.
            if(distance > 75) // nobody can see this far!
            {
                foreach (var renderer in renderers)
                {
                    renderer.enabled = false;
                }
            }
            else
            {
                foreach (var renderer in renderers)
                {
                    renderer.enabled = true;

                    if (distance <= 30)
                        renderer.shadowCastingMode = ShadowCastingMode.On;
                    else
                        renderer.shadowCastingMode = ShadowCastingMode.Off;
                }
            }
        }
    }    

    public void TryGetBehaviours() {
        if (getBehavioursClient) {
            if (behaviourIndexes.Length <= 0) // wait until rpc is called
                return;

            // The state authority does not rebuild its list; it only clears the flag.
            if(HasStateAuthority) {
                getBehavioursClient = false;
                return;
            }

            for (int i = 0; i < behaviourIndexes.Length; i++) {
                int bIndex = 0;
                // The string form of each element is parsed as an index into allBehaviours, and
                // Int32.Parse throws FormatException if the text is not numeric.
                bIndex = Int32.Parse(behaviourIndexes[i].ToString());
                randomizedBehaviours.Add(allBehaviours[bIndex]);
            }
            getBehavioursClient = false;
        }
    }  

    /// <summary>
    /// Alerts the other NPCs of the same possession that are within 30 units and not deaf, sending
    /// them to this NPC's position.
    /// </summary>
    public void AlertOtherTenants() {
        if (assignedPosession == null) return;

        for (int i = 0; i < assignedPosession.npcs.Count; i++) {
            if (assignedPosession.npcs[i] == this) continue;

            if (Vector3.Distance(transform.position, assignedPosession.npcs[i].transform.position) < 30f)
            {
                if (!assignedPosession.npcs[i].isDeaf)
                    assignedPosession.npcs[i].RPC_AlertToLocation(transform.position, 75, false, false, 0.5f);
            }
        }
    }

    public void BeginSidewalkStroll() {
        // Stores the current behaviour's target so that ReturnHomeSidewalk can route back to it
        // later.
        sidewalkReturnPoint = currentBehaviour.pointToReach.position;
        SetSeekerGraph(sidewalkMask);
        isOnSidewalk = true;
    }

    /// <summary>
    /// force is a per-second rate scaled by deltaTime. While chasing, armed, or checking out with
    /// anger at half of maxAnger or more, the NPC grows sleepy at a quarter of the rate. For
    /// example, force 20 at the reduced rate takes 20 seconds to go from 0 to 100.
    /// </summary>
    public void AddSleepiness(float force) { 
        float slownerMultiplier = 1f;

        if(runAtPlayer || weaponActive || (checkOut && currentAnger >= maxAnger * 0.5f))
            slownerMultiplier = 0.25f;

        sleepiness += force * Time.deltaTime * slownerMultiplier;
        sleepinessCooldownF = 1f;

        if (sleepiness >= 100 && !knockedDown)
        {
            // Falling asleep uses knockdown time 1 and knockdown type 0.
            RPC_KnockDown(1, 0);

            if (messageOnSleepKnockdown != "")
                WM.RPC_MessageFromNPC(messageOnSleepKnockdown);

            WM.challengesManager.RPC_AdvanceChallenge("npc_feel_asleep");
        }
        else if (knockedDown && knockdownTime < 1) {
            knockdownTime += force * Time.deltaTime * 0.25f;
        }

        // The clamp comes after the check, so a value reaching exactly 100 still triggers the
        // knockdown.
        if (sleepiness > 100)
            sleepiness = 100;
    }

    public void DoorSensor() {
        // NPCs faster than 3 units double the rate, so the door sensor pulses every 0.125 seconds
        // instead of every 0.25.
        float speedMulti = AI.maxSpeed > 3 ? 2f : 1f;
        doorSensorTimer += Time.deltaTime * speedMulti;

        if (doorSensorTimer >= 0.25f)
        {
            doorSensorTimer = 0;
            doorSensor.Pulse();
            GameObject detection = doorSensor.GetNearestDetection();

            if (detection != null)
            {
                Openable openable = detection.GetComponent<Openable>();

                if (openable != null)
                {
                    if (openable.canOpenByNPC && !openable.isOpen)
                    {
                        AllAnimatorFalse();
                        detectedDoor = openable;
                        // A timer of -1 delays the next pulse by 1.25 seconds at normal speed. The
                        // return skips the close-sensor logic for this frame while opening is in
                        // progress.
                        doorSensorTimer = -1f;
                        doorOpenTimer = 0;
                        doorCloseSensorTimer = 0;
                        opening = true;
                        return;
                    }
                }
            }
        }

        if(doorCloseSensor == null) return;

        doorCloseSensorTimer += Time.deltaTime;

        if (doorCloseSensorTimer >= 0.5f)
        {
            doorCloseSensorTimer = 0;

            // The timer has already been reset, so an alert or incapacitated NPC tries again only
            // after another 0.5 seconds.
            if (weaponActive || runAtPlayer || runAway || surprised || knockedDown || sleeping)
                return;

            doorCloseSensor.Pulse();
            GameObject openableObject = doorCloseSensor.GetNearestDetection();

            if (openableObject == null) return;

            // check for dead bodies as well - we check here for optimization 
            if(!dontNoticeDeadPeople)
            {
                // Only the first DeadBody-tagged detection whose parent has an NPC is considered.
                // Whether it is skipped or acted on, the loop breaks.
                foreach (var detection in doorCloseSensor.Detections) {                    
                    if (detection.CompareTag("DeadBody")) {
                        NPC npcScript = detection.transform.parent.GetComponent<NPC>();

                        if (npcScript != null) {
                            if (npcScript == lastFoundHurtNPC || deadNPCsToIgnore.Contains(npcScript) || (!npcScript.knockedDown && !npcScript.isTiedUp))
                                break;

                            lastFoundHurtNPC = npcScript;

                            // NPCs that can no longer get up are ignored for good after one
                            // discovery. lastFoundHurtNPC only suppresses repeats until a
                            // different hurt NPC is found.
                            if(!npcScript.canGetUp)
                                deadNPCsToIgnore.Add(npcScript);

                            // A conscious tied-up NPC that is found gets freed by the finder.
                            if (npcScript.isTiedUp && !npcScript.knockedDown && !npcScript.wakingUp)
                                npcScript.BreakOffZipTie();

                            // we found an npc thats knocked down or tied up - shout for backup if armed, if not run away from it       
                            WM.RPC_SendMessageToNearbyPlayers(65, transform.position, "npc found someone hurt", "bad", true);

                            if (hasWeapon)
                            {
                                currentAnger = 100;
                                CallCops();
                                CheckOutArea(PickRandomPointWithOrigin(10, transform.position));
                            }
                            else
                                FightOrFlight();
                            break;
                        }
                    }
                }
            }

            // check if openable is the same, so if its a door and if unlocked -relock and mark for closing. dont do this if were looking or running from the player
            Openable openable = openableObject.GetComponent<Openable>();

            if (openable != null) {
                // A door unlocked by the player is either relocked over RPC or just unflagged, and
                // in both cases it is queued to close after a short delay.
                if (openable.unlockedByPlayer && openable.canOpenByNPC)
                {
                    if (relockDoors)
                    {
                        openable.RPC_Relock();
                    }
                    else
                        openable.unlockedByPlayer = false;

                    closeDoorDelay = true;
                    closeDoorDelayTimer = -0.25f;
                    doorToClose = openable;

                    // notify us that weve found an open door and to amp up security, and alert us if not already
                    if (WM.difficultyManager.GetCurrentPreset().openedDoorsAlertNPCs && !foundOpenDoor && !dontNoticeOpenDoors)
                    {
                        foundOpenDoor = true;
                        RPC_AlertToLocation(openableObject.transform.position, 100, false, false, 0.5f);
                        WM.RPC_SendMessageToNearbyPlayers(90, transform.position, "npc found unlocked door", "bad");
                    }
                }
                else if (openable.isOpen && doorToClose != openable) {
                    closeDoorDelay = true;
                    closeDoorDelayTimer = -0.25f;
                    doorToClose = openable;
                }
            }
        }        
    }

    public void ActivateWeapon() {
        // The voice and draw animation play only when the weapon was put away. The player lookup
        // and runAtPlayer are refreshed on every call.
        if (!weaponActive) {
            weaponActive = true;
            PlayChaseVoice();
            RPC_PullOutWeapon();
        }

        GetNearestPlayer(true);
        UpdateDistanceToPlayer(true);
        runAtPlayer = true;
    }

    public void DisableWeapon() {
        weaponActive = false;
        // The same RPC plays the pull-out animation, and ActivateWeaponDelay then hides the weapon
        // because weaponActive is already false.
        RPC_PullOutWeapon();
    }

    [Rpc]
    public void RPC_PullOutWeapon() {
        if (weaponObject == null) return;

        animatorPullOutLayer = true;
        animatorPullOutTimer = 0;
        // Restarts the NPCPullOut state from the beginning on animator layer 3.
        animator.Play("NPCPullOut", 3, 0);
        StartCoroutine(ActivateWeaponDelay(0.5f));
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_CheckWeapon(float time = 0.5f) {
        if (weaponObject == null) return;

        StartCoroutine(ActivateWeaponDelay(time));
    }

    public IEnumerator ActivateWeaponDelay(float time = 0.5f) {
        yield return new WaitForSeconds(time);

        // The weapon object and the weight of animator layer 2 follow weaponActive as it is when
        // the delay ends, not when the coroutine started.
        if (weaponActive) {
            weaponObject.SetActive(true);
            animator.SetLayerWeight(2, 1);
        }
        else {
            weaponObject.SetActive(false);
            animator.SetLayerWeight(2, 0);
        }
    }

    public void ReturnHomeSidewalk() {
        SetSeekerGraph(sidewalkMask);
        currentDest = sidewalkReturnPoint;
        returnHomeFromSidewalk = true;
    }

    public void SetNewBehaviour(bool force = false) {
        var currentTime = WM.enviro.Time;
        int cHour = currentTime.hours;

        // prevHour is updated even when the NPC is knocked down, so that hour is not handled again
        // afterwards.
        prevHour = cHour;

        if (knockedDown)
            return;

        // randomizedBehaviours is indexed by the in-game hour, so it needs an entry for every hour
        // value reached.
        if (currentBehaviour != randomizedBehaviours[cHour] || force) {
            heardWarning = false;
            currentBehaviour = randomizedBehaviours[cHour];
            bool wasSidewalking = isOnSidewalk;

            AllAnimatorFalse();
            AllBoolsFalse(true);

            // Makes up to 20 random picks from allBehaviours. After that it goes on with the last
            // pick.
            int safeNum = 20;
            while(currentBehaviour.pointToReach == null && safeNum > 0) { // if this behaviour is null, try again with another behaviour until we find one that works
                safeNum--;
                currentBehaviour = allBehaviours[UnityEngine.Random.Range(0, allBehaviours.Count)];
            }

            if(wasSidewalking)
                ReturnHomeSidewalk();
            else
                MoveToDestination(currentBehaviour.pointToReach.position);

            // Only on the first behaviour change, the NPC may be placed directly at its target
            // instead of walking there.
            if (!firstTimeBehaviourMoveToPos) {
                firstTimeBehaviourMoveToPos = true;

                if (currentBehaviour.pointToReach != null)
                    if (moveToBehaviourPosAtStart)
                        transform.position = currentBehaviour.pointToReach.position;
            }
        }
    }    

    [Rpc]
    public void RPC_Tazed() {
        sawPlayerBeforeKnockdown = true;
        // Being tazed uses knockdown type 1.
        RPC_KnockDown(1, 1);
    }

    [Rpc]
    public void RPC_DisableHitboxes() {
        foreach (var hitbox in hitboxList) {
            hitbox.GetComponent<Collider>().enabled = false;
        }
    }

    [Rpc]
    public void RPC_KnockDown(float knockdownTimee = 1, int deathAnimType = 0, bool shotDead = false) {
        // A kill shot can turn a recoverable knockdown into death. A negative deathAnimType keeps
        // the previous knockdownType.
        if (!knockedDown || (shotDead && canGetUp)) {
            if(isPolice || isWanderingPolice) {
                SteamAchievementManager.UnlockAchievement("POLICEMAN_DOWN");
            }

            if(deathAnimType >= 0)
                knockdownType = deathAnimType;

            if (HasStateAuthority)
            {
                AllBoolsFalse(true);
                AllAnimatorFalse();
                knockdownTime = knockdownTimee;
                knockedDown = true;

                // Once canGetUp is false, later shots fail the outer condition, so the penalty and
                // the security increase apply only once.
                if (shotDead && canDie) 
                {
                    penaltyForAttacking = false;
                    PenaltyForAttack(250, "shooting civilians");
                    WM.IncreaseLocationSecurity();                   

                    RPC_DisableHitboxes();
                    canGetUp = false;                    
                }

                // For example, a tied NPC with 110 seconds left and knockdown time 1 drops to 60.
                if (isTiedUp)
                    breakTiesTimer -= 50 * knockdownTimee;

                // Clears disturbance and cancels any police call that is in progress.
                disturbance = 0;
                disturbed = false;
                callingCops = false;
                calledCops = false;
                calledCopsAfterChase = false;
                RPC_SetHitboxes(false);                
                WM.RPC_MessageFromNPC(messageOnKnockdown);

                if(isPolice)
                    policeManager.PolicemanDown(assignedPoliceCar);

                // drop loot
                DropLoot();
            }

            // This runs on every client and hides the weapon after 0.05 seconds. Only the
            // authority spawns the dropped weapon item.
            if (hasWeapon) {
                hasWeapon = fightAfterKnockout; // if we can fight after knockout, dont remove weapon
                weaponActive = false;
                RPC_CheckWeapon(0.05f);

                if(HasStateAuthority && weaponItem != null && dropWeapon && !fightAfterKnockout) {
                    NetworkObject weapon = Runner.Spawn(weaponItem.itemDropPrefab, weaponObject.transform.position, weaponObject.transform.rotation, null, null);
                    weapon.GetComponent<Rigidbody>().AddExplosionForce(5, transform.position, 5, 1, ForceMode.Impulse);
                    weapon.GetComponent<Pickupable>().currentDamage = UnityEngine.Random.Range(25, 75);
                }
            }
        }
    }

    public void DropLoot() {
        try
        {
            // The roll is 0 to 99 and the drop happens when chanceToDropLoot is at least the roll.
            // For example, a chance of 30 succeeds on 31 of 100 rolls.
            int lootChance = UnityEngine.Random.Range(0, 100);

            if (chanceToDropLoot >= lootChance && lootToDrop.Count > 0)
            {
                int lootIndex = UnityEngine.Random.Range(0, lootToDrop.Count);

                NetworkObject item = Runner.Spawn(lootToDrop[lootIndex].itemDropPrefab, transform.position + new Vector3(0, 0.75f, 0) + transform.forward * 0.25f, Quaternion.identity, null, null);
                item.GetComponent<Pickupable>().RPC_SpawnMarkerForAll();
                item.GetComponent<Rigidbody>().AddExplosionForce(10, transform.position, 5, 0.5f, ForceMode.Impulse);
                item.GetComponent<Pickupable>().currentDamage = UnityEngine.Random.Range(25, 75);

                // jewelry has a chance to be fake
                if (item.GetComponent<Pickupable>().assignedItem.isJewelry && UnityEngine.Random.Range(0, 100) >= 50)
                    item.GetComponent<Pickupable>().RPC_SetCustomProperty("fake");                
            }
        }
        catch {
            Debug.LogError("Couldnt drop loot by NPC: " + transform.name);
        }
    }

    public void Hearing() {
        if (nearestPlayer == null || ignoreEverything) {
            hearsPlayer = false;
            hearingTimer = 0;
            return;
        }

        // lerp the hearing timer over a few frames
        if (hearsPlayer) {
            if (hearingTimer < 1.5f)
                hearingTimer += Time.deltaTime;
        }
        else
        {
            if(hearingTimer > 0.5f)
                hearingTimer -= Time.deltaTime * 2;
        }

        float multip = 1f;

        // Sleeping or a drained stamina cooldown halves the hearing range. For example, a noise
        // range of 10 with a preset multiplier of 1.2 gives 6 units.
        if (sleeping || staminaDrainedCooldown) multip = 0.5f;

        // only hear player if they are less than noise range * hearDistanceMultiplier (and if they are on the same possesion and not knocked down)
        if (distanceToPlayer <= nearestPlayer.noiseRange * WM.difficultyManager.GetCurrentPreset().hearDistanceMultiplier * multip && nearestPlayer.noisePowerLerp > 0f && playerOnMyPossesion && !knockedDown && !isDeaf) {
            float multi = 1f;

            hearsPlayer = true;
            // Anger grows by the product of these factors on each call; multi stays at 1.
            IncreaseAnger(nearestPlayer.noisePowerLerp * distanceSightMultiplier * multi * extraHearingMultiplier * hearingTimer);

            bool shouldReact = !weaponActive && !runAway && !checkOut;
            // The player is told the anger ratio against thresholdToNoticePlayer, and whether this
            // NPC would react.
            nearestPlayer.RPC_SetHeardBySomething(shouldReact, currentAnger / thresholdToNoticePlayer);

            if (currentAnger >= thresholdToHear && hearsPlayer) {
                if (surprised || runAway || weaponActive || wakingUp || knockedDown || isTiedUp)
                    return;

                // The warning, voice and marker happen once until SetNewBehaviour resets
                // heardWarning.
                if (!heardWarning) {
                    heardWarning = true;
                    nearestPlayer.RPC_WasHeardMessage();
                    PlayStartledVoice();
                    WM.policeManager.anyoneAlertedInThisRun = true;

                    RPC_MarkForNearestPlayer();
                }

                WM.RPC_MessageFromNPC(messageOnHeardPlayer);

                // The NPC retargets only when it is not already checking out, or when the player
                // is more than 1 unit from its current destination.
                if (!checkOut || Vector3.Distance(currentDest, nearestPlayer.transform.position) > 1f) {
                    CheckOutArea(nearestPlayer.transform.position);
                }
            }
        }
        else {
            hearsPlayer = false;
        }
    }
}
