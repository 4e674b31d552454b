/*
 * Per-frame player logic for a networked first/third-person character. CheckMovementDirection
 * turns grounding, rigidbody velocity and move input into air and landing state, fall damage,
 * camera height, body yaw (currentY) and direction flags. CharacterAnimations pushes those flags
 * and a set of layer weights into the animators, then eases each weight toward 0 or 1 from its
 * trigger flag and timer. PlayerInput handles menu, chat, voice and flashlight keys, and
 * FixedUpdate and LateUpdate carry out hard and smooth teleports. Ladder climbing, heavy-item
 * carrying and the animated entry path write the same shared fields (pause, isKinematic, layer
 * flags) that these per-frame methods read.
 */
using System.Collections.Generic;
using UnityEngine;
using Fusion;
using ECM.Components;

public partial class FPP_Player : NetworkBehaviour
{
	/// <summary>
	/// Runs a small landing state machine. Time spent grounded or ungrounded is counted, the most
	/// negative vertical velocity seen while airborne is kept, and a landing is classed as normal
	/// or damaging.
	/// </summary>
	public void CheckMovementDirection()
	{
		// A dead player gets every movement flag cleared, so the animator sees an idle, grounded
		// character.
		if (isDead)
		{
			currentY = 0f;
			movingForward = false;
			movingBackward = false;
			movingLeft = false;
			movingRight = false;
			running = false;
			crouching = false;
		}
		else
		{
			// During the animated entry nothing here is updated, and all flags keep their last
			// values.
			if (isAnimatedEntry)	
			{
				return;
			}
			
			// Before 2 seconds of playtime, or while the controller is paused, an ungrounded frame
			// is counted as grounded, so such frames can never start a fall.
			if (!characterController.isGrounded && playtime > 2f && !characterController.pause)
			{
				groundedTime = 0f;
				ungroundedTime += Time.deltaTime;
				// fallingVelocity keeps the minimum y velocity, for example -3, then -12, then -8
				// leaves -12.
				if (myRigidbody.velocity.y < fallingVelocity)
				{
					fallingVelocity = myRigidbody.velocity.y;
				}
			}
			else
			{
				ungroundedTime = 0f;
				groundedTime += Time.deltaTime;
			}
			// A landing starts only after more than 0.02 s of ground contact following an air
			// phase.
			if (inAir && groundedTime > 0.02f)
			{
				inAir = false;
				landing = true;
				// With damageDelay set, the landing still begins, but no landing type is chosen
				// and fallingVelocity is not reset.
				if (!damageDelay)
				{
					// Both values are negative, so a slower fall is the larger number. With a
					// threshold of -15, a fall at -10 lands normally and a fall at -20 deals 20 *
					// 1.5 = 30 damage.
					if (fallingVelocity > heavyFallMinVelocity)
					{
						isNormalLanding = true;
						isDamagingLanding = false;
					}
					else
					{
						// The absolute value of the fall speed becomes the damage base.
						float num = fallingVelocity;
						if (num < 0f)
						{
							num = -num;
						}
						RPC_DealDamage(num * 1.5f);
						isNormalLanding = false;
						isDamagingLanding = true;
						cameraShake.Shake(0.2f);
						sfxSource.PlayOneShot(heavyLandClip, 0.75f);
					}
					fallingVelocity = 0f;
				}
			}
			// This runs after the landing check, so 0.1 s off the ground, or a jump, cancels a
			// landing begun in the same frame and returns to the air state.
			if (ungroundedTime >= 0.1f || characterController.isJumping)
			{
				landing = false;
				inAir = true;
			}
			// The camera's local height eases to 1.35 on a normal landing, 1.0 on a damaging one,
			// 1.4 while dodging and 1.6 otherwise.
			if (landing)
			{
				landingTime += Time.deltaTime;
				if (isNormalLanding)
				{
					cameraLandTransform.localPosition = Vector3.Lerp(cameraLandTransform.localPosition, new Vector3(0f, 1.35f, 0f), Time.deltaTime * 8f);
				}
				else if (isDamagingLanding)
				{
					cameraLandTransform.localPosition = Vector3.Lerp(cameraLandTransform.localPosition, new Vector3(0f, 1f, 0f), Time.deltaTime * 10f);
				}
				// A landing lasts a little over 0.4 s, after which the landing type and the
				// recorded fall speed are cleared.
				if (landingTime > 0.4f)
				{
					landingTime = 0f;
					isNormalLanding = false;
					isDamagingLanding = false;
					fallingVelocity = 0f;
					landing = false;
				}
			}
			else if (isDodging)
			{
				cameraLandTransform.localPosition = Vector3.Lerp(cameraLandTransform.localPosition, new Vector3(0f, 1.4f, 0f), Time.deltaTime * 8f);
			}
			else
			{
				cameraLandTransform.localPosition = Vector3.Lerp(cameraLandTransform.localPosition, new Vector3(0f, 1.6f, 0f), Time.deltaTime * 6f);
			}
			
			// While in the air or landing, the direction flags are forced off, so the legs stop
			// animating.
			if (inAir || landing)
			{
				currentY = 0f;
				movingForward = false;
				movingBackward = false;
				movingLeft = false;
				movingRight = false;
				running = false;
				crouching = false;
			}
			else
			{
				crouching = characterController.crouch;
				// Below 0.25 units/s of rigidbody speed the character counts as standing still.
				if (myRigidbody.velocity.magnitude > 0.25f)
				{
					// running and currentY read the direction flags before they are refreshed from
					// moveDirection further down, so both lag the input by one call.
					running = characterController.run && movingForward;
					// Diagonals turn the body 45 degrees toward the strafe side. When moving
					// backward the sign flips, so back-left gives +45. A pure strafe gives ±90.
					if (movingForward)
					{
						if (movingLeft)
						{
							currentY = -45f;
						}
						else if (movingRight)
						{
							currentY = 45f;
						}
						else
						{
							currentY = 0f;
						}
					}
					else if (movingBackward)
					{
						if (movingLeft)
						{
							currentY = 45f;
						}
						else if (movingRight)
						{
							currentY = -45f;
						}
						else
						{
							currentY = 0f;
						}
					}
					else if (movingLeft)
					{
						currentY = -90f;
					}
					else if (movingRight)
					{
						currentY = 90f;
					}
					else
					{
						currentY = 0f;
					}
					
					// Each axis is tested separately against ±0.25. An input of (0.3, 0, 0.7) sets
					// both forward and right, and forward and backward can never both be true.
					if (moveDirection.z >= 0.25f)
					{
						movingForward = true;
					}
					else
					{
						movingForward = false;
					}
					
					if (moveDirection.z <= -0.25f)
					{
						movingBackward = true;
					}
					else
					{
						movingBackward = false;
					}
					
					if (moveDirection.x >= 0.25f)
					{
						movingRight = true;
					}
					else
					{
						movingRight = false;
					}
					
					if (moveDirection.x <= -0.25f)
					{
						movingLeft = true;
					}
					else
					{
						movingLeft = false;
					}
				}
				else
				{
					// Standing still resets the yaw and all direction flags.
					currentY = 0f;
					running = false;
					movingForward = false;
					movingBackward = false;
					movingLeft = false;
					movingRight = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Pulses the ground sensor and takes the tag of the nearest hit. An untagged surface counts as
	/// "Concrete", and "Car" marks the player as standing on a vehicle.
	/// </summary>
	public void CheckCurrentGroundTag()
	{
		groundSensor.Pulse();
		if (groundSensor.Detections.Count > 0)
		{
			string groundTag = groundSensor.GetNearestDetection().gameObject.tag;
			
			if (groundTag == "Untagged")
			{
				groundTag = "Concrete";
			}
			
			if (groundTag == "Car")
			{
				isOnVehicle = true;
			}
			else
			{
				isOnVehicle = false;
			}
			
			currentGroundTag = groundTag;
			
			foreach (GroundSoundType gst in footstepManager.groundTypes)
			{
				// extraTag is matched only when it is non-empty. If several ground types match,
				// the last one wins, and if none matches, noiseRangeMultiplier keeps its previous
				// value.
				if ((gst.groundTag == currentGroundTag) || ((gst.extraTag != "") && (currentGroundTag == gst.extraTag)))
				{
					noiseRangeMultiplier = gst.rangeMultiplier;
				}
			}
		}
		else
		{
			// With no detection, only isOnVehicle is cleared, and currentGroundTag stays as it
			// was.
			isOnVehicle = false;
		}
	}
	
	/// <summary>
	/// Moves a world item into the weapon manager as heavy loot. The item's property and damage are
	/// copied before ActivateHeavyLoot and before the item is destroyed, since both are read from
	/// the item.
	/// </summary>
	public void CarryHeavyItem(Pickupable item)
	{
		item.RPC_SetUnusable();
		
		weaponManager.carriedItemCustomProperty = item.customProperty;
		weaponManager.carriedItemDamage = item.currentDamage;
		weaponManager.ActivateHeavyLoot(item.assignedItem);
		
		// Carrying makes noise by default, and any single active bonus with
		// disableNoiseWhileCarryingItems turns it off.
		makeNoiseWhileCarrying = true;
		
		foreach (BonusPenalty bp in WM.bonusManager.allBonuses)
		{
			if (bp.isActive)
			{
				if (bp.disableNoiseWhileCarryingItems)
				{
					makeNoiseWhileCarrying = false;
				}
			}
		}
		
		item.RPC_Destroy(true, true);
	}

	/// <summary>
	/// Restarts the pull-out state from time 0 and resets the timer, so CharacterAnimations holds
	/// the layer up for 0.5 s.
	/// </summary>
	public void TriggerPullOutAnimation()
	{
		pullingOutWeapon = true;
		characterAnimator.Play("PullOutWeapon", pullOutWeaponLayer, 0f);
		pullOutWeaponTimer = 0f;
	}

	/// <summary>
	/// Runs on every peer. The time value is counted down in CharacterAnimations, which then ends
	/// the custom animation on its own.
	/// </summary>
	[Rpc(RpcSources.All, RpcTargets.All)]
	public void RPC_PlayCustomAnimation(string stateName, float time)
	{
		isCustomAnimation = true;
		customAnimTimer = time;
		characterAnimator.Play(stateName, tpp_customLayer, 0f);
	}
	
	[Rpc(RpcSources.All, RpcTargets.All)]
	public void RPC_DisableCustomAnimation()
	{
		isCustomAnimation = false;
	}
	
	/// <summary>
	/// Each layer weight is written to the animator before it is eased further down, so the
	/// animator always receives the previous call's value.
	/// </summary>
	public void CharacterAnimations()
	{
		//Rotate Character
		characterHolder.transform.localRotation = Quaternion.Slerp(characterHolder.localRotation, Quaternion.Euler(characterOriRotation.x, currentY, characterOriRotation.y), Time.deltaTime * 10f);
		
		//Animator parameters
		characterAnimator.SetBool("movingForward", ((movingForward || movingLeft || movingRight) && !movingBackward));
		characterAnimator.SetBool("running", running);
		// walkingBack is set only when backward is not paired with forward.
		characterAnimator.SetBool("walkingBack", movingBackward && !movingForward);
		characterAnimator.SetBool("inAir", inAir);
		characterAnimator.SetBool("landing", landing);
		characterAnimator.SetBool("crouching", crouching);
		
		characterAnimator.SetBool("reloading", weaponManager.reloading);
		characterAnimator.SetBool("attacking", weaponManager.attacking);
		characterAnimator.SetLayerWeight(tpp_DoSomethingLayer, tppDoSomethingWeight);
		characterAnimator.SetLayerWeight(tpp_HoldHandLayer, tppHoldHandWeight);
		characterAnimator.SetLayerWeight(tpp_FullArmLayer, tppFullArmWeight);
		characterAnimator.SetLayerWeight(meleeAttackLayer, meleeAttackLayerWeight);
		characterAnimator.SetLayerWeight(pullOutWeaponLayer, pullOutWeaponLayerWeight);
		characterAnimator.SetLayerWeight(tpp_PickUpLayer, pickUpLayerWeight);
		characterAnimator.SetLayerWeight(holdLootLayer, tppHoldLootLayerWeight);
		characterAnimator.SetLayerWeight(carryHeavyLayer, carryHeavyLayerWeight);
		characterAnimator.SetLayerWeight(tpp_openDoorLayer, tppOpenLayerWeight);
		characterAnimator.SetLayerWeight(gotHitLayer, hitAnimLayerWeight);
		characterAnimator.SetLayerWeight(tpp_customLayer, customLayerWeight);
		characterAnimator.SetLayerWeight(tpp_rifleLayer, rifleLayerWeight);
		characterAnimator.SetLayerWeight(tpp_gamePadLayer, gamePadLayerWeight);
		characterAnimator.SetLayerWeight(tpp_climbLadderLayer, climbLadderWeight);
		characterAnimator.SetLayerWeight(tpp_binocularsLayer, binocularsLayerWeight);
		characterAnimator.SetFloat("climbLadderSpeed", climbSpeed);
		
		characterAnimator.SetInteger("walkAnimType", walkAnimType);
		characterAnimator.SetInteger("runAnimType", runAnimType);
		
		//Layer weight
		
		//Climbing weight
		if (climbLadderLayer)
		{
			// Each Lerp by deltaTime * 8 moves a fraction of the remaining gap per frame. At 60
			// fps that is about 0.13, so a weight of 0 reaches about 0.13 after one frame and
			// nears 1 gradually.
			climbLadderWeight = Mathf.Lerp(climbLadderWeight, 1f, Time.deltaTime * 8f);
		}
		else
		{
			climbLadderWeight = Mathf.Lerp(climbLadderWeight, 0f, Time.deltaTime * 8f);
		}
		
		//Gamepadweight
		if (tppGamePadLayer)
		{
			gamePadLayerWeight = Mathf.Lerp(gamePadLayerWeight, 1f, Time.deltaTime * 8f);
		}
		else
		{
			gamePadLayerWeight = Mathf.Lerp(gamePadLayerWeight, 0f, Time.deltaTime * 8f);
		}
		
		//Binocularsweight
		if (tppBinocularsLayer)
		{
			binocularsLayerWeight = Mathf.Lerp(binocularsLayerWeight, 1f, Time.deltaTime * 8f);
		}
		else
		{
			binocularsLayerWeight = Mathf.Lerp(binocularsLayerWeight, 0f, Time.deltaTime * 8f);
		}
		
		//Do something weight
		if (tppDoSomethingLayer)
		{
			tppDoSomethingWeight = Mathf.Lerp(tppDoSomethingWeight, 1f, Time.deltaTime * 8f);
		}
		else
		{
			tppDoSomethingWeight = Mathf.Lerp(tppDoSomethingWeight, 0f, Time.deltaTime * 8f);
		}
		
		//Interact weight
		if (openingTPPAnim)
		{
			// The open-door layer rises fast (rate 20), falls slowly (rate 5) and clears its own
			// flag after 0.5 s.
			tppOpenLayerWeight = Mathf.Lerp(tppOpenLayerWeight, 1f, Time.deltaTime * 20f);
			openingTPPTimer += Time.deltaTime;
			if (openingTPPTimer > 0.5f)
			{
				openingTPPTimer = 0f;
				openingTPPAnim = false;
			}
		}
		else
		{
			tppOpenLayerWeight = Mathf.Lerp (tppOpenLayerWeight, 0f, Time.deltaTime * 5f);
		}
		
		//Custom anim layer weight
		if (isCustomAnimation)
		{
			// The countdown starts from the time passed to RPC_PlayCustomAnimation, and the layer
			// begins easing out on the frame the timer reaches 0.
			customAnimTimer -= Time.deltaTime;
			if (customAnimTimer <= 0f)
			{
				customAnimTimer = 0f;
				isCustomAnimation = false;
			}
			customLayerWeight = Mathf.Lerp(customLayerWeight, 1f, Time.deltaTime * 10f);
		}
		else
		{
			customLayerWeight = Mathf.Lerp(customLayerWeight, 0f, Time.deltaTime * 10f);
		}
		
		//Hit layer weight
		if (hitAnim)
		{
			// The hit reaction blends in only to 0.75 and ends itself after 0.5 s.
			hitAnimLayerWeight = Mathf.Lerp(hitAnimLayerWeight, 0.75f, Time.deltaTime * 20f);
			hitAnimTimer += Time.deltaTime;
			if (hitAnimTimer > 0.5f)
			{
				hitAnimTimer = 0f;
				hitAnim = false;
			}
		}
		else
		{
			hitAnimLayerWeight = Mathf.Lerp(hitAnimLayerWeight, 0f, Time.deltaTime * 5f);
		}
		
		//Carry heavy layer weight
		if (tppHeavyLootLayer)
		{
			carryHeavyLayerWeight = Mathf.Lerp(carryHeavyLayerWeight, 1f, Time.deltaTime * 8f);
		}
		else
		{
			carryHeavyLayerWeight = Mathf.Lerp(carryHeavyLayerWeight, 0f, Time.deltaTime * 8f);
		}
		
		if (tppRifleLayer)
		{
			rifleLayerWeight = Mathf.Lerp(rifleLayerWeight, 1f, Time.deltaTime * 8f);
		}
		else
		{
			rifleLayerWeight = Mathf.Lerp(rifleLayerWeight, 0f, Time.deltaTime * 8f);
		}
		
		if (tppHoldHandLayer)
		{
			tppHoldHandWeight = Mathf.Lerp(tppHoldHandWeight, 1f, Time.deltaTime * 8f);
		}
		else
		{
			tppHoldHandWeight = Mathf.Lerp(tppHoldHandWeight, 0f, Time.deltaTime * 8f);
		}
		
		if (tppHoldLootLayer)
		{
			tppHoldLootLayerWeight = Mathf.Lerp(tppHoldLootLayerWeight, 1f, Time.deltaTime * 8f);
		}
		else
		{
			tppHoldLootLayerWeight = Mathf.Lerp(tppHoldLootLayerWeight, 0f, Time.deltaTime * 8f);
		}
		
		if (tppFullArmLayer)
		{
			tppFullArmWeight = Mathf.Lerp(tppFullArmWeight, 1f, Time.deltaTime * 8f);
		}
		else
		{
			tppFullArmWeight = Mathf.Lerp(tppFullArmWeight, 0f, Time.deltaTime * 8f);
		}
		
		//Pulling out weapon
		if (pullingOutWeapon)
		{
			pullOutWeaponTimer += Time.deltaTime;
			// The pull-out flag clears after 0.5 s, and the weight still eases toward 1 on that
			// frame.
			if (pullOutWeaponTimer > 0.5f)
			{
				pullOutWeaponTimer = 0f;
				pullingOutWeapon = false;
			}
			pullOutWeaponLayerWeight = Mathf.Lerp(pullOutWeaponLayerWeight, 1f, Time.deltaTime * 15f);
		}
		else
		{
			pullOutWeaponLayerWeight = Mathf.Lerp(pullOutWeaponLayerWeight, 0f, Time.deltaTime * 10f);
		}

		//Picking up item
		if (pickingUpTPP)
		{
			pickUpLayerWeight = Mathf.Lerp(pickUpLayerWeight, 1f, Time.deltaTime * 7.5f);
			pickUpTPPTimer += Time.deltaTime;
			// After 0.6 s the pick-up animator bool is also reset here, not only the layer flag.
			if (pickUpTPPTimer > 0.6f)
			{
				pickUpTPPTimer = 0f;
				characterAnimator.SetBool("pickUp", false);
				pickingUpTPP = false;
			}
		}
		else
		{
			pickUpLayerWeight = Mathf.Lerp(pickUpLayerWeight, 0f, Time.deltaTime * 5f);
		}

		//Meleeing
		if (meleeAttackTPP)
		{
			meleeAttackLayerWeight = Mathf.Lerp(meleeAttackLayerWeight, 1f, Time.deltaTime * 10f);
			meleeAttackTimer += Time.deltaTime;
			// The melee layer stays up for 0.8 s per attack.
			if (meleeAttackTimer > 0.8f)
			{
				meleeAttackTimer = 0f;
				meleeAttackTPP = false;
			}
		}
		else
		{
			meleeAttackLayerWeight = Mathf.Lerp(meleeAttackLayerWeight, 0f, Time.deltaTime * 5f);
		}

		//TPP speed multi
		if (HasStateAuthority)
		{
			// Only the instance with state authority drives camera bob and the local animation
			// speed. With headbob disabled, both bob bools are forced false.
			if (WM.gameSettings.gameSettingsData.headbob)
			{
				//Camera bobbing
				cameraAnimator.SetBool("Walking", (movingForward || movingLeft || movingRight || movingBackward));
				cameraAnimator.SetBool("Running", running);
			}
			else
			{
				cameraAnimator.SetBool("Walking", false);
				cameraAnimator.SetBool("Running", false);
			}
			
			//Custom cam
			if (isCustomCameraAnimation)
			{
				// Camera layer 1 eases in at rate 2. The custom camera animation ends once layer
				// 1's current state is no longer named customCamAnimName.
				cameraAnimator.SetLayerWeight(1, Mathf.Lerp(cameraAnimator.GetLayerWeight(1), 1f, Time.deltaTime * 2f));
				//Check if anim has ended
				if (!cameraAnimator.GetCurrentAnimatorStateInfo(1).IsName(customCamAnimName))
				{
					isCustomCameraAnimation = false;
				}
			}
			else
			{
				cameraAnimator.SetLayerWeight(1, Mathf.Lerp(cameraAnimator.GetLayerWeight(1), 0f, Time.deltaTime * 2f));
			}
			
			//Camera bobbing speed
			if (interactUI.fillingInteract)
			{
				// Camera bob freezes while an interaction bar is filling, and runs at 0.75 speed
				// while crouching or in stamina cooldown.
				cameraAnimator.SetFloat("animSpeed", 0f);
			}
			else
			{
				if (crouching || staminaCooldown)
				{
					cameraAnimator.SetFloat("animSpeed", 0.75f);
				}
				else
				{
					cameraAnimator.SetFloat("animSpeed", 1f);
				}
			}
			
			//Running speed
			if (running)
			{
				// animSpeedMulti is 0.95 when running (0.8 in stamina cooldown) and 0.82 when
				// walking forward or strafing. Strafing combined with backward, or moving purely
				// backward or idle, gives 0.75 when crouching and 1 otherwise.
				float runningMulti = 0.95f;
				if (staminaCooldown)
				{
					runningMulti = 0.8f;
				}
				characterAnimator.SetFloat("animSpeedMulti", runningMulti);
			}
			else if (movingForward || movingLeft || movingRight)
			{
				if (!movingBackward)
				{
					characterAnimator.SetFloat("animSpeedMulti", 0.82f);
				}
				else
				{
					if (crouching)
					{
						characterAnimator.SetFloat("animSpeedMulti", 0.75f);
					}
					else
					{
						characterAnimator.SetFloat("animSpeedMulti", 1f);
					}
				}
			}
			else
			{
				if (crouching)
				{
					characterAnimator.SetFloat("animSpeedMulti", 0.75f);
				}
				else
				{
					characterAnimator.SetFloat("animSpeedMulti", 1f);
				}
			}
		}
		else
		{
			//Movement speed of other players
			characterAnimator.SetFloat("animSpeedMulti", 0.9f);
		}
		
		// Armor vest visibility follows hasArmor on every call.
		armorVestObj.SetActive(hasArmor);
	}
	
	public void PlayerInput()
	{
		// No input is read while a scene loads, after an all-dead failure or while the summary is
		// shown.
		if (WM.loadingScene || WM.allDeadFailure || WM.summaryActive)
		{
			return;
		}

		// Enter while chat is open sends the message and skips all other input for this frame.
		if (Input.GetKeyDown(KeyCode.Return) && chatActive)
		{
			SendChat();
			return;
		}

		if (rewiredPlayer.GetButtonDown("UnstuckPlayer") && !unstuckingActive)
		{
			ActivateUnstucking();
		}

		// Voice recording is on only while push-to-talk is held, chat is closed and the player is
		// alive, and it is re-evaluated every frame.
		recorder.RecordingEnabled = rewiredPlayer.GetButton("push to talk") && !chatActive && !isDead;
		
		if (rewiredPlayer.GetButtonDown("HideCanvas"))
		{
			// The canvas toggles between exactly 1 and 0, so any other alpha becomes 0 on the next
			// press. The chat canvas mirrors the result.
			if (mainCanvas.alpha == 1f)
			{
				mainCanvas.alpha = 0f;
			}
			else
			{
				mainCanvas.alpha = 1f;
			}
			
			chatCanvas.GetComponent<CanvasGroup>().alpha = mainCanvas.alpha;
		}
		
		// Escape closes chat first. Otherwise it opens the pause menu only when the player can
		// interact, carries an item, is driving or riding, or is dead; when paused, it steps back
		// through the pause menu.
		if (rewiredPlayer.GetButtonDown("Escape"))
		{
			if (chatActive)
			{
				BlockPlayerChat(false);
				return;
			}
			else
			{
				if (!pauseActive)
				{
					if (CheckIfCanInteract() || weaponManager.isCarrying || drivingCar || drivingCarAsPassenger || isDead)
					{
						ActivatePauseMenu();
					}
				}
				else
				{
					pauseMenu.ReturnOrCloseMenu(false);
				}
			}
		}
		
		if (rewiredPlayer.GetButtonDown("chat"))
		{
			if (!chatActive)
			{
				BlockPlayerChat(true);
			}
		}
		
		// Everything above this gate, such as unstuck, push-to-talk and canvas hiding, still works
		// while paused or chatting, and the flashlight does not.
		if (pauseActive || chatActive || isDead || minigameActive || waitForOthers || characterController.pause)
		{
			return;
		}
		
		if (rewiredPlayer.GetButtonDown("flashlight"))
		{
			RPC_ToggleFlashlight(!flashlightOn);
		}

		
	}
	
	/// <summary>
	/// The master client saves only when saveOnQuit is set, while other clients always save with
	/// true. Any exception is logged as a warning and not rethrown.
	/// </summary>
	public void SaveOnQuit()
	{
		if (WM == null)
		{
			return;
		}
		
		try
		{
			if (WM.isMasterClient)
			{
				if (WM.saveOnQuit)
				{
					SavePlayer(false);
				}
			}
			else
			{
				SavePlayer(true);
				Debug.Log("Saved game for client on quit");
			}
		}
		catch (System.Exception ex)
		{
			Debug.LogWarning("Couldnt save on quit: "+ex.Message);
		}
	}
	
	/// <summary>
	/// Delivered to every peer, but only the instance with state authority saves and shuts down its
	/// own session, so other peers do nothing.
	/// </summary>
	[Rpc(RpcSources.All, RpcTargets.All, InvokeLocal = true)]
	public void RPC_KickMeOut()
	{
		if (HasStateAuthority)
		{
			try
			{
				SaveOnQuit();
			}
			catch (System.Exception e)
			{
				Debug.LogWarning("Failed to save before being kicked out");
				Debug.LogWarning(e.StackTrace);
			}
			
			networkManager.overwriteReason = "Kicked out";
			networkManager.Shutdown();
		}
	}
	
	/// <summary>
	/// Global audio is muted before shutdown, and a failure there is ignored so the shutdown still
	/// runs.
	/// </summary>
	public void QuitGame()
	{
		try
		{
			AudioListener.volume = 0f;
		}
		catch
		{
		}
		
		networkManager.overwriteReason = "Left game";
		networkManager.Shutdown();
	}
	
	public override void FixedUpdateNetwork()
	{
		if (HasStateAuthority)
		{
			// Heartbeat rises once every 30 ticks, which is twice a second at a 60 Hz tick rate.
			if (Runner.Tick % 30 == 0)
			{
				Heartbeat++;
			}
		}
	}

	/// <summary>
	/// A dead player is parked at y = -100 on every physics step.
	/// </summary>
	private void FixedUpdate()
	{
		if (isDead)
		{
			transform.position = new Vector3(0f, -100f, 0f);
			return;
		}
			
		//Teleport
		if (setPlayerPositionTo)
		{
			// A hard teleport re-applies the position and yaw every step while the rigidbody is
			// kinematic. Because the position is assigned just above, the exit test normally
			// passes at once, with the 1.5 s timer as an upper bound.
			setPosTimer += Time.deltaTime;
			transform.position = positionToSet;
			transform.eulerAngles = new Vector3(0f, rotationToSet.y, 0f);
			myRigidbody.isKinematic = true;
			float posDistance = Vector3.Distance(transform.position, positionToSet);
			if ((transform.position == positionToSet) || (posDistance < 0.1f) || (setPosTimer > 1.5f))
			{
				myRigidbody.isKinematic = false;
				// isKinematic was just set false, so this velocity reset always runs, clearing
				// momentum from before the teleport.
				if (!myRigidbody.isKinematic)
				{
					myRigidbody.velocity = Vector3.zero;
				}
				
				// With snapToGround, a ground probe of unlimited range places the player 0.025
				// above the hit point, and both landing types are cleared.
				if (snapToGround)
				{
					isNormalLanding = false;
					isDamagingLanding = false;
					
					GroundHit groundHit = new GroundHit();
					// groundHit is read right after this call and is not checked for a miss.
					characterMovement.ComputeGroundHit(transform.position, transform.rotation, out groundHit,
						Mathf.Infinity);
					// slightly above ground
					transform.position = groundHit.groundPoint + new Vector3(0f, 0.025f, 0f);
					
					setPlayerPositionTo = false;
					characterController.pause = false;
				}
				else
				{
					isNormalLanding = true;
					setPlayerPositionTo = false;
					characterController.pause = false;
				}
			}
		}
	}
	
	private void LateUpdate()
	{
		if (setPlayerPositionSmoothly)
		{
			// Smooth moves turn at 90 degrees/s and travel at 5 units/s, so a 3-unit move takes
			// about 0.6 s. They share setPosTimer with the hard teleport and give up after 1.5 s.
			setPosTimer += Time.deltaTime;
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(0f, rotationToSet.y, 0f), Time.deltaTime * 90f);
			transform.position = Vector3.MoveTowards(transform.position, positionToSet, Time.deltaTime * 5f);
			// When done, physics, interpolation and control are restored, velocity is zeroed and
			// the current inventory slot is re-activated.
			if (transform.position == positionToSet && transform.eulerAngles == rotationToSet || setPosTimer >= 1.5f)
			{
				isNormalLanding = true;
				setPlayerPositionSmoothly = false;
				myRigidbody.isKinematic = false;
				characterController.pause = false;
				myRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
				myRigidbody.velocity = Vector3.zero;
				inventory.ActivateCurrentSlot();
			}
		}
	}
	
	/// <summary>
	/// Each peer looks up the ladder by network id and takes its footstep clips, expecting the
	/// object to exist and carry a Ladder.
	/// </summary>
	[Rpc(RpcSources.All, RpcTargets.All)]
	public void RPC_SetClimbFootsteps(NetworkId id)
	{
		NetworkObject ladderNetObj = Runner.FindObject(id);
		climbLadderFootstep.clips = ladderNetObj.GetComponent<Ladder>().climbFootsteps;
	}
	
	/// <summary>
	/// Switches to the empty hand and hands movement over to the climb: physics, the movement
	/// component and interaction are turned off. The climb starts at whichever ladder end is
	/// nearer, and the ladder is blocked for other players.
	/// </summary>
	public void StartClimbing(Ladder ladder)
	{
		weaponManager.ActivateHand();
		characterController.crouch = false;
		characterController.pause = true;
		myRigidbody.isKinematic = true;
		myRigidbody.interpolation = RigidbodyInterpolation.None;
		characterMovement.enabled = false;
		canInteract = false;
		isClimbing = true;
		climbedLadder = ladder;
		
		RPC_SetClimbFootsteps(ladder.GetComponent<NetworkObject>().Id);
		
		climbLadderLayer = true;
		List<Transform> positions = new List<Transform>();
		positions.Add(ladder.startClimbPosition);
		positions.Add(ladder.endClimbPosition);
		Transform closestTrans = GetClosestTransform(positions.ToArray());
		currentClimbPosition = closestTrans.position;
		
		ladder.RPC_BlockUse(true);
	}

	/// <summary>
	/// Walks the player through entryPositions, using the speed and duration at the same index,
	/// with rotation lerping 1.5 times faster than position. speedPerEntry and timesPerEntry need
	/// at least as many entries as entryPositions.
	/// </summary>
	public void AnimatedEntry()
	{
		if (isAnimatedEntry)
		{
			transform.position = Vector3.Lerp(transform.position, entryPositions[currentEntryIndex].position, Time.deltaTime * speedPerEntry[currentEntryIndex]);
			transform.rotation = Quaternion.Lerp(transform.rotation, entryPositions[currentEntryIndex].rotation, Time.deltaTime * speedPerEntry[currentEntryIndex] * 1.5f);
			
			//Align camera rotation to 0
			cameraTransform.localRotation = Quaternion.Lerp(cameraTransform.localRotation, Quaternion.Euler(0f, 0f, 0f), Time.deltaTime * 5f);
			
			entryTimer += Time.deltaTime;
			// Moving to the next point is timed, because the Lerp never lands exactly on the
			// target.
			if (entryTimer >= timesPerEntry[currentEntryIndex])
			{
				entryTimer = 0f;
				currentEntryIndex += 1;
				// After the last point, the entry is turned off and the delayed crouch coroutine
				// starts.
				if (currentEntryIndex >= entryPositions.Count)
				{
					DisableAnimatedEntry();
					StartCoroutine(DelayedCrouchTrigger());
				}
			}
		}
	}
}
