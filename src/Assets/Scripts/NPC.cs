/*
 * Drives how an NPC reacts to being seen by, hearing, and being hit by players. A sighting builds
 * a spot score that decides between inspecting a spot and calling FightOrFlight. An alert sends
 * the NPC to a walkable point near a noise. Damage is scaled by how aware the NPC was, and
 * reaching zero health knocks it down. Each reaction first clears state with AllAnimatorFalse and
 * AllBoolsFalse, then sets one new flag, which Animator later copies into the Unity Animator.
 * Damage and alert logic runs only on the state authority, while voice and hit-animation code
 * plays on every instance that receives the RPC.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pathfinding;
using Fusion;

public partial class NPC : NetworkBehaviour
{
    /// <summary>
    /// Score example: anger 20, angerOverTime 0, seePlayerTimer 1 and distanceSightMultiplier 1
    /// give 5 + 2.5 = 7.5. Within 5 units, once the timer reaches spotNearbyTimer, another 20 × 1
    /// is added, giving 27.5. That bonus is added after the multiplier, so distance never scales
    /// it.
    /// </summary>
    public void SpottedPlayer()
    {
        float spotValue = 0;
        spotValue += (currentAnger + angerOverTime) * 0.25f;
        spotValue += seePlayerTimer * 2.5f;
        spotValue *= distanceSightMultiplier;

        if (distanceToPlayer < 5f && seePlayerTimer >= spotNearbyTimer)
        {
            spotValue += 20f * seePlayerTimer;
        }

        // The score is computed before this check, but the sighting is dropped when the NPC is
        // surprised, fleeing, knocked down, or has its weapon out while not checking out; && binds
        // before ||.
        if (surprised || runAway || (weaponActive && !checkOut || knockedDown)) return;

        // Only when the nearest detection carries a CarTrigger is that car told it was seen.
        if (nearestPlayer != null && nearestPlayer.drivingCar && sightSensor.GetNearestDetection() != null && sightSensor.GetNearestDetection().GetComponent<CarTrigger>() != null)
        {
            sightSensor.GetNearestDetection().GetComponent<CarTrigger>().carScript.RPC_WasSeenBySomeone();
        }

        updatedPolicePositionBeforeCall = true;
        // Every sighting that passes the filter reports the position, marks the player, flags the
        // run as alerted and fails the player_seen challenge, whatever the score.
        policeManager.RPC_UpdateLastPosition(nearestPlayer.transform.position, isWanderingPolice);
        RPC_MarkForNearestPlayer();
        WM.policeManager.anyoneAlertedInThisRun = true;
        WM.challengesManager.RPC_FailChallenge("player_seen");
        WM.RPC_MessageFromNPC(messageOnSawPlayer);

        // Police and wandering police skip the score and always go straight to FightOrFlight;
        // civilians need a score of at least 85.
        if (spotValue >= 85f || isPolice || isWanderingPolice)
        {
            FightOrFlight(false);
            return;
        }

        // A repeated sighting only restarts the check-out, and its voice, when the NPC isn't
        // checking out yet or the player has moved more than 1 unit from the current destination.
        if (!checkOut || Vector3.Distance(currentDest, nearestPlayer.transform.position) > 1f)
        {
            CheckOutArea(nearestPlayer.transform.position);
            PlayStartledVoice();
        }
    }

    /// <summary>
    /// Adds colliders and NPC_Hitbox components on layer 16 to the look-at IK's first spine bone
    /// and head bone; the head takes double damage and only the spine carries the armor flag. Each
    /// call adds another set of components and appends them to hitboxList again.
    /// </summary>
    public void GenerateHitboxes()
    {
        Transform spine = lookAtIK.solver.spine[0].transform;
        spine.tag = "NPC_Hitbox";
        spine.gameObject.layer = 16;
        CapsuleCollider spineCollider = spine.gameObject.AddComponent<CapsuleCollider>();
        spineCollider.radius = 0.3f;
        spineCollider.height = 1.2f;
        spineCollider.center = new Vector3(0, -0.2f, 0);
        NPC_Hitbox spineHitbox = spine.gameObject.AddComponent<NPC_Hitbox>();
        spineHitbox.assignedNPC = this;
        spineHitbox.hasArmor = hasArmor;
        spineHitbox.triggerEvents = true;
        hitboxList.Add(spineHitbox);

        Transform head = lookAtIK.solver.head.transform;
        head.tag = "NPC_Hitbox";
        head.gameObject.layer = 16;
        CapsuleCollider headCollider = head.gameObject.AddComponent<CapsuleCollider>();
        headCollider.radius = 0.2f;
        headCollider.height = 0.2f;
        NPC_Hitbox headHitbox = head.gameObject.AddComponent<NPC_Hitbox>();
        headHitbox.dmgMultiplier = 2f;
        headHitbox.assignedNPC = this;
        hitboxList.Add(headHitbox);

        // Adding every hitbox to each sensor's ignore list keeps the NPC's own colliders from
        // being detected by its sight, attack and door sensors.
        foreach (NPC_Hitbox hitbox in hitboxList)
        {
            sightSensor.IgnoreList.Add(hitbox.gameObject);
            droneSightSensor.IgnoreList.Add(hitbox.gameObject);
            attackSensor.IgnoreList.Add(hitbox.gameObject);
            doorCloseSensor.IgnoreList.Add(hitbox.gameObject);
            doorSensor.IgnoreList.Add(hitbox.gameObject);
        }
    }

    /// <summary>
    /// Clears every behaviour and animation flag so criticalHit is the only reaction left standing.
    /// </summary>
    public void CritHit()
    {
        AllBoolsFalse(true);
        AllAnimatorFalse();
        criticalHit = true;
    }

    /// <summary>
    /// Runs once per NPC, because penaltyForAttacking is set even when an active bonus with
    /// disableCivilianPenalty suppresses the quota penalty. NPCs that were armed or hold a weapon
    /// never count.
    /// </summary>
    public void PenaltyForAttack(int penalty = 50, string text = "attacking civilians")
    {
        if (!wasArmed && !hasWeapon && !penaltyForAttacking)
        {
            bool applyPenalty = true;
            foreach (BonusPenalty bonus in WM.bonusManager.allBonuses)
            {
                if (bonus.isActive && bonus.disableCivilianPenalty) applyPenalty = false;
            }

            if (applyPenalty)
            {
                WM.bonusManager.ActivateQuotaPenalty(penalty, text);
            }
            penaltyForAttacking = true;
        }
    }

   /// <summary>
   /// Damage, alarm and knockdown are resolved only on the state authority; the hit animation and
   /// hurt voice below play on every instance that receives the call.
   /// </summary>
   [Rpc]
    public void RPC_DealDamage(float dmg, bool isCrit, bool kill)
    {
        if (HasStateAuthority)
        {
            if (knockedDown) return;
            
            
            // An NPC that was already alarmed, or checking out with anger above 25, calls backup
            // and remembers this for the position report at the end.
            if ((runAway || callingCops || weaponActive || surprised || seesPlayer) || (checkOut && currentAnger > 25))
            {
                sawPlayerBeforeKnockdown = true;
                CallBackup();
            }

            GetNearestPlayer(true);
            UpdateDistanceToPlayer(true);

            if(bloodSpawner != null) bloodSpawner.TriggerSpawn();
            disturbance = 100;
            if (!receiveCriticalDmg) isCrit = false;

            float dmgMulti = 1;

            // Awareness is tested before anger is forced to maxAnger below. Setting anger first
            // would make the currentAnger < 50 test always fail, so the unaware bonus could never
            // apply.
            if ((!weaponActive && seePlayerTimer < 0.25f && !checkOut && currentAnger < 50) || sleeping)
            {
                dmgMulti *= unawareDmgMulti;
            }
            else if (!weaponActive && !seesPlayer && !runAway && !surprised)
            {
                dmgMulti *= lessUnawareDmgMulti;
            }
            currentAnger = maxAnger;

            float critMulti = 1;
            if (isCrit)
            {
                critMulti = 1.5f;
            }
            // Example: dmg 20 on an unaware NPC with unawareDmgMulti 2 and a crit costs 20 × 2 ×
            // 1.5 = 60 health. Stamina drops by only 10% of the raw 20, so 2.
            health -= dmg * dmgMulti * critMulti;
            currentStamina -= (dmg * 0.1f);
            


            // At zero health, health is refilled to maxHealth and the NPC is knocked down, with
            // kill passed on.
            if (health <= 0 )
            {
                health = maxHealth;
                RPC_KnockDown(0.3f, 0, kill);
            }
            else if (!isTiedUp && !opening)
            {
                // A fleeing NPC whose agent has stopped moving (maxSpeed at or below 0) is sent
                // running again.
                if (runAway && AI.maxSpeed <= 0)
                {
                    RunAway();
                }
                else if (isCrit && !criticalHit)
                {
                    // A crit returns here, so the position report below is skipped for this hit.
                    CritHit();
                    return;
                }
                else if (weaponActive && distanceToPlayer <= 2f && UnityEngine.Random.Range(0, 5) == 3)
                {
                    TriggerMeleeAttack();
                }
                else if (!weaponActive && !runAway && !isDodging && !criticalHit)
                {

                    FightOrFlight(true);
                }
                
            }

            // The last known position is refreshed only for an NPC that was alarmed before the
            // hit, when a nearest player is within 10 units.
            if (!isTiedUp && !knockedDown && sawPlayerBeforeKnockdown)
            {
                if (nearestPlayer != null && distanceToPlayer < 10f)
                {
                    policeManager.RPC_UpdateLastPosition(nearestPlayer.transform.position, isWanderingPolice);
                    updatedPolicePositionBeforeCall = true;
                }
            }
        
        }
        animatorHitLayer = true;
        // Range(1, 3) yields 1 or 2, so the clip is NPCHit1 or NPCHit2, restarted from time 0 on
        // layer 5.
        int hitRand = UnityEngine.Random.Range(1, 3);
        animator.Play("NPCHit" + hitRand, 5, 0);

        if (voiceAsset.hurtVoices.Count > 0)
        {
            int i = UnityEngine.Random.Range(0, voiceAsset.hurtVoices.Count);
            sfxSource.PlayOneShot(voiceAsset.hurtVoices[i]);
        }

        // Resetting the timer makes Animator hold the hit layer up for a fresh 0.3 seconds.
        hitLayerTimer = 0;

        
    }

    [Rpc(sources: RpcSources.All, targets: RpcTargets.StateAuthority)]
    public void RPC_AlertToLocation(Vector3 location, float addAnger = 25, bool showMsg = true, bool updateLocation = true, float disturbanceMulti = 0.5f)
    {
        // Alerts are ignored while the NPC is already down, tied, waking, fleeing, surprised or
        // armed.
        if (knockedDown || isTiedUp || wakingUp || runAway || surprised || weaponActive) return;
        

        currentAnger += addAnger;
        // With the defaults, one alert adds 25 anger and 12.5 disturbance.
        disturbance += addAnger * disturbanceMulti;
        PlayStartledVoice();

        // heardWarning makes the heard message go to the nearest player only once per NPC.
        if (!heardWarning & showMsg)
        {
            heardWarning = true;
            if (nearestPlayer != null)
            {
                nearestPlayer.RPC_WasHeardMessage();
            }
        }

        if (updateLocation)
        {
            policeManager.RPC_UpdateLastPosition(location, isWanderingPolice);
            updatedPolicePositionBeforeCall = true;
        }
        if (!isPolice)
        {
            // Old points are cleared first. Civilians then keep at most the two behaviour points,
            // excluding sidewalk strolls, that SortByDistanceWithYFilter ranks first for the
            // location. With no such points, the list stays empty.
            pointsToCheck.Clear();

            List<Vector3> nearbyObjectsPos = new List<Vector3>();
            foreach (NPC_Behaviour b in allBehaviours)
            {
                if (b.pointToReach != null && !b.sidewalkStroll) nearbyObjectsPos.Add(b.pointToReach.position);
            }

            if (nearbyObjectsPos.Count > 0)
            {
                pointsToCheck = SortByDistanceWithYFilter(nearbyObjectsPos, location, 1.5f).Take(2).ToList();
            }
        }

        CheckOutArea(location);
        
    }

    public void PlayStartledVoice()
    {
        // startledDelay blocks further calls until it is cleared, and startledDelayTimer restarts
        // from zero.
        if (startledDelay) return;

        startledDelay = true;
        startledDelayTimer = 0;
        if (voiceAsset.startledVoices.Count > 0)
        {
            // The clip index is picked here and sent by RPC so every instance plays the same clip.
            int v = UnityEngine.Random.Range(0, voiceAsset.startledVoices.Count);
            RPC_StartledVoice(v);
        }
    }

    public void CheckOutArea(Vector3 position)
    {
        AllAnimatorFalse();
        AllBoolsFalse(true);

        try
        {
            // Snaps the target to the nearest walkable A* node; if the lookup throws, the raw
            // position is used instead.
            Vector3 nearestWalkable = AstarPath.active.GetNearest(position, NNConstraint.Walkable).position;
            currentDest = nearestWalkable;
        }
        catch
        {
            currentDest = position;
        }

        // The 0.5 reach distance means the agent must get close to the spot before the check-out
        // counts as arrived.
        AI.endReachedDistance = 0.5f;
        checkOut = true;
    }

    [Rpc]
    public void RPC_StartledVoice(int v)
    {
        // Any playing clip is cut off so voices never overlap; unlike the other voice RPCs, pitch
        // is left as it is.
        if (sfxSource.isPlaying) sfxSource.Stop();
        sfxSource.PlayOneShot(voiceAsset.startledVoices[v]);
    }

    public void ShootTaser()
    {
        // A taser shot is refused while a weapon is being pulled out or a melee attack is running.
        if (shootTaser || animatorPullOutLayer || meleeAttack) return;

        AllAnimatorFalse();
        AllBoolsFalse(true);
        shootTaser = true;
    }

    public void TriggerMeleeAttack(int forceAttack = -1)
    {
        if (meleeAttack || animatorPullOutLayer) return;

        AllAnimatorFalse();
        AllBoolsFalse(true);
        attackTime = 0;
        currentStamina -= 10;

        // Range(0, 3) picks attack 0–2. A forceAttack of 0 or more overrides it, and a forced
        // value above 2 sets meleeAttack with no attack flag. Each attack costs 10 stamina.
        int attack = UnityEngine.Random.Range(0, 3);
        if (forceAttack >= 0) attack = forceAttack;

        meleeAttack = true;
        if (attack == 0)
        {
            animatorAttack1 = true;
        }
        else if (attack == 1)
        {
            animatorAttack2 = true;
        }
        else if (attack == 2)
        {
            animatorAttack3 = true;
        }
    }

    public void AllAnimatorFalse()
    {
        animatorIdle1 = false;
        animatorIdle2 = false;
        animatorWalking = false;
        animatorRunning = false;
        animatorWorkOn = false;
        animatorDance = false;
        animatorSitting = false;
        animatorDrink = false;
        animatorSitDown = false;
        animatorSleeping = false;
        animatorSitUp = false;
        animatorOpening = false;
        animatorLookAround = false;
        animatorSurprised = false;
        animatorScared = false;
        animatorAttack1 = false;
        animatorAttack2 = false;
        animatorAttack3 = false;
        animatorDodge = false;
        animatorCriticalHit = false;
        animatorKnockedDown = false;
        animatorTazed = false;
        animatorWakeUp = false;
        animatorKneel = false;
        animatorAimGun = false;

        // The bottle is hidden with the flags; Animator shows it again only while animatorDrink is
        // set.
        if (bottleObj != null) bottleObj.SetActive(false);
    }

    /// <summary>
    /// Copies every flag into the Animator each time it is called and eases the layer weights:
    /// layer 4 for tied, 5 for hit, 3 for pull-out.
    /// </summary>
    public void Animator()
    {
        animator.SetBool("Idle1", animatorIdle1);
        animator.SetBool("Idle2", animatorIdle2);
        animator.SetBool("WorkOn", animatorWorkOn);
        animator.SetBool("Dance", animatorDance);
        animator.SetBool("Drink", animatorDrink);
        animator.SetBool("Walking", animatorWalking);
        animator.SetBool("Running", animatorRunning);
        animator.SetBool("Opening", animatorOpening);
        animator.SetBool("Sitting", animatorSitting);
        animator.SetBool("SitDown", animatorSitDown);
        animator.SetBool("Sleeping", animatorSleeping);
        animator.SetBool("SitUp", animatorSitUp);
        animator.SetBool("LookAround", animatorLookAround);
        animator.SetBool("Surprised", animatorSurprised);
        animator.SetBool("Scared", animatorScared);
        animator.SetBool("Attack1", animatorAttack1);
        animator.SetBool("Attack2", animatorAttack2);
        animator.SetBool("Attack3", animatorAttack3);
        animator.SetBool("Dodge", animatorDodge);
        animator.SetBool("CriticalHit", animatorCriticalHit);
        animator.SetBool("KnockedDown", animatorKnockedDown);
        animator.SetBool("Tazed", animatorTazed);
        animator.SetBool("WakeUp", animatorWakeUp);
        animator.SetBool("Kneel", animatorKneel);
        animator.SetBool("AimGun", animatorAimGun);
        animator.SetBool("weaponActive", weaponActive);
        animator.SetFloat("rigidbodySpeed", rigidbodySpeed);
        animator.SetFloat("attackSpeed", attackSpeed * attackSpeedMulti);
        animator.SetFloat("doorOpenSpeed", openSpeed);

        if (animatorDrink && bottleObj != null) bottleObj.SetActive(true);

        // The look-at head weight moves toward its target at 3.5 units per second.
        lookAtWeightLerp = Mathf.MoveTowards(lookAtWeightLerp, lookAtHeadWeight, Time.deltaTime * 3.5f);

        if (isTiedUp)
        {
            // At a rate of 8 per second, the tied layer fully fades in or out in about 0.125
            // seconds.
            tiedLayerWeight = Mathf.MoveTowards(tiedLayerWeight, 1, Time.deltaTime * 8f);
        }
        else
        {
            tiedLayerWeight = Mathf.MoveTowards(tiedLayerWeight, 0, Time.deltaTime * 8f);
        }
        animator.SetLayerWeight(4, tiedLayerWeight);

        if (lookAtIK.solver.headWeight != lookAtWeightLerp) lookAtIK.solver.headWeight = lookAtWeightLerp;
        if (grounderIK != null && grounderIK.weight != grounderIKWeight) grounderIK.weight = grounderIKWeight;

        if (animatorHitLayer)
        {
            // The hit layer rises almost at once (factor 50), holds for 0.3 seconds, then eases
            // out more slowly (factor 10).
            hitLayerWeight = Mathf.Lerp(hitLayerWeight, 1, Time.deltaTime * 50f);
            hitLayerTimer += Time.deltaTime;
            if (hitLayerTimer > 0.3f)
            {
                hitLayerTimer = 0;
                animatorHitLayer = false;
            }
        }
        else
        {
            hitLayerWeight = Mathf.Lerp(hitLayerWeight, 0, Time.deltaTime * 10f);
        }
        animator.SetLayerWeight(5, hitLayerWeight);

        if (animatorPullOutLayer)
        {
            // The pull-out layer stays up for 0.65 seconds before easing back toward 0.
            pullOutLayerWeight = Mathf.Lerp(pullOutLayerWeight, 1, Time.deltaTime * 15f);
            animatorPullOutTimer += Time.deltaTime;
            if (animatorPullOutTimer > 0.65f)
            {
                animatorPullOutTimer = 0;
                animatorPullOutLayer = false;
            }
        }
        else
        {
            pullOutLayerWeight = Mathf.Lerp(pullOutLayerWeight, 0, Time.deltaTime * 15f);
        }
        animator.SetLayerWeight(3, pullOutLayerWeight);
    }

    [Rpc]
    public void RPC_RandomVoice(int v)
    {
        
        // Pitch is reset to 1 before playing; the index v must be valid for this clip list on
        // every receiving instance.
        if (sfxSource.isPlaying) sfxSource.Stop();
        sfxSource.pitch = 1f;
        sfxSource.PlayOneShot(voiceAsset.randomAmbientVoices[v]);
    }

    [Rpc]
    public void RPC_ChaseEndVoice(int v)
    {

        if (sfxSource.isPlaying) sfxSource.Stop();
        sfxSource.pitch = 1f;
        sfxSource.PlayOneShot(voiceAsset.endChaseVoices[v]);
    }

    [Rpc]
    public void RPC_InterrogateSuccessVoice(int v)
    {
        if (sfxSource.isPlaying) sfxSource.Stop();
        sfxSource.pitch = 1f;
        sfxSource.PlayOneShot(voiceAsset.interrogationSuccessVoices[v]);
    }
    [Rpc]
    public void RPC_InterrogateFailVoice(int v)
    {
        if (sfxSource.isPlaying) sfxSource.Stop();
        sfxSource.pitch = 1f;
        sfxSource.PlayOneShot(voiceAsset.interrogationFailVoices[v]);
    }

    [Rpc]
    public void RPC_PlayerDeathVoice(int v)
    {
        if (sfxSource.isPlaying) sfxSource.Stop();
        sfxSource.pitch = 1f;
        sfxSource.PlayOneShot(voiceAsset.takeOutPlayerVoices[v]);
    }
}
