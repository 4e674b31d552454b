/*
 * Handles the player's chat, flashlight, map-exit warnings, nickname label, position requests, and
 * the damage, death and resurrection cycle. Damage builds up in `damage` toward `maxDamage`, and
 * armor soaks part of it. `PlayerDeath` closes open UI, leaves any car, spawns a networked ragdoll
 * and a death camera, and sets `isDead`. `RessurectSequence` depends on that ragdoll and camera:
 * it despawns the ragdoll, plays a stand-up body for 2.5 seconds, then teleports the player back.
 * The `ressurecting` and `damageDelay` flags stop damage and repeated deaths while this runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fusion;
using UnityEngine;
using I2.Loc;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public partial class FPP_Player : NetworkBehaviour {
        /// <summary>
        /// Opening chat returns early only if the player can't interact and is also not dead,
        /// carrying, driving or a passenger. A dead player therefore gets chat without the cursor
        /// being freed or movement being paused.
        /// </summary>
        public void BlockPlayerChat(bool tru)
    {
        if (tru)
        {
            if (!CheckIfCanInteract() && !isDead && !weaponManager.isCarrying && !drivingCar && !drivingCarAsPassenger)
                return;
            if (!isDead)
            {
                canInteract = false;
                CursorLockManager.Instance.LockCursor(false);
                characterController.pause = true;
            }
            chatActive = true;
            chatInputObj.SetActive(true);
            chatField.text = "";
            // Clearing the selection first makes the next call select the chat field as a fresh
            // selection, even if it was already the selected object.
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(chatField.gameObject);
        }
        else
        {
            // Inside a car, closing chat only relocks the cursor and leaves `canInteract` and the
            // controller pause unchanged.
            if (drivingCar || drivingCarAsPassenger)
            {
                CursorLockManager.Instance.LockCursor(true);
            }
            else if (!isDead)
            {
                canInteract = true;
                CursorLockManager.Instance.LockCursor(true);
                characterController.pause = false;
            }
            chatInputObj.SetActive(false);
            chatActive = false;
        }

    }

    /// <summary>
    /// Passing `activateSlot` as false restores camera, movement and physics without equipping the
    /// current inventory slot again.
    /// </summary>
    public void EnablePlayer(bool activateSlot = true)
    {
        cameraObject.SetActive(true);
        characterController.pause = false;
        myRigidbody.isKinematic = false;
        InteractDelay(0.1f);
        CursorLockManager.Instance.LockCursor(true);
        if (activateSlot)
            inventory.ActivateCurrentSlot();
    }

    [Rpc]
    public void RPC_OpenAnim()
        {
            // Starting at normalized time 0 restarts the open animation even if it is already
            // playing, and the timer is reset to match.
            openingTPPAnim = true;
            openingTPPTimer = 0;
            characterAnimator.Play("Open", tpp_openDoorLayer, 0f);
        }

    [Rpc]
    public void RPC_HitAnim()
        {
            hitAnim = true;
            hitAnimTimer = 0;
            characterAnimator.Play("HitBody", gotHitLayer, 0f);
        }

    [Rpc]
    public void RPC_DropItemSound(int type, float vol = 1f)
    {
        // Type 0 plays the place clip and type 1 plays the throw clip. Any other value plays
        // nothing.
        if (type == 0)
        {
            sfxSource.PlayOneShot(inventory.placeItemClip, vol);
        } else if (type == 1)
        {
            sfxSource.PlayOneShot(inventory.throwItemClip, vol);
        }
    }

    public void PlayerNickDisplay()
    {
        // The label is an optional sprite tag plus the nickname. For example, `vipIcon` 2 gives
        // "<sprite=2>" followed by the name, and a negative `vipIcon` gives the bare name.
        string iconText = "";
        if (vipIcon >= 0)
            iconText = "<sprite=" + vipIcon.ToString() + ">";

        // The text is only assigned when it differs, so an unchanged label is not rebuilt every
        // call.
        if (playerNickTxt.text != iconText + nickname)
            playerNickTxt.text = iconText + nickname;
		
		playerNickObj.SetActive(!isDead && GameSettings.Instance.gameSettingsData.showPlayerNicknames);	
					
		if (playerNickObj.activeInHierarchy)
		{
			hostIcon.gameObject.SetActive(isHost);			       
					 
			// The label is only moved while it is still parented to this player; it is then held
			// 0.325 units above the head.
			if (playerNickObj.transform.parent == transform)
					       playerNickObj.transform.position = head.transform.position + new Vector3(0, 0.325f, 0);		       
		}
	}	

    public void TryUnlockElectronic(Pickupable p)
    {
	// Each pickupable gets one unlock attempt. A failure appends "couldnotunlock" to its custom
	// property, which makes this check skip it afterwards. Items with an alarm on pickup are never
	// auto-unlocked.
	if (p.assignedItem.isElectronicallyLocked && skillManager.chanceToUnlockElectronic > 0 && !p.customProperty.Contains("couldnotunlock") && p.alarmOnPickup == null)
	{
             // The integer `Random.Range` returns 0 to 99. With a chance of 30, the values 0
             // through 30 succeed, which is 31 outcomes in 100.
             if (Random.Range(0, 100) <= skillManager.chanceToUnlockElectronic)
              {
                      p.assignedItem = p.assignedItem.unlockedItem;
                      ShowMessage(LocalizationManager.GetTranslation("unlocked electronic automatically"), 3, "good");
              }
              else
              {
                      p.RPC_SetCustomProperty(p.customProperty + "couldnotunlock");
              }
         }
    }

    [Rpc]
    public void RPC_PlayDamageSound()
    {
        int clipIndex = Random.Range(0, painGruntClips.Count);
        sfxSource.PlayOneShot(painGruntClips[clipIndex], 0.8f);   
        sfxSource.PlayOneShot(bloodHitClip, 0.75f);
    }

    /// <summary>
    /// Nothing moves here: the target is stored and `setPlayerPositionTo` is raised for later
    /// processing. Falling velocity and the landing flags are cleared so they don't carry over to
    /// the new position.
    /// </summary>
    public void SetPlayerPosition(Vector3 pos, Vector3 rot, bool snapToGroundd = false)
    {
        fallingVelocity = 0;
        setPosTimer = 0;
        if (isAnimatedEntry)
            DisableAnimatedEntry();
        isNormalLanding = false;
        isDamagingLanding = false;
        snapToGround = snapToGroundd;
        setPlayerPositionTo = true;
        rotationToSet = rot;
        positionToSet = pos;
    }

    public void ResetCameraRotation()
    {
        resetCameraRotation = true;
        resetCamTimer = 0f;
    }

    /// <summary>
    /// Unlike `SetPlayerPosition`, this makes the rigidbody kinematic and pauses the controller,
    /// and it leaves falling velocity and the landing flags untouched.
    /// </summary>
    public void SetPlayerRotAndPosSmooth(Vector3 pos, Vector3 rot)
    {
        setPosTimer = 0;
        myRigidbody.isKinematic = true;
        characterController.pause = true;
        setPlayerPositionSmoothly = true;
        positionToSet = pos;
        rotationToSet = rot;
    }

    public void ResetCameraX()
    {
        cameraTransform.localEulerAngles = new Vector3(0, 0, 0);
    }

    [Rpc]
    public void RPC_ToggleFlashlight(bool onOff)
    {
        flashlightOn = onOff;
        // Both lights are switched off first so that at most one is on afterwards. The
        // state-authority instance uses `lightObj`, and every other instance uses the third-person
        // light.
        tppLightObj.SetActive(false);
        lightObj.SetActive(false);
        if (flashlightOn)
        {
            flashlightClickSource.pitch = 1.075f;
            TPPFlashlightRenderer.material = flashlightOnMat;
        }
        else
        {
            flashlightClickSource.pitch = 0.95f;
            TPPFlashlightRenderer.material = flashlightOffMat;
        }      
        flashlightClickSource.PlayOneShot(flashlightAudioClip, 0.3f);
        
        if (!HasStateAuthority)
        {
            tppLightObj.SetActive(flashlightOn);
        }
        else
        {
            lightObj.SetActive(flashlightOn);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "MapExit")
        {
            // The counter tracks how many overlapping MapExit volumes the player is inside, so
            // leaving one of them while still in another keeps the warning shown.
            amountOfExitTriggers++;
            if (!showMapExitWarning)
            {
                showMapExitWarning = true;
                exitMapWarningTimer = 9.5f;
                // `playedMapBoundSeq` is never reset in this code, so the map-bounds subtitle
                // sequence plays at most once per player object.
                if (!playedMapBoundSeq)
                {
                    playedMapBoundSeq = true;
                    subtitles.ActivateSequence(WM.gameModes.sequenceOnMapBounds, 0.5f);
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "MapExit")
        {
            amountOfExitTriggers--;
            // Clamping to zero keeps the count valid if an exit arrives without a matching enter.
            if (amountOfExitTriggers <= 0)
            {
                amountOfExitTriggers = 0;
                showMapExitWarning = false;
            }
        }
    }

    /// <summary>
    /// These RPCs target the state authority, so health and armor change on the instance that owns
    /// this player.
    /// </summary>
    [Rpc(RpcSources.All | RpcSources.Proxies | RpcSources.InputAuthority, RpcTargets.StateAuthority)]
    public void RPC_DealDamage(float dmg)
        {
            DealDamageToPlayer(dmg);
        }

    [Rpc(RpcSources.All | RpcSources.Proxies | RpcSources.InputAuthority, RpcTargets.StateAuthority)]
    public void RPC_DealDamageToArmor(float dmg)
        {
            if (hasArmor)
            {
                // Armor takes the full amount. For example, 20 armor hit for 30 goes to -10, is
                // clamped to 0, and the armor is removed.
                armorHealth -= dmg;
                sfxSource.PlayOneShot(inventory.toolBreakClip, 0.75f);
                if (armorHealth <= 0)
                {
                    armorHealth = 0;
                    hasArmor = false;
                    ShowMessage(LocalizationManager.GetTranslation("Your armor broke!"), 3f, "bad", true);
                }
            }
        }

    [Rpc(RpcSources.All | RpcSources.Proxies | RpcSources.InputAuthority, RpcTargets.StateAuthority)]
    public void RPC_Tazed()
        {
            // An armored player loses only armor: 45 scaled by 0.75 to 1.25, which is 33.75 to
            // 56.25. Without armor, the death check uses the raw 120, while the damage actually
            // dealt passes through the multipliers in `DealDamageToPlayer`.
            if (hasArmor)
            {
                RPC_DealDamageToArmor(45f * Random.Range(0.75f, 1.25f));
            }
            else if (damage + 120f >= maxDamage)
            {
                PlayerDeath(true);
            }
            else
            {
                RPC_DealDamage(120f);
                DrainStamina(maxStamina, true);
                // A held item is dropped only if the current slot holds something and the player
                // can interact.
                if (inventory.itemSlots[inventory.currentItemIndex].assignedItem != null && CheckIfCanInteract())
                    inventory.DropItem(3f);
            }
        }

    public void DealSleepiness(float force)
    {
        // Scaling by `deltaTime` makes `force` a per-second rate when this is called every frame.
        // Each call also restarts the 3-second cooldown.
        sleepiness += force * Time.deltaTime;
        sleepinessCooldown = 3f;
    }

    public void DealDamageToPlayer(float dmg)
    {
        // `damage` counts upward toward `maxDamage`. This method never calls `PlayerDeath`, even
        // when the total passes the maximum.
        if (isDead || WM.summaryActive || ressurecting || damageDelay) { return; }
        dmg *= WM.difficultyManager.GetCurrentPreset().dmgToPlayerMultiplier;
        if (isDodging) { dmg *= 0.75f; }
        if (hasArmor)
        {
            dmg *= 0.75f;
            // The reductions compound. With a 1.0 difficulty multiplier, 40 damage while dodging
            // and armored becomes 30 and then 22.5 to health, and the armor takes 11.25.
            RPC_DealDamageToArmor(dmg * 0.5f);
        }
        if (isInvisible) { RPC_ActivateInvisibility(false, 60f); }
        if (interactUI.fillingInteract) { InteractDelay(0.25f); }
        damage += dmg;
        healthRegenerationCooldown = true;
        healthRegenerationCooldownTimer = 0f;
        cameraShake.Shake(0.2f);
        // The camera roll grows with total damage, not this hit: a total of 45 gives 3. Random
        // values 0, 1 and 2 mean the roll is flipped one time in three.
        cameraRotatePower = damage / 15f;
        if (Random.Range(0, 3) >= 2)
            cameraRotatePower = -cameraRotatePower;
        RPC_PlayDamageSound();
        if (!drivingCar && !drivingCarAsPassenger) 
        {
            bloodSpawner.TriggerSpawn();
            RPC_HitAnim();
        }
        droneManager.ReceivedDamage();
        hitEffect = true;
        hitEffectTimer = 0;
    }

    public void PlayerDeath(bool tazed = false)
    {
        if (isDead || WM.summaryActive || ressurecting) { return; }
        // Setting damage to half the maximum means a resurrection without `fullHealth` returns the
        // player at half health.
        damage = maxDamage * 0.5f;
        sleepiness = 0;
        dizzyPower = 0;
        messageAnimation.Stop();
        messageShow = false;
        messageGroup.alpha = 0f;
        WM.RPC_SpawnDiedMessage(nickname);
        SteamAchievementManager.UnlockAchievement("DIE");
        subtitles.ForceKill();
        DeactivateComputerAndPinboard();
        if (UICursorManager.Instance.cursorActive)
            UICursorManager.Instance.DeactivateUICursor();

        if (minigameActive) BlockPlayerMinigame(false, false, 0.2f);
        if (pauseActive) DisablePauseMenu();
        if (chatActive) BlockPlayerChat(false);
        if (drivingCar || drivingCarAsPassenger)
        {
            // The car is read before the exit call, so its exit point is still available
            // afterwards. If it has none, the player is lifted 1 unit.
            CarController lastCar = WM.carManager.currentCar;
            if (drivingCarAsPassenger)
                WM.carManager.ExitCarAsPassenger();
            else
                WM.carManager.ExitCar();
            if (lastCar.GetExitTransform(0) != null)
                transform.position = lastCar.GetExitTransform(0).position;
            else
                transform.position += new Vector3(0, 1f, 0f);
        }
        if (thermalVision.thermalActive)
            thermalVision.DisableVision();
        if (radialMenuManager.anyMenuActive)
            radialMenuManager.DisableMenus();
        if (weaponManager.furnitureMode)
            weaponManager.StopCarryFurniture(true);
        droneManager.ReceivedDamage();
        inventory.DropHeavyItemOnDeath();
        if (WM.dropItemsOnDeath)
            inventory.DropAllItems();
        if (PVP_Scoreboard.Instance)
            PVP_Scoreboard.Instance.RPC_AddScore(gameObject.GetComponent<NetworkObject>().Id, -Mathf.RoundToInt(PVP_Scoreboard.Instance.GetMyScore(this) * 0.5f));
        currentDetected = null;
        if (isClimbing)
        {
            isClimbing = false;
            climbLadderLayer = false;
            climbedLadder = null;
            characterMovement.enabled = true;
        }
        ledgeJumpActive = false;
        rigidVelocity = 0;
        fallingVelocity = 0;
        ownerThings.SetActive(false);
        cameraObject.SetActive(false);
        characterController.pause = true;
        myRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        // The ragdoll spawns 0.1 below the controller and is linked back to this player. The death
        // camera then spectates it.
        NetworkObject ragdoll = Runner.Spawn(ragdollPrefab, characterController.transform.position + new Vector3(0, -0.1f, 0), characterController.transform.rotation);
        spawnedRagdoll = ragdoll;
        spawnedRagdoll.GetComponent<RagdollBody>().myPlayer = GetComponent<NetworkObject>();
        if (tazed)
            spawnedRagdoll.GetComponent<RagdollBody>().RPC_Tazed();
        spawnedDeathCam = Instantiate(DeathCamera, transform.position, Quaternion.identity);
        spawnedDeathCam.GetComponent<SpectateManager>().SpectateMyBody(ragdoll.GetComponent<RagdollBody>());
        // `isDead` is set only after the ragdoll and camera exist. The coroutine then moves the
        // player to y -100 once the frame has finished.
        isDead = true;
        StartCoroutine(SetPositionDeath());
    }

    void OnDestroy()
    {
        // Leave messages appear only for remote players, only outside scene loads, and only after
        // the local player has played at least 2.5 seconds.
        if (WM && WM.localPlayer && !hasStateAuthority && !WM.loadingScene && WM.localPlayer.playtime >= 2.5f)
            WM.localPlayer.SpawnLeftMessage(gameObject.name);
    }

    public IEnumerator SetPositionDeath()
    {
        yield return new WaitForEndOfFrame();
        transform.position = new Vector3(0, -100, 0);
    }

    public IEnumerator RessurectSequence(bool atSpawn = false, bool fullHealth = false)
    {
        // `ressurecting` blocks damage and death until the sequence ends. Clearing `isDead` at the
        // start makes the player count as alive during the stand-up.
        ressurecting = true;
        isDead = false;
        if (fullHealth)
            damage = 0;
        Vector3 pos = Vector3.zero;
        Vector3 rot = Vector3.zero;
        if (WM.respawnAtSpawnPoint || atSpawn)
        {
            int index = Random.Range(0, WM.spawnPoints[WM.spawnPointIndex].playerSpawns.Count);
            pos = WM.spawnPoints[WM.spawnPointIndex].playerSpawns[index].position;
            rot = WM.spawnPoints[WM.spawnPointIndex].playerSpawns[index].eulerAngles;
        }
        else
        {
            // Respawning in place puts the player 0.25 above the ragdoll with their current
            // rotation. The stand-up body below uses only the yaw of that rotation.
            pos = spawnedRagdoll.transform.position + new Vector3(0f, 0.25f, 0f);
            rot = transform.eulerAngles;
        }
        Runner.Despawn(spawnedRagdoll);
        NetworkObject standUp = Runner.Spawn(ressurectBody, pos, Quaternion.Euler(new Vector3(0, rot.y, 0)));
        spawnedDeathCam.GetComponent<CameraOrbit>().SetTarget(standUp.GetComponent<RessurectedAnimator>().cameraFollow.gameObject);
        yield return new WaitForSeconds(2.5f);
        Runner.Despawn(standUp);
        Destroy(spawnedDeathCam.gameObject);
        // After the 2.5-second stand-up, a 1-second damage delay applies and the player is
        // teleported with ground snapping to the same position the stand-up body used.
        SetDamageDelay(1f);
        if (pauseActive) DisablePauseMenu();
        if (chatActive) BlockPlayerChat(false);
        SetPlayerPosition(pos, rot, true);
        ownerThings.SetActive(true);
        cameraObject.SetActive(true);
        ResetCameraRotation();
        inventory.ActivateCurrentSlot();
        InteractDelay(0.25f);
        fadeUI.Play();
        WM.RPC_RefreshSpectateCamera();
        ressurecting = false;
    }
}
