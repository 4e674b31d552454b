/*
 * Drives how an NPC reacts when provoked and the helpers that reaction needs. FightOrFlight clears
 * behaviour flags through AllBoolsFalse and AllAnimatorFalse, takes score from the nearest player,
 * and then arms the NPC, sends it fleeing, or marks it surprised. Voice clips are picked locally
 * and played through Rpc methods; delay flags block repeats until VoiceDelays, called each frame,
 * counts them down. The random-point helpers supply flee destinations, areas to investigate and
 * the chain of police search points after a chase.
 */
using System.Collections.Generic;
using Fusion;
using Pathfinding;
using UnityEngine;

public partial class NPC : NetworkBehaviour
{
	[Rpc]
	public void RPC_SearchVoice(int v)
	{
		// Any clip already playing is stopped so voices do not overlap; v must be a valid index
		// into checkOutRandomVoices, since nothing checks it here.
		if (sfxSource.isPlaying)
		{
			sfxSource.Stop();
		}
		sfxSource.pitch = 1f;
		sfxSource.PlayOneShot(voiceAsset.checkOutRandomVoices[v]);
	}

	public void SetSeekerGraph(GraphMask seekerMask)
	{
		try
		{
			// The empty catch swallows any exception from this assignment, such as a missing
			// seeker, so callers never fail here.
			seeker.graphMask = seekerMask;
		}
		catch
		{
		}
	}

	public void AllBoolsFalse(bool reEnableAI = true)
	{
		if (reEnableAI)
		{
			AI.enabled = true;
		}
		// This must be read before sleeping is cleared below; an NPC that was asleep but not
		// knocked down ends the reset with sitUp set.
		bool wasSleeping = false;
		if (sleeping && !knockedDown)
		{
			wasSleeping = true;
		}
		SetSeekerGraph(normalMask);
		lookAtHeadWeight = 1f;
		grounderIKWeight = 1f;
		reachedEndTimer = 0f;
		runAtPlayerTimer = 0f;
		reachedEndTimer = 0f;
		reachedEnd = false;
		moveToDestination = false;
		atDestination = false;
		sitting = false;
		sitDownToSleep = false;
		sitUp = false;
		sitTimer = 0f;
		sleeping = false;
		opening = false;
		isOnSidewalk = false;
		returnHomeFromSidewalk = false;
		surprised = false;
		runAway = false;
		checkOut = false;
		runAtPlayer = false;
		meleeAttack = false;
		attackTime = 0f;
		isDodging = false;
		dodgeTimer = 0f;
		criticalHit = false;
		knockedDown = false;
		critTimer = 0f;
		wakingUp = false;
		shootTaser = false;
		returnPolice = false;
		AI.endReachedDistance = 1f;
		universalStateTimer = 0f;
		if (wasSleeping)
		{
			sitUp = true;
		}
	}

	public void Dodge()
	{
		if (nearestPlayer == null)
		{
			return;
		}
		// The NPC cannot start a dodge during the middle of its own melee swing, when attackTime
		// is between 0.2 and 0.85.
		if (canDodge && !dodgeCooldown)
		{
			if (attackTime < 0.2f || !meleeAttack || attackTime > 0.85f)
			{
				if (!isDodging && !criticalHit && distanceToPlayer < 3f && nearestPlayer.weaponManager.attacking && nearestPlayer.weaponManager.attackTimer > 0.1f && nearestPlayer.weaponManager.attackTimeCounter > 0.15f && seePlayerTimer > 0.5f)
				{
					backSensor.Length = 2f;
					backSensor.Pulse();
					// A blocked space behind the NPC cancels the attempt without starting any
					// cooldown, so it is tried again on the next call.
					if (backSensor.IsObstructed)
					{
						return;
					}
					dodgeCooldown = true;
					dodgeCooldownTimer = 1f;
					// Range(0, 100) gives an integer from 0 to 99. With dodgeChance 30, the values
					// 0 to 30 pass, a 31% chance. A failed roll keeps the 1 s cooldown, and a
					// success raises it to 3 s.
					if (UnityEngine.Random.Range(0, 100) <= dodgeChance)
					{
						dodgeCooldownTimer = 3f;
						AllBoolsFalse();
						AllAnimatorFalse();
						dodgeTimer = 0f;
						isDodging = true;
					}
				}
			}
		}
	}

	public void LookAtPosition(Vector3 pos)
	{
		// The target is flattened to the NPC's own height, so the NPC only turns about the
		// vertical axis. A near-zero direction is skipped because LookRotation has no defined
		// result for a zero vector.
		Vector3 direction = new Vector3(pos.x, base.transform.position.y, pos.z) - base.transform.position;
		if (direction.sqrMagnitude < 0.001f)
		{
			return;
		}
		AI.enableRotation = false;
		lookAtTimer = 0f;
		Quaternion targetRotation = Quaternion.LookRotation(direction);
		// Each frame covers 10 × deltaTime of the remaining angle, about 17% at 60 fps, so the
		// turn eases in.
		base.transform.rotation = Quaternion.Slerp(base.transform.rotation, targetRotation, 10f * Time.deltaTime);
	}

	public void FightOrFlight(bool skipSurprise = false)
	{
		checkOutTimer = 0f;
		AllAnimatorFalse();
		AllBoolsFalse();
		currentAnger = maxAnger;
		lostPlayerTimer = 0f;
		if (assignedPosession != null)
		{
			assignedPosession.IncreaseSecurity();
		}
		if (nearestPlayer != null && (bool)PVP_Scoreboard.Instance && !reduceScoreDelay)
		{
			reduceScoreDelay = true;
			scoreDelayTimer = 5f;
			// The deduction is a quarter of the player's current score, rounded: a score of 100
			// loses 25. reduceScoreDelay blocks further deductions while it stays set.
			PVP_Scoreboard.Instance.RPC_AddScore(nearestPlayer.GetComponent<NetworkObject>().Id, -Mathf.RoundToInt(PVP_Scoreboard.Instance.GetMyScore(nearestPlayer) * 0.25f));
		}
		if (hasWeapon)
		{
			ActivateWeapon();
		}
		else if (skipSurprise)
		{
			RunAway();
			AlertOtherTenants();
			PlayScaredVoice();
		}
		else
		{
			surprised = true;
			AlertOtherTenants();
			PlayScaredVoice();
		}
	}

	public void PlayScaredVoice()
	{
		if (!scaredDelay)
		{
			scaredDelay = true;
			scaredDelayTimer = 0f;
			if (voiceAsset.scaredVoices.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, voiceAsset.scaredVoices.Count);
				// The index is chosen on this side and passed in the Rpc, so the same clip index
				// is played wherever the call runs. VoiceDelays clears scaredDelay after 30 s.
				RPC_ScaredVoice(index);
			}
		}
	}

	public void PlayChaseVoice()
	{
		if (!chasePlayerDelay)
		{
			chasePlayerDelay = true;
			chasePlayerDelayTimer = 0f;
			if (voiceAsset.beginChaseVoices.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, voiceAsset.beginChaseVoices.Count);
				RPC_ChaseVoice(index);
			}
		}
	}

	[Rpc]
	public void RPC_ChaseVoice(int v)
	{
		if (sfxSource.isPlaying)
		{
			sfxSource.Stop();
		}
		sfxSource.PlayOneShot(voiceAsset.beginChaseVoices[v]);
	}

	[Rpc]
	public void RPC_ScaredVoice(int v)
	{
		if (sfxSource.isPlaying)
		{
			sfxSource.Stop();
		}
		sfxSource.PlayOneShot(voiceAsset.scaredVoices[v]);
	}

	public void RunAway()
	{
		// The destination is chosen before the reset and lies at least 7.5 units away, within a
		// radius of 15.
		currentDest = PickRandomPoint(base.transform.position, 15f, 7.5f);
		AllBoolsFalse();
		AllAnimatorFalse();
		WM.RPC_MessageFromNPC(messageOnRunAway);
		runAway = true;
	}

	/// <summary>
	/// Turns the hitboxes back on and resets perception, anger and the attack penalty, then leaves
	/// the NPC in the wakingUp state.
	/// </summary>
	public void WakeUp()
	{
		AllBoolsFalse();
		AllAnimatorFalse();
		RPC_SetHitboxes(onOrOff: true);
		seesPlayer = false;
		seePlayerTimer = 0f;
		seesDrone = false;
		hearsPlayer = false;
		hearingTimer = 0f;
		calledBackup = false;
		currentAnger = maxAnger;
		wakingUp = true;
		penaltyForAttacking = false;
	}

	[Rpc]
	public void RPC_SetHitboxes(bool onOrOff)
	{
		// GetComponentsInChildren is called without includeInactive, so only active hitbox
		// children have their layer changed.
		foreach (NPC_Hitbox hitbox in GetComponentsInChildren<NPC_Hitbox>())
		{
			if (!onOrOff)
			{
				hitbox.gameObject.layer = 20;
			}
			else
			{
				hitbox.gameObject.layer = 16;
			}
		}
	}

	public void IncreaseAnger(float power)
	{
		// Growth scales with frame time. For example, power 20, deltaTime 0.02 and multiplier 1
		// add 0.4 anger; while the NPC is awake they also add 0.2 to angerOverTime and 0.1 to
		// disturbance.
		currentAnger += power * Time.deltaTime * angerGrowMultiplier;
		if (!sleeping)
		{
			angerOverTime += power * Time.deltaTime * angerGrowMultiplier * 0.5f;
			disturbance += power * Time.deltaTime * angerGrowMultiplier * 0.25f;
		}
		if (currentAnger > maxAnger)
		{
			currentAnger = maxAnger;
		}
		if (angerOverTime > 100f)
		{
			angerOverTime = 100f;
		}
		// disturbance is capped just above the call-cops threshold, at 1.05 times
		// disturbanceToCallCops.
		if (disturbance > disturbanceToCallCops * 1.05f)
		{
			disturbance = disturbanceToCallCops * 1.05f;
		}
		isAngerCooldown = true;
		angerCooldownTimer = angerCooldownTime;
	}

	public Vector3 PickRandomPointWithOrigin(float radius, Vector3 origin)
	{
		// Flattening a point from inside a sphere gives a horizontal offset of at most radius,
		// weighted toward the centre.
		Vector3 point = UnityEngine.Random.insideUnitSphere * radius;
		point.y = 0f;
		point += origin;
		return point;
	}

	public Vector3 PickDirectionalPointTowardsPlayer(float radius, Vector3 lastSeenPosition, Transform playerTransform, float maxAngle)
	{
		Vector3 direction = playerTransform.position - lastSeenPosition;
		direction.y = 0f;
		// If the player stands exactly at lastSeenPosition, Normalize yields zero and the method
		// returns lastSeenPosition itself.
		direction.Normalize();
		float angleLimit = UnityEngine.Random.Range(45f, maxAngle);
		float angle = UnityEngine.Random.Range(0f - angleLimit, angleLimit);
		Vector3 rotatedDirection = Quaternion.Euler(0f, angle, 0f) * direction;
		float distance = UnityEngine.Random.Range(radius * 0.5f, radius);
		return lastSeenPosition + rotatedDirection * distance;
	}

	private Vector3 PickDirectionalPointUnique(float radius, Vector3 origin, Transform player, ICollection<Vector3> existing, float minSeparation = 7.5f, float maxAngle = 70f, int maxTries = 30)
	{
		for (int i = 0; i < maxTries; i++)
		{
			Vector3 candidate = PickDirectionalPointTowardsPlayer(radius, origin, player, maxAngle);
			bool tooClose = false;
			foreach (Vector3 existingPoint in existing)
			{
				// Squared distances are compared, so the 7.5 default rejects candidates closer
				// than 56.25 squared units to any existing point.
				if (Vector3.SqrMagnitude(existingPoint - candidate) < minSeparation * minSeparation)
				{
					tooClose = true;
					break;
				}
			}
			if (!tooClose)
			{
				return candidate;
			}
		}
		// When every try fails, the fallback ignores origin and separation and picks any point
		// within 25 of the manager's last seen position.
		return PickRandomPointWithOrigin(25f, policeManager.lastSeenPosition);
	}

	private Vector3 PickRandomPoint(Vector3 origin, float radius, float minDistance = 0f, int maxAttempts = 20)
	{
		Vector3 point = origin;
		int attempts = 0;
		do
		{
			point = UnityEngine.Random.insideUnitSphere * radius;
			point.y = 0f;
			point += origin;
			attempts++;
			// The check runs before the loop condition, so the last attempt is replaced by a point
			// exactly minDistance away without being tested. With minDistance 0, the first
			// candidate is always accepted.
			if (attempts >= maxAttempts)
			{
				Vector3 direction = UnityEngine.Random.onUnitSphere;
				direction.y = 0f;
				direction = direction.normalized;
				point = origin + direction * minDistance;
				break;
			}
		}
		while (Vector3.Distance(origin, point) < minDistance);
		return point;
	}

	public float GetCurrentAnimatorTime(Animator targetAnim, int layer = 0)
	{
		float normalizedTime = targetAnim.GetCurrentAnimatorStateInfo(layer).normalizedTime;
		// The modulo keeps only progress within the current loop: a normalizedTime of 2.3 returns
		// 0.3.
		return normalizedTime % 1f;
	}

	public void CallBackup()
	{
		if (!calledBackup && !isTiedUp && !policeManager.calledBackup && (isPolice || isWanderingPolice))
		{
			// This flag is set even when the wanted-level cap blocks the call, so this NPC never
			// retries. At chase level 2 with a cap of 3, the call goes through; at level 3 it is
			// blocked.
			calledBackup = true;
			if (WM.policeManager.currentChaseLevel + 1 <= WM.difficultyManager.GetCurrentPreset().maxWantedLevel)
			{
				WM.RPC_SendMessageToNearbyPlayers(30f, base.transform.position, "policeman called backup", "bad", false);
				policeManager.calledBackup = true;
				policeManager.PoliceCalled(1);
			}
		}
	}

	public void DrainStamina(float power)
	{
		// Subtraction happens only while stamina is positive, so one step can leave it slightly
		// below zero. Each call restarts the 1.5 s cooldown.
		if (currentStamina > 0f)
		{
			currentStamina -= Time.deltaTime * power;
		}
		if (currentStamina <= 1f)
		{
			staminaDrainedCooldown = true;
		}
		staminaCooldown = true;
		staminaCooldownTimer = 1.5f;
	}

	public void PoliceReturn(bool _ignoreEverything = false)
	{
		AllBoolsFalse();
		AllAnimatorFalse();
		ignoreEverything = _ignoreEverything;
		// assignedPoliceCar must be set, or this line throws.
		returnPositionCop = assignedPoliceCar.policemanSpawnPosition.position;
		returnPolice = true;
	}

	public void AfterWakingUp()
	{
		calledCops = false;
		callingCops = false;
		callingCopsTimer = 0f;
		if (sawPlayerBeforeKnockdown && !hasWeapon)
		{
			// An unarmed NPC that saw the player skips surprise and flees at once. Otherwise it
			// investigates a point within 5 units.
			FightOrFlight(skipSurprise: true);
		}
		else
		{
			CheckOutArea(PickRandomPoint(base.transform.position, 5f));
		}
		sawPlayerBeforeKnockdown = false;
	}

	public void VoiceDelays()
	{
		if (startledDelay)
		{
			startledDelayTimer += Time.deltaTime;
			if (startledDelayTimer > 10f)
			{
				startledDelay = false;
				startledDelayTimer = 0f;
			}
		}
		if (scaredDelay)
		{
			scaredDelayTimer += Time.deltaTime;
			if (scaredDelayTimer > 30f)
			{
				scaredDelay = false;
				scaredDelayTimer = 0f;
			}
		}
		if (chasePlayerDelay)
		{
			chasePlayerDelayTimer += Time.deltaTime;
			if (chasePlayerDelayTimer > 15f)
			{
				chasePlayerDelay = false;
				chasePlayerDelayTimer = 0f;
			}
		}
	}

	public void AddPoliceCheckPointsAfterChase()
	{
		try
		{
			if (pointsToCheckPolice != null)
			{
				pointsToCheckPolice.Clear();
			}
			policeCheckAmount = WM.difficultyManager.GetPoliceCheckAmount();
			for (int i = 0; i < policeCheckAmount; i++)
			{
				if (nearestPlayer != null && !nearestPlayer.isDead)
				{
					// Each point grows from the previous one, or from the last seen position for
					// the first, so the search forms a chain drifting toward the player. Points
					// fall within 20 units, stay 7.5 apart and turn at most 50 degrees.
					Vector3 origin = (pointsToCheckPolice.Count <= 0) ? policeManager.lastSeenPosition : pointsToCheckPolice[pointsToCheckPolice.Count - 1];
					pointsToCheckPolice.Add(PickDirectionalPointUnique(20f, origin, nearestPlayer.transform, pointsToCheckPolice, 7.5f, 50f));
				}
				else
				{
					// With no living nearest player, points are scattered randomly within 20 units
					// of the last seen position. Any exception ends the loop silently and keeps
					// the points already added.
					pointsToCheckPolice.Add(PickRandomPointWithOrigin(20f, policeManager.lastSeenPosition));
				}
			}
		}
		catch
		{
		}
	}
}
