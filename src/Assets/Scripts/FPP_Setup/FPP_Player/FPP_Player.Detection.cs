/*
 * Runs the player's stealth bookkeeping and a set of player-state helpers. CheckNoiseRange and
 * CheckDetectionDistance add up Time.deltaTime on each call. They recompute noiseRange/noisePower
 * every 0.1 s and detectionDistance/detectionSpeed every 0.25 s from movement, skills, lights,
 * bushes, carrying and driving, and the tests read these fields. The sensor handlers take the
 * nearest detection and show marker text, offer routine marking, or mark and highlight devices and
 * NPCs. The remaining methods switch player control, cursor, canvas and collider state for menus,
 * minigames, animated entries and cars, some of them as Fusion RPCs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using Fusion;
using System.Linq;
using Micosmo.SensorToolkit;

public partial class FPP_Player : NetworkBehaviour
{
	/// <summary>
	/// Any peer may call this, and Fusion delivers it to the state authority. There it raises the
	/// seen hint and restarts seenBySmthTimer from zero.
	/// </summary>
	[Rpc(RpcSources.All, RpcTargets.StateAuthority)]
	public void RPC_SetSeenBySomething(bool show_eye = false, float eye_fill = 0f)
	{
		// A peer without state authority returns here and changes nothing.
		if (!Object.HasStateAuthority)
		{
			return;
		}
		// When the difficulty preset turns the hint off, no flag is set at all.
		if (WM.difficultyManager.GetCurrentPreset().disableVisibilityHint)
		{
			return;
		}
		isSeenBySomething = true;
		showEye = show_eye;
		// eyeFillAmount is written only while the eye is shown, so a call with show_eye false
		// keeps the previous fill.
		if (show_eye)
		{
			// Only the upper end is clamped: 1.4 becomes 1, and a negative fill passes through
			// unchanged.
			if (eye_fill > 1f)
			{
				eye_fill = 1f;
			}
			eyeFillAmount = eye_fill;
		}
		seenBySmthTimer = 0f;
	}

	/// <summary>
	/// Both flags below act as short pulses. usingLoudItem clears once more than 0.1 s of
	/// accumulated frame time has passed, and bushNoise once more than 1 s has passed, unless
	/// something sets them again.
	/// </summary>
	public void CheckNoiseRange()
	{
		if (usingLoudItem)
		{
			loudItemTurnOffTimer += Time.deltaTime;
			if (loudItemTurnOffTimer > 0.1f)
			{
				loudItemTurnOffTimer = 0f;
				usingLoudItem = false;
			}
		}
		if (bushNoise)
		{
			bushNoiseOff += Time.deltaTime;
			if (bushNoiseOff > 1f)
			{
				bushNoiseOff = 0f;
				bushNoise = false;
			}
		}
		// The target values are recomputed only every 0.1 s, but the smoothed noisePowerLerp at
		// the end moves on every call.
		noiseTimer += Time.deltaTime;
		if (noiseTimer >= 0.1f)
		{
			noiseTimer = 0f;
			// Base 15 minus the skill reductions. For example, decreaseNoiseRange 3 gives 12,
			// running makes it 15, and with noiseRangeMultiplier 1 noiseRange becomes 15.
			float num = 15f - skillManager.decreaseNoiseRange;
			float num2 = 15f - skillManager.decreaseNoisePower;
			// Only a body moving at 1 m/s or faster and not crouching makes noise, and walking
			// keeps the base values. Crouching or standing still zeroes both values before the
			// floors below apply.
			if (myRigidbody.velocity.magnitude >= 1f && !characterController.isCrouching)
			{
				if (characterController.run)
				{
					num *= 1.25f;
					num2 *= 1.5f;
				}
			}
			else
			{
				num = 0f;
				num2 = 0f;
			}
			noiseRange = num * noiseRangeMultiplier;
			noisePower = num2;
			// A loud item or a rustled bush lifts the values to at least 10 range and 25 power,
			// even when standing still.
			if (usingLoudItem || bushNoise)
			{
				if (noiseRange < 10f)
				{
					noiseRange = 10f;
				}
				if (noisePower < 25f)
				{
					noisePower = 25f;
				}
			}
			// Zeroing here can still be overridden by the carrying multiplier and is fully
			// replaced by the driving branch below.
			if (blockAllNoise || isInvisible)
			{
				noisePower = 0f;
				noiseRange = 0f;
			}
			// Carrying silences the player unless makeNoiseWhileCarrying is set. In that case only
			// the power rises by half and the range stays the same.
			if (weaponManager.isCarrying)
			{
				if (!makeNoiseWhileCarrying)
				{
					noisePower = 0f;
					noiseRange = 0f;
				}
				else
				{
					noisePower *= 1.5f;
				}
			}
			// Driving replaces everything computed above with values based on speed. For example,
			// a car speed of 20 gives power 30 and range 35.
			if (drivingCar)
			{
				noisePower = 10f + WM.carManager.currentCar.currentSpeed;
				noiseRange = 15f + WM.carManager.currentCar.currentSpeed;
			}
		}
		// Eases toward the target at a rate of deltaTime × 15 per frame, so sudden jumps in
		// noisePower appear gradually.
		noisePowerLerp = Mathf.Lerp(noisePowerLerp, noisePower, Time.deltaTime * 15f);
	}

	public void CheckDetectionDistance()
	{
		checkDetectionTimer += Time.deltaTime;
		if (checkDetectionTimer >= 0.25f)
		{
			checkDetectionTimer = 0f;
			// Base values are 25 for distance and 15 for speed, minus skills. The first matching
			// state wins: running ×1.25/×1.5, crouching still ×0.75/×0.7, crouch-walking
			// ×0.75/×0.8, walking ×1.25/×1.25. Standing upright leaves them unchanged.
			float num = 25f - skillManager.decreaseDetectRange;
			float num2 = 15f - skillManager.decreaseDetectSpeed;
			if (characterController.run)
			{
				num *= 1.25f;
				num2 *= 1.5f;
			}
			else if (characterController.isCrouching && !characterController.isMoving)
			{
				num *= 0.75f;
				num2 *= 0.7f;
			}
			else if (characterController.isCrouching && characterController.isMoving)
			{
				num *= 0.75f;
				num2 *= 0.8f;
			}
			else if (characterController.isMoving)
			{
				num *= 1.25f;
				num2 *= 1.25f;
			}
			// Being inside any bush cuts the detection speed by a quarter but leaves the distance
			// alone.
			if (bushesInfo.Count > 0)
			{
				num2 *= 0.75f;
			}
			// The light factor starts at 1, and each lit source adds to it before the whole sum is
			// divided by 10.
			float num3 = 1f;
			isHitByLight = false;
			// Walks backwards so that RemoveAt does not shift entries that have not been visited
			// yet.
			for (int num4 = allLights.Count - 1; num4 > 0; num4--)
			{
				if (allLights[num4] == null)
				{
					allLights.RemoveAt(num4);
				}
			}
			for (int i = 0; i < allLights.Count; i++)
			{
				Light light = allLights[i];
				// A light counts only if it is active in the hierarchy, enabled and brighter than
				// 0.05.
				if (!(light == null) && light.gameObject.activeInHierarchy && light.enabled && !(light.intensity <= 0.05f))
				{
					Vector3 vector = (base.transform.position - light.transform.position).normalized;
					float range = light.range;
					bool flag = false;
					// Point lights always qualify. Spotlights qualify only when their
					// SpotlightAngle reports the player inside the cone.
					if (light.type == LightType.Point)
					{
						flag = true;
					}
					else if (light.type == LightType.Spot)
					{
						SpotlightAngle component = light.GetComponent<SpotlightAngle>();
						if (component != null && component.playerInRange)
						{
							flag = true;
						}
					}
					// The ray runs from the light toward the player, limited by the light's range
					// and lightRayMask. The first hit must be tagged Player, so anything in
					// between blocks the light.
					if (flag && Physics.Raycast(light.transform.position, vector, out var hitInfo, range, lightRayMask) && hitInfo.transform.CompareTag("Player"))
					{
						isHitByLight = true;
						float sqrMagnitude = (base.transform.position - light.transform.position).sqrMagnitude;
						// Each lit source adds range divided by distance. A light with range 10 at
						// 5 m adds 2.
						num3 += light.range / Mathf.Sqrt(sqrMagnitude);
					}
				}
			}
			if (flashlightOn)
			{
				isHitByLight = true;
				num2 *= 1.25f;
				num *= 1.5f;
				num3 += 1f;
			}
			// With one light adding 2: (1 + 2) / 10 = 0.3. Once lit, that multiplies distance by
			// 1.9 and speed by 1.55.
			num3 /= 10f;
			// Driving forces 45/45 and counts as lit, so the light multipliers below still scale
			// these 45s.
			if (drivingCar)
			{
				isHitByLight = true;
				num = 45f;
				num2 = 45f;
			}
			if (isHitByLight)
			{
				num *= 1f + num3 * 3f;
				num2 *= 1.25f + num3;
			}
			if (enviro.isNight)
			{
				num *= 0.9f;
				num2 *= 0.9f;
			}
			// Only the distance is scaled by the difficulty preset. It is rounded to two decimals
			// and capped at 75 m. The speed is rounded but not scaled.
			detectionDistance = Mathf.Round(num * WM.difficultyManager.GetCurrentPreset().detectDistanceMultiplier * 100f) / 100f;
			if (detectionDistance > 75f)
			{
				detectionDistance = 75f;
			}
			detectionSpeed = Mathf.Round(num2 * 100f) / 100f;
		}
	}

	/// <summary>
	/// Runs in order: load saved data, equip the first weapon, apply bonuses, toggle voice and days
	/// UI, ground the player at the end of the frame, set the ready flags, then announce the join.
	/// </summary>
	public void InitManagers()
	{
		LoadPlayer();
		weaponManager.ActivateWeapon(weaponManager.weapons[0]);
		CalculateBonusesToPlayer();
		voiceUI.SetActive(!base.Runner.IsSinglePlayer);
		daysLeftUI.SetActive(!WM.gameModes.GetGameMode().noTimeLimitAndDebt);
		StartCoroutine(GroundPlayerDelay());
		initializedManagers = true;
		spawnedAndReady = true;
		WM.RPC_SpawnJoinedMessage(nickname);
	}

	/// <summary>
	/// Any receiving peer ignores this unless it holds state authority over the player.
	/// </summary>
	[Rpc]
	public void RPC_CalculateBonuses()
	{
		if (Object.HasStateAuthority)
		{
			CalculateBonusesToPlayer();
		}
	}

	/// <summary>
	/// Rebuilds every stat from a fixed base each call, so repeated calls do not stack. Only the
	/// crouch bonus is summed from active BonusPenalty entries. Example: run speed 1.9 + furniture
	/// 0.1 + skill 0.2 = 2.2.
	/// </summary>
	public void CalculateBonusesToPlayer()
	{
		float num = 0f;
		foreach (BonusPenalty allBonuse in WM.bonusManager.allBonuses)
		{
			if (allBonuse.isActive)
			{
				if (allBonuse.increaseCrouchSpeed > 0f)
				{
					num += allBonuse.increaseCrouchSpeed;
				}
				// Setting minDamageRegen to zero is never undone in this method, so it persists
				// across later recalculations.
				if (allBonuse.regenerateHealthFully)
				{
					minDamageRegen = 0f;
				}
			}
		}
		maxDamage = 100 + WM.furnitureManager.healthBonus;
		maxStamina = 100 + WM.furnitureManager.staminaBonus + skillManager.increasedStamina;
		characterController.runSpeedMultiplier = 1.9f + WM.furnitureManager.runSpeedBonus + skillManager.increasedRunSpeed;
		characterController.baseJumpHeight = 0.45f + skillManager.increasedJumpHeight;
		if (WM.increaseJumpPower)
		{
			// With no jump skill this gives 0.45 × 1.35 ≈ 0.61.
			characterController.baseJumpHeight *= 1.35f;
		}
		characterController.crouchSpeedMulti = 0.75f + skillManager.increasedCrouchSpeed + num;
	}

	public IEnumerator GroundPlayerDelay()
	{
		// Waits for the end of the frame before grounding.
		yield return new WaitForEndOfFrame();
		GroundPlayer();
	}

	public void GroundPlayer()
	{
		// Finds the ground under the current pose and moves there, keeping the current euler
		// rotation.
		characterMovement.ComputeGroundHit(base.transform.position, base.transform.rotation, out var groundHit);
		SetPlayerPosition(groundHit.groundPoint, base.transform.eulerAngles, false);
	}

	public void SpawnImpact(RayHit hit, GameObject impactObject)
	{
		// The spawned object's forward axis points along the surface normal of the hit.
		base.Runner.Spawn(impactObject, hit.Point, Quaternion.LookRotation(hit.Normal));
	}

	public void PlayCustomCamAnim(string animName)
	{
		isCustomCameraAnimation = true;
		// Plays on animator layer 1 from normalized time 0, so the clip restarts even if it is
		// already playing.
		cameraAnimator.Play(animName, 1, 0f);
		customCamAnimName = animName;
	}

	public void ShowMarkerText(string text)
	{
		markerTxt.text = text;
		markerTextShown = true;
		// Resetting the hide timer keeps the marker up while the sensor keeps calling this.
		hideMarkerTimer = 0f;
	}

	public void ExclamationSensor()
	{
		// The branches below are not exclusive, so a later ShowMarkerText call overwrites an
		// earlier one for the same object.
		GameObject nearestDetection = exclamationSensor.GetNearestDetection();
		if (nearestDetection != null)
		{
			if ((bool)nearestDetection.GetComponent<RoutineMarker>())
			{
				ShowMarkerText(nearestDetection.GetComponent<RoutineMarker>().locationName + " [" + nearestDetection.GetComponent<RoutineMarker>().timeTxt.text + "]");
			}
			if ((bool)nearestDetection.GetComponent<ExclamationMarker>() && nearestDetection.GetComponent<ExclamationMarker>().active)
			{
				string Text = "";
				// Uses the translated text when the key has a translation, otherwise shows the raw
				// display string.
				if (LocalizationManager.TryGetTranslation(nearestDetection.GetComponent<ExclamationMarker>().display, out Text))
				{
					ShowMarkerText(Text);
				}
				else
				{
					ShowMarkerText(nearestDetection.GetComponent<ExclamationMarker>().display);
				}
			}
			// The mark prompt needs a highlighted NPC that allows viewing routines, the player's
			// skill, and no aiming. The else branches remove the prompt once when any condition
			// lapses or nothing is detected.
			if ((bool)nearestDetection.GetComponent<NPC_Hitbox>() && nearestDetection.GetComponent<NPC_Hitbox>().assignedNPC.isHighlighted && nearestDetection.GetComponent<NPC_Hitbox>().assignedNPC.canViewRoutines && skillManager.canViewNPCRoutines && !weaponManager.isAiming)
			{
				displayingMarkNPC = true;
				interactUI.ActivateCustomPrompt("MarkNPC");
				if (rewiredPlayer.GetButtonDown("MarkNPC"))
				{
					routinesDisplayer.Display_Routines(nearestDetection.GetComponent<NPC_Hitbox>().assignedNPC);
					// The confirmation is queued only while no message is showing, so repeated
					// presses do not flood the queue.
					if (!messageShow)
					{
						ShowMessage(LocalizationManager.GetTranslation("displaying routines") + ": <color=#" + ColorUtility.ToHtmlStringRGBA(myNickColor) + ">" + nearestDetection.GetComponent<NPC_Hitbox>().assignedNPC.firstName + "</color>", 4f);
					}
				}
			}
			else if (displayingMarkNPC)
			{
				displayingMarkNPC = false;
				interactUI.DisableCustomPrompt("MarkNPC");
			}
		}
		else if (displayingMarkNPC)
		{
			displayingMarkNPC = false;
			interactUI.DisableCustomPrompt("MarkNPC");
		}
	}

	public void SpotSensor()
	{
		// One detected object can match several components below, and each matching one is marked
		// or highlighted.
		GameObject nearestDetection = spotSensor.GetNearestDetection();
		if (!(nearestDetection != null))
		{
			return;
		}
		if ((bool)nearestDetection.GetComponent<SecurityCamera>())
		{
			nearestDetection.GetComponent<SecurityCamera>().RPC_Mark(playSound: true);
		}
		if ((bool)nearestDetection.GetComponent<MotionSensor>())
		{
			nearestDetection.GetComponent<MotionSensor>().RPC_Mark(playSound: true);
		}
		if ((bool)nearestDetection.GetComponent<PoliceDrone>())
		{
			nearestDetection.GetComponent<PoliceDrone>().Highlight(skillManager.highlightTimeNPC);
		}
		if ((bool)nearestDetection.GetComponent<NPC_Hitbox>())
		{
			nearestDetection.GetComponent<NPC_Hitbox>().assignedNPC.Highlight(skillManager.highlightTimeNPC);
		}
	}

	public void ShowMessage(string message, float showTime = 3f, string messageType = "normal", bool immediate = false, bool useTranslation = false)
	{
		// Messages arriving while the player is dead are dropped, not queued.
		if (isDead)
		{
			return;
		}
		// Immediate messages clear the queue and the current display so they show next.
		if (immediate)
		{
			messageShow = false;
			queuedMessageList.Clear();
			currentMessageShow = 0;
			messageTimer = 0f;
		}
		// Adds only while the count is 3 or fewer, so the queue holds at most four messages and
		// further ones are lost.
		if (queuedMessageList.Count <= 3)
		{
			QueuedMessage item = new QueuedMessage
			{
				message = useTranslation ? LocalizationManager.GetTranslation(message) : message,
				showTime = showTime,
				type = messageType
			};
			queuedMessageList.Add(item);
		}
	}

	public void AnimatedEntry(AnimatedEntry script)
	{
		// Freezes control and physics for the scripted move: the collider off, kinematic body, no
		// interpolation and no ground detection. The crouch state is stored for later restoration.
		characterController.pause = true;
		wasCrouchedBefore = characterController.crouch;
		characterController.crouch = false;
		playerCollider.enabled = false;
		myRigidbody.interpolation = RigidbodyInterpolation.None;
		characterMovement.DisableGroundDetection();
		myRigidbody.isKinematic = true;
		entryPositions = script.moveTo;
		timesPerEntry = script.timePerEntry;
		speedPerEntry = script.speedPerEntry;
		canInteract = false;
		// An empty animation name skips that animation.
		if (script.customTPPAnimationName != "")
		{
			RPC_PlayCustomAnimation(script.customTPPAnimationName, script.customAnimTime);
		}
		if (script.cameraAnimationName != "")
		{
			PlayCustomCamAnim(script.cameraAnimationName);
		}
		weaponManager.ActivateHand();
		currentEntryIndex = 0;
		isAnimatedEntry = true;
		entryTimer = 0f;
	}

	public void DisableCanvas(bool disable)
	{
		if (disable)
		{
			mainCanvas.alpha = 0f;
		}
		else
		{
			mainCanvas.alpha = 1f;
		}
	}

	public bool canRefuelCar(CarTrigger trigger)
	{
		bool result = false;
		// Fuel is rounded first, so 99.6 counts as 100 and refuelling is refused. The held item
		// must be marked as car fuel.
		if (Mathf.RoundToInt(trigger.carScript.fuelLeft) < 100 && inventory.itemSlots[inventory.currentItemIndex].assignedItem != null && inventory.itemSlots[inventory.currentItemIndex].assignedItem.isCarFuel)
		{
			result = true;
		}
		return result;
	}

	public bool canRepairCar(CarTrigger trigger)
	{
		bool result = false;
		// Damage is rounded first, so 0.4 counts as no damage. The held item must be exactly this
		// car's toolbox, not just any toolbox.
		if (Mathf.RoundToInt(trigger.carScript.carDamage) > Mathf.RoundToInt(0f) && inventory.itemSlots[inventory.currentItemIndex].assignedItem != null && inventory.itemSlots[inventory.currentItemIndex].assignedItem == trigger.carScript.carToolbox)
		{
			result = true;
		}
		return result;
	}

	public void BlockPlayerMinigame(bool truee, bool blockCursor = false, float interactDelay = 0.2f)
	{
		// When blocking, the cursor lock follows blockCursor. On release the cursor is always
		// locked, the UI cursor is hidden and interaction resumes after interactDelay.
		if (truee)
		{
			canInteract = false;
			minigameActive = true;
			characterController.pause = true;
			tppDoSomethingLayer = true;
			CursorLockManager.Instance.LockCursor(blockCursor);
			DisableCanvas(true);
			blurProfile.weight = 1f;
			return;
		}
		InteractDelay(interactDelay);
		tppDoSomethingLayer = false;
		minigameActive = false;
		characterController.pause = false;
		CursorLockManager.Instance.LockCursor(true);
		UICursorManager.Instance.DeactivateUICursor();
		DisableCanvas(false);
		blurProfile.weight = 0f;
	}

	public void ActivatePauseMenu()
	{
		// Once every player has died, the pause menu no longer opens.
		if (WM.allDeadFailure)
		{
			return;
		}
		// A dead player keeps its control flags as they are. Only the menu UI is raised.
		if (!isDead)
		{
			characterController.pause = true;
			canInteract = false;
			CursorLockManager.Instance.LockCursor(false);
			DisableCanvas(true);
		}
		// Lowered volume while paused; DisablePauseMenu restores it to 1.
		AudioListener.volume = 0.75f;
		if (fadeUI.isPlaying)
		{
			fadeUI.Stop();
		}
		fadeUI.GetComponent<CanvasGroup>().alpha = 0f;
		chatCanvas.SetActive(false);
		pauseCanvas.SetActive(true);
		menuBlurProfile.gameObject.SetActive(true);
		pauseActive = true;
		pauseMenu.ActivatePage(0);
		pauseMenu.RefreshSessionInfo();
		UICursorManager.Instance.ActivateUICursor();
	}

	public void DisablePauseMenu()
	{
		// In a car, as driver or passenger, the controller stays paused and only the cursor and
		// canvas come back.
		if (drivingCar || drivingCarAsPassenger)
		{
			CursorLockManager.Instance.LockCursor(true);
			DisableCanvas(false);
		}
		else if (!isDead)
		{
			characterController.pause = false;
			myRigidbody.isKinematic = false;
			canInteract = true;
			CursorLockManager.Instance.LockCursor(true);
			DisableCanvas(false);
		}
		AudioListener.volume = 1f;
		chatCanvas.SetActive(true);
		pauseCanvas.SetActive(false);
		UICursorManager.Instance.DeactivateUICursor();
		menuBlurProfile.gameObject.SetActive(false);
		CheckCrosshair();
		pauseActive = false;
		// Resets timeScale, so any slow-down or freeze set while paused ends here.
		Time.timeScale = 1f;
	}

	public void CheckCrosshair()
	{
		// Setting 0 shows the crosshair fully, 1 at a quarter opacity, and any other value hides
		// it.
		if (WM.gameSettings.gameSettingsData.crosshairSetting == 0)
		{
			crosshair.GetComponent<CanvasGroup>().alpha = 1f;
		}
		else if (WM.gameSettings.gameSettingsData.crosshairSetting == 1)
		{
			crosshair.GetComponent<CanvasGroup>().alpha = 0.25f;
		}
		else
		{
			crosshair.GetComponent<CanvasGroup>().alpha = 0f;
		}
	}

	public void DeactivateComputerAndPinboard()
	{
		if ((bool)Pinboard.Instance && Pinboard.Instance.pinboardActive)
		{
			Pinboard.Instance.Deactivate(forceDisable: true);
		}
		if ((bool)Computer.Instance && Computer.Instance.computerActive)
		{
			Computer.Instance.DeactivateComputer(true);
		}
	}

	[Rpc]
	public void RPC_SetNicknameOnCar(bool set, NetworkId carID)
	{
		if (set)
		{
			NetworkObject networkObject = base.Runner.FindObject(carID);
			if (networkObject != null)
			{
				CarController component = networkObject.GetComponent<CarController>();
				if (component != null && component.nicknamePosition != null)
				{
					// Counts the active children of nicknamePosition before reparenting, then
					// raises this tag 0.15 per child. With two tags already shown it sits at 0.3.
					int num = 0;
					foreach (Transform item in component.nicknamePosition)
					{
						if (item.gameObject.activeSelf)
						{
							num++;
						}
					}
					playerNickObj.transform.SetParent(component.nicknamePosition);
					playerNickObj.transform.localPosition = Vector3.zero;
					for (int i = 0; i < num; i++)
					{
						playerNickObj.transform.localPosition += new Vector3(0f, 0.15f, 0f);
					}
					// After placing the tag on the car, the method returns here. A car that cannot
					// be found leaves the tag where it is.
					return;
				}
			}
		}
		else
		{
			playerNickObj.transform.SetParent(base.transform);
		}
	}

	[Rpc]
	public void RPC_DriveCarAsPassenger(bool drive, NetworkId carID)
	{
		// Hides the body model while riding. The collider comes back at once on the state
		// authority, but on other peers only through reenableCollider after a 1 s timer.
		characterAnimator.gameObject.SetActive(!drive);
		drivingCarAsPassenger = drive;
		RPC_SetNicknameOnCar(drive, carID);
		if (drive)
		{
			playerCollider.enabled = false;
		}
		else if (Object.HasStateAuthority)
		{
			playerCollider.enabled = true;
		}
		else
		{
			reenableCollider = true;
			reenableColliderTimer = 1f;
		}
	}

	[Rpc]
	public void RPC_DriveCar(bool drive, NetworkId carID)
	{
		// Driver seats disable the collider directly on every peer, unlike the passenger path.
		characterAnimator.gameObject.SetActive(!drive);
		playerCollider.enabled = !drive;
		drivingCar = drive;
		RPC_SetNicknameOnCar(drive, carID);
	}

	[Rpc(RpcSources.All, RpcTargets.StateAuthority)]
	public void RPC_KickedOutCar()
	{
		// An ejection happens only when the car moves at 7.5 or less. Faster kick requests are
		// ignored.
		if (WM.carManager.currentCar != null && WM.carManager.currentCar.currentSpeed <= 7.5f)
		{
			WM.carManager.ExitCar();
			ShowMessage(LocalizationManager.GetTranslation("you were kicked out of the car", true, 0, true, false, null, null, true), 3.5f, "bad", immediate: true);
		}
	}

	public void DisablePlayer()
	{
		// Closes any open overlay through its own release path before turning off the camera and
		// freezing the body.
		if (pauseActive)
		{
			DisablePauseMenu();
		}
		if (chatActive)
		{
			BlockPlayerChat(false);
		}
		if (minigameActive)
		{
			BlockPlayerMinigame(false);
		}
		cameraObject.SetActive(false);
		characterController.pause = true;
		myRigidbody.isKinematic = true;
		canInteract = false;
		CursorLockManager.Instance.LockCursor(false);
	}
}
