using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using I2.Loc;
using Pathfinding;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class FPP_Player : NetworkBehaviour {
	/// <summary>
	/// Hands control back after an animated entry: physics, ground detection and input come back
	/// first, and the collider and flag are set last.
	/// </summary>
	public void DisableAnimatedEntry() {
		myRigidbody.isKinematic = false;
		myRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		characterMovement.EnableGroundDetection();
		characterController.pause = false;
		entryTimer = 0;
		currentEntryIndex = 0;
		inventory.ActivateCurrentSlot();
		InteractDelay(0.25f);
		playerCollider.enabled = true;
		isAnimatedEntry = false;
	}
	//medkit
	public void Heal(float amount) {
		// Damage counts up from zero, so healing lowers it and is clamped so it never goes
		// negative; the sound plays even when nothing was healed.
		damage -= amount;

		if (damage < 0) {
			damage = 0;
		}

		RPC_HealSound();
	}

	public IEnumerator DelayedCrouchTrigger(){
		//wait until landed
		yield return new WaitForEndOfFrame();
		// The first yield always waits at least one frame before the grounded check; if the player
		// never lands, the coroutine keeps waiting and the crouch is never restored.
		while(!characterController.isGrounded){
			yield return new WaitForEndOfFrame();
		}
		characterController.crouch = wasCrouchedBefore;
		yield break;
	}
	
	public float maxDamage = 75f;
	public float minDamageRegen = 75f;
	public float regenerationSpeed = 5f;
	[Header("Stamina")] 
	public float currentStamina = 100;
	public float maxStamina = 100;
	public float staminaRunMulti = 1;
	public float staminaAttackMulti = 1;
	[Header("Interaction")]
	public bool canInteract = true;
	public float entrySpeed = 10f;
	public float dodgeCooldownTime = 1.50f;
	public bool makeNoiseWhileCarrying = true;

	[Header("TPP Layers")]
	public int meleeAttackLayer = 3;
	public int pullOutWeaponLayer = 4;
	public int gotHitLayer = 8;
	public int holdLootLayer = 6;
	public int carryHeavyLayer = 7;
	public int tpp_HoldHandLayer = 1;
	public int tpp_DoSomethingLayer = 9;
	public int tpp_FullArmLayer = 2;
	public int tpp_PickUpLayer = 5;
	public int tpp_openDoorLayer = 8;
	public int tpp_rifleLayer = 11;
	public int tpp_gamePadLayer = 12;
	public int tpp_binocularsLayer = 13;
	public int tpp_customLayer = 10;

	public float foV_Multiplier = 1;
	public float foV_lerpSpeed = 5f;
	public float heavyFallMinVelocity = -8f;

	[SerializeField] private float maxDistance = 1f; // Max search radius

	private void Unstucking(){
		if(!unstuckingActive){
			return;
		}

		//count up unstuck timer
		unstuckTimer += Time.deltaTime; 
		
		//if current position is far from stuck position, stop the operation
		var distance = Vector3.Distance(transform.position, stuckPosition);
		// Moving more than maxDistance (1 by default) from where the request started, dying or a
		// failed round all cancel the request.
		if(distance > maxDistance || isDead || WM.allDeadFailure || WM.quotaFailed){
			unstuckingActive = false;
			unstuckTimer = 0;
			//show message that the operation has been cancelled
			ShowMessage(LocalizationManager.GetTranslation("unstuck operation cancelled", true), 3f, "bad");
			return;
		}
		
		//if after 5 seconds the player is still at the stuck position, move them to the nearest free position
		if(unstuckTimer >= 5){
			unstuckTimer = 0;
			unstuckingActive = false;
			UnstuckPlayer();
		}
	}

	private void UnstuckPlayer(){
		//if the scene is playerhideout, run special code
		if(SceneManager.GetActiveScene().name == "PlayerHideout"){
			// In the hideout the player is sent to the first player spawn of the current spawn
			// point, not to a navmesh search result.
			SetPlayerPosition(WM.spawnPoints[WM.spawnPointIndex].playerSpawns[0].position, WM.spawnPoints[WM.spawnPointIndex].playerSpawns[0].eulerAngles, true);
		}else{
			// Call function to get nearest free position
			var nearestFreePosition = FindNearestFreePosition(stuckPosition, 3f, 99f);
			SetPlayerPosition(nearestFreePosition, transform.eulerAngles, false);
		}
		Debug.Log("Player has been unstuck!");
		//show message that the operation has been completed
		ShowMessage(LocalizationManager.GetTranslation("rescue operation completed", true), 3f, "good");
	}

	/// <summary>
	/// Returns the first walkable node found, ring by ring outward, that lies at least minDistance
	/// from stuckPosition; otherwise returns stuckPosition itself. The maxDistance parameter hides
	/// the serialized field.
	/// </summary>
	public Vector3 FindNearestFreePosition(Vector3 stuckPosition, float minDistance = 2f, float maxDistance = 5f, float stepSize = 0.5f){
		var recastGraph = AstarPath.active.data.recastGraph;

		if (recastGraph == null){
			Debug.LogError("No Recast Graph found in AstarPath!");
			return stuckPosition; // If no Recast Graph, return original position
		}

		// Create a constraint that allows any walkable node
		NNConstraint nnConstraint = NNConstraint.Walkable;

		// Search in expanding circles around the stuck position
		for (var radius = stepSize; radius <= maxDistance; radius += stepSize)
		{ // Expanding search
			// Keeps sample spacing along each ring close to stepSize, e.g. radius 3 and step 0.5
			// gives ceil(2π·3/0.5) = ceil(37.7) = 38 samples.
			var checkCount = Mathf.CeilToInt(2 * Mathf.PI * radius / stepSize); // More checks as radius increases

			for (var i = 0; i < checkCount; i++)
			{
				var angle = (float)i / checkCount * 2 * Mathf.PI;
				var offset = new Vector3(Mathf.Cos(angle) * radius, 0, Mathf.Sin(angle) * radius);
				var potentialPosition = stuckPosition + offset;

				// Get the closest node to this position
				var node = recastGraph.GetNearest(potentialPosition, nnConstraint).node;

				if (node != null && node.Walkable)
				{
					var nodePosition = (Vector3)node.position;

					// Ensure the free position is at least minDistance away from the stuck position
					if (Vector3.Distance(nodePosition, stuckPosition) >= minDistance)
					{
						return nodePosition;
					}
				}
			}
		}

		Debug.LogWarning("Could not find a free position within maxDistance that is at least minDistance away!");
		return stuckPosition; // If no valid free position is found, return the stuck position
	}

	public void HeadRotation(){
		//lerp the camera rotation
		if(float.IsNaN(cameraRotationX)){
			return;
		}
		
		cameraTransform.localRotation = Quaternion.Lerp(cameraTransform.localRotation, Quaternion.Euler(cameraRotationX, 0, 0), Time.deltaTime * 25);
	}
	
	//stamina mechanic. this is the center point of all stamina regeneration and falloff controls!
	public void StaminaControl(){
		if (running) {
			// Running only costs stamina while chased or under police pursuit; carrying while
			// running drains again, so both together drain 20.
			if ((WM.policeManager != null && WM.policeManager.currentChaseLevel > 0) || isChased) {
				DrainStamina(10f);
			}
		}
		//if the player is running and carrying an object
		if (running && weaponManager.isCarrying){
			DrainStamina(10f);
		}
		
		//if stamina is zero or lower, charge the penalty timer!
		if(currentStamina < 0){
			currentStamina = 0;
			staminaCooldown = true;
		}

		if(staminaRegenDelay){
			// The regen delay does not count down while airborne unless landing.
			if(!inAir || landing){
				staminaRegenTimer -= Time.deltaTime;
			}
			if(staminaRegenTimer <= 0){
				staminaRegenTimer = 0;
				staminaRegenDelay = false;
			}
		}

		if(tiredBreatheAudio.volume > 0.02f && !tiredBreatheAudio.isPlaying){
			tiredBreatheAudio.Play();
		}else if(tiredBreatheAudio.volume < 0.02f && tiredBreatheAudio.isPlaying){
			tiredBreatheAudio.Stop();
		}
		// The breathing fades toward 0.2 while tired (cooldown or under 25 stamina); Play and Stop
		// switch around volume 0.02.
		if(staminaCooldown || currentStamina < 25){
			tiredBreatheAudio.volume = Mathf.Lerp(tiredBreatheAudio.volume, 0.2f, Time.deltaTime / 2.5f);
		}else{
			tiredBreatheAudio.volume = Mathf.Lerp(tiredBreatheAudio.volume, 0, Time.deltaTime / 2.5f);
		}

		//if stamina cooldown is activated, cut off ability to move faster and penalize others
		if(staminaCooldown){
			staminaAttackMulti = 0.85f;
			staminaRunMulti = 0.8f;
			canJump = false;

			//release from cooldown, once stamina is above 50%
			if(currentStamina >= maxStamina * 0.5f){
				staminaCooldown = false;
			}
		}else{
			canJump = true;
			staminaRunMulti = 1f;
			staminaAttackMulti = 1f;
		}
		
		//if there is no stamina regen delay, regen stamina
		if(!staminaRegenDelay){
			// Base regen is 30 per second, 37.5 when standing still; the cooldown halves it to 15
			// or 18.75, so 0 to 50 takes about 3.3 s at 15. The check runs before adding, so
			// stamina can overshoot maxStamina by one frame's gain.
			var multi = 30f;
			//if velocity is too low, regen slightly faster
			if(myRigidbody.velocity.magnitude <= 0f){
				multi *= 1.25f;
			}

			if(staminaCooldown){
				multi *= 0.5f;
			}
			
			if(currentStamina < maxStamina){
				currentStamina += Time.deltaTime * multi;
			}
		}
	}

	private void Update(){
		if(!spawnedAndReady){
			return;	
		}
		
		//local animations. no ownership needed!
		//Animations
		CharacterAnimations();

		// Non-authority copies only update display, highlight, head rotation, collider re-enable
		// and noise smoothing.
		if(!HasStateAuthority){
			if(WM && WM.isReadyToPlay()){
				PlayerNickDisplay();
				CheckHighlight();
				HeadRotation();
			}
			
			if(reenableCollider){
				reenableColliderTimer -= Time.deltaTime;
				if(reenableColliderTimer <= 0f){
					reenableCollider = false;
					//do not reenable collider if driving a car!
					if(!drivingCar && !drivingCarAsPassenger){
						playerCollider.enabled = true;
					}
				}
			}

			noisePowerLerp = Mathf.Lerp(noisePowerLerp, noisePower, Time.deltaTime * 25f);
		}else{
			//run inputs
			PlayerInput();
			
			//used for player movement rotation thingies!
			CheckMovementDirection();
			
			if(!waitForOthers && !WM.loadingScene){
				playtime += Time.deltaTime; //playtime check
			}

			// This return, and the ladder returns below, also skip the name sync at the end of
			// Update.
			if(!initializedManagers || isDead){
				return;
			}
			
			//used for player and loot related things that arent specific to another player
			Interaction(); //check for interaction
			CheckFoV(); //check fov multi
			PlayerHealth(); //damage regeneration stuff
			Unstucking(); //automatically unstuck players stuck, without input
			UI(); //UI elements check
			AnimatedEntry(); //start a small animation to make it look like they climb on the ground
			CheckDetectionDistance(); //block ability to see players for longer
			CheckNoiseRange(); //control noise range of player
			StaminaControl(); //control stamina generation and regen
			LedgeClimbing(); //ledge climb controls
			CheckIllegal(); //check if doing illegal stuff

			// Time is frozen only when this is the only active player; otherwise pausing leaves
			// the shared game running.
			if(pauseActive){
				if(Runner.ActivePlayers.Count() <= 1){
					Time.timeScale = 0;
				}else{
					Time.timeScale = 1;
				}
			}else{
				Time.timeScale = 1;
			}
			
			if(sailingSeas){
				randomDeathTimer -= Time.deltaTime;
				if(randomDeathTimer <= 0f){
					sailingSeas = false;
					RPC_DealDamage(9999f);
					WM.RPC_SpawnChatMessage("DEV", "BUY THE GAME PLS... I NEED MONEY TO FEED MY CAT.", "");
				}
			}
			
			if(damageDelay){
				damageDelayTimer -= Time.deltaTime;
				if(damageDelayTimer <= 0f){
					damageDelayTimer = 0f;
					damageDelay = false;
				}
			}

			rigidVelocity = myRigidbody.velocity.magnitude;

			//if the audio listener is lower than 1, increase it
			if(AudioListener.volume < 1 && !characterController.pause && !pauseActive && !WM.loadingScene){
				AudioListener.volume = Mathf.MoveTowards(AudioListener.volume, 1f, Time.deltaTime * 2f);
			}

			if(currentLevel != skillManager.currentLevel){
				currentLevel = skillManager.currentLevel;
			}

			if(isDodging){
				//slightly reduce movespeed while dodging if doing stamina penalty
				var multi = 1f;
				if(staminaCooldown){
					multi = 0.75f;
				}
				// The impulse scales with deltaTime over a 0.25 s dodge, so the total push stays
				// about the same at any frame rate.
				characterMovement.ApplyImpulse(dodgeDirection * Time.deltaTime * 90f * multi);
				dodgeTimer += Time.deltaTime;
				if(dodgeTimer >  0.25f){
					dodgeTimer = 0;
					isDodging = false;
				}
			}
			
			if(isClimbing){
				//prevent climbing if the ladder is null
				if(climbedLadder == null){
					StopClimbing(transform.position);
					return;
				}
				
				var targetDirection = (climbedLadder.lookAt.position - transform.position);
				targetDirection.y = 0;
				
				var rotation = Quaternion.LookRotation(targetDirection, Vector3.up);
				
				
				transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 15f);
				transform.position = Vector3.Lerp(transform.position, currentClimbPosition, Time.deltaTime * 15f);
				cameraTransform.transform.localRotation = Quaternion.Lerp(cameraTransform.localRotation, Quaternion.Euler(0, 0, 0), Time.deltaTime * 10f);
				
				//move the player upwards with the "Movement Forward" axis
				if(rewiredPlayer.GetAxisRaw("Movement forward") >= 0.5f){
					climbSpeed = 1f;
					currentClimbPosition = Vector3.MoveTowards(currentClimbPosition, climbedLadder.endClimbPosition.position, Time.deltaTime * 1.25f);
					// A squared distance of 0.0009 means within 0.03 m of the ladder end.
					if((currentClimbPosition - climbedLadder.endClimbPosition.position).sqrMagnitude <= 0.0009f){
						StopClimbing(climbedLadder.fullyClimbPos.position);
						return;
					}
				}else if(rewiredPlayer.GetAxisRaw("Movement forward") <= -0.5f){
					climbSpeed = -1f;
					currentClimbPosition = Vector3.MoveTowards(currentClimbPosition, climbedLadder.startClimbPosition.position, Time.deltaTime * 1.25f);
					if((currentClimbPosition - climbedLadder.startClimbPosition.position).sqrMagnitude <= 0.0009f){
						StopClimbing(climbedLadder.startClimbPosition.position);
						return;
					}
				}else{
					climbSpeed = 0f;
				}
				
				//if player presses "Interact", stop climbing
				if(rewiredPlayer.GetButtonDown("Interact") && canInteract){
					StopClimbing(currentClimbPosition);
				}
			}
			
			//CHECK INVISIBILITY. IF INVISIBLE, COUNT DOWN UNTIL DISABLING IT
			if(isInvisible){
				invisibilityTimer -= Time.deltaTime;
				if(invisibilityTimer <= 0f){
					RPC_ActivateInvisibility(false, 60f);
				}
			}

			// These flags expire 0.25 s (chase 0.5 s) after being set unless something sets them
			// again.
			if(isSeenBySomething){
				seenBySmthTimer += Time.deltaTime;
				if(seenBySmthTimer > 0.25f){
					seenBySmthTimer = 0;
					isSeenBySomething = false;
				}
			}

			if(isHeardBySomething){
				heardBySmthTimer += Time.deltaTime;
				if(heardBySmthTimer > 0.25f){
					heardBySmthTimer = 0;
					isHeardBySomething = false;
				}
			}

			if(isChased){
				chasedTimer += Time.deltaTime;
				if(chasedTimer > 0.50f){
					chasedTimer = 0;
					isChased = false;
				}
			}

			cameraRotationX = cameraTransform.localEulerAngles.x;
			moveDirection = characterController.moveDirection;

			if(weaponManager.pickingUp){
				mouseLook.lookIntensity = 0.8f;
			}else{
				mouseLook.lookIntensity = 1f;
			}

			//ground and roof checks!
			groundCheckTimer += Time.deltaTime;
			// Ground tag and roof checks run four times a second instead of every frame.
			if(groundCheckTimer >= 0.25f){
				groundCheckTimer = 0f;
				CheckCurrentGroundTag();
				roofSensor.Pulse();
				isInside = roofSensor.Detections.Count > 0;
				// Only the nearest roof detection's tag decides whether there is a ceiling.
				ceilingDetected = isInside && roofSensor.GetNearestDetection().gameObject.tag == "Ceiling";
			}
		
			//check for isInside so the nature audio can be lower
			if(isInside){
				// The nature mixer group is lowered by 15 dB indoors.
				currentNatureVolume = -15;
			}else{
				currentNatureVolume = 0;
			}

			//lerp the nature volume
			natureVolumeLerp = Mathf.Lerp(natureVolumeLerp, currentNatureVolume, Time.deltaTime * 5f);
			mainMixer.SetFloat("NatureVol", natureVolumeLerp);
		}

		// Runs on every copy so the object name follows the nickname; comparing first avoids
		// renaming every frame.
		if(transform.name != nickname){
			transform.name = nickname;
		}
	}

	public void CheckIllegal(){
		doingIllegalStuff = minigameActive;
	}

	public void CheckHighlight() {
		checkHighlightTimer += Time.deltaTime;
		// Highlight settings are re-read once a second.
		if (!(checkHighlightTimer >= 1)) {
			return;
		}

		checkHighlightTimer = 0;
		playerHighlight.enabled = WM.gameSettings.gameSettingsData.highlightPlayers && !WM.summaryActive && !WM.allDeadFailure;
	}
}
