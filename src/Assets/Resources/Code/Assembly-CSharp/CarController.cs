/*
 * Runs a networked car under Fusion. Start makes the exit and roof sensors ignore the car's own
 * colliders and arms a once-per-second load check, and Update waits on that check before doing
 * anything else. Once ready, every peer runs the key check, impact cooldown, alarm honking and
 * lights, while only the state authority tracks speed, roof cover, fuel burn and kinematic
 * sleeping. RPCs carry changes between peers: some go to the authority to flip lock, alarm and
 * ignition flags, and the rest play sounds on each peer while letting the authority change damage
 * and fuel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using I2.Loc;
using Micosmo.SensorToolkit;
using UnityEngine;

public partial class CarController : NetworkBehaviour
{
	private void Start()
	{
		this.ready = false;
		this.rigid = base.GetComponent<Rigidbody>();
		Collider[] componentsInChildren = base.GetComponentsInChildren<Collider>();
		// Exit sensors ignore every collider on the car, so GetExitTransform does not count the
		// car's own body as blocking an exit.
		foreach (RangeSensor rangeSensor in this.exitPositions)
		{
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				rangeSensor.IgnoreList.Add(componentsInChildren[i].gameObject);
			}
		}
		foreach (Collider collider in componentsInChildren)
		{
			this.roofSensor.IgnoreList.Add(collider.gameObject);
		}
		// Readiness is deferred until Update sees the world loaded and all players spawned.
		this.checkIfLoaded = true;
	}

	public void SpawnStolenSensor()
	{
		// The flag is set before the difficulty check, so a preset with alerts off means later
		// calls never spawn the sensor.
		if (this.spawnedStolenSensor)
		{
			return;
		}
		this.spawnedStolenSensor = true;
		if (this.stolenSensorObj != null)
		{
			if (WorldManager.Instance.difficultyManager.GetCurrentPreset().stolenItemsAlertNPCs)
			{
				base.Runner.Spawn(this.stolenSensorObj, base.transform.position, base.transform.rotation, null, null, default(NetworkSpawnFlags));
			}
		}
	}

	public bool IsCarFlipped(float angleThreshold = 90f)
	{
		// With the default threshold, a car lying exactly on its side at 90 degrees is not
		// flipped; it must tilt past 90.
		return Vector3.Angle(base.transform.up, Vector3.up) > angleThreshold;
	}

	[Rpc(RpcSources.All, RpcTargets.StateAuthority)]
	public void RPC_TriggerAlarm()
	{
		if (this.hasAlarm)
		{
			// Clearing hasAlarm first makes the alarm fire only once, and RPC_Alarm then starts
			// honking on every peer.
			this.hasAlarm = false;
			base.Runner.Spawn(this.alarmAlertNPCs, base.transform.position, Quaternion.identity, null, null, default(NetworkSpawnFlags));
			this.RPC_Alarm();
		}
	}

	[Rpc]
	public void RPC_Alarm()
	{
		this.alarmTriggered = true;
		// Update ticks this down once past each 0.3 s step, flashing lights 24 times and stopping
		// on the 25th, about 7.5 s in all.
		this.honksAmount = 25;
		this.honkTimer = 0f;
		this.alarmSound.Play();
	}

	[Rpc]
	public void RPC_SetKinematic(bool set)
	{
		if (this.rigid == null)
		{
			return;
		}
		this.rigid.isKinematic = set;
		// Interpolation is turned off while kinematic and restored when the body is dynamic again.
		if (set)
		{
			this.rigid.interpolation = RigidbodyInterpolation.None;
			return;
		}
		this.rigid.interpolation = RigidbodyInterpolation.Interpolate;
	}

	[Rpc]
	public void RPC_DoorSound()
	{
		if (this.sfx != null && this.doorClip != null)
		{
			this.sfx.PlayOneShot(this.doorClip);
		}
	}

	[Rpc]
	public void RPC_Repair(float repair)
	{
		if (this.sfx != null && this.repairClip != null)
		{
			this.sfx.PlayOneShot(this.repairClip, 0.75f);
		}
		// Every peer hears the clip, but only the authority lowers damage, and damage stops at
		// zero.
		if (base.HasStateAuthority)
		{
			this.carDamage -= repair;
			if (this.carDamage < 0f)
			{
				this.carDamage = 0f;
			}
		}
	}

	[Rpc]
	public void RPC_Refuel(float fuel)
	{
		if (this.sfx != null && this.refuelClip != null)
		{
			this.sfx.PlayOneShot(this.refuelClip);
		}
		if (base.HasStateAuthority)
		{
			this.fuelLeft += fuel;
			// Fuel is capped at 100; for example, 80 plus 30 gives 100.
			if (this.fuelLeft > 100f)
			{
				this.fuelLeft = 100f;
			}
		}
	}

	[Rpc(RpcSources.All, RpcTargets.StateAuthority)]
	public void RPC_Unlock(bool triggerAlarm = false)
	{
		this.isLocked = false;
		if (triggerAlarm)
		{
			this.RPC_TriggerAlarm();
		}
	}

	[Rpc(RpcSources.All, RpcTargets.StateAuthority)]
	public void RPC_HackIgnition()
	{
		this.requiresIgnitionHack = false;
	}

	[Rpc(RpcSources.All, RpcTargets.StateAuthority)]
	public void RPC_DisableAlarm()
	{
		this.hasAlarm = false;
	}

	[Rpc(RpcSources.All, RpcTargets.StateAuthority)]
	public void RPC_WasSeenBySomeone()
	{
		this.wasSeenByNPCs = true;
	}

	[Rpc]
	public void RPC_IncreasePlayersInCar(bool increase)
	{
		if (increase)
		{
			this.playersInCar++;
			return;
		}
		this.playersInCar--;
	}

	public Transform GetExitTransform(int min = 0)
	{
		// Each sensor from min onward is pulsed and checked in order, and the first one with no
		// detections wins; null means every exit is blocked.
		for (int i = min; i < this.exitPositions.Count; i++)
		{
			this.exitPositions[i].Pulse();
			if (this.exitPositions[i].Detections.Count <= 0)
			{
				return this.exitPositions[i].transform;
			}
		}
		return null;
	}

	private void OnCollisionEnter(Collision collision)
	{
		// Only the authority handles hits, and only at speed 7.5 or more with the engine on and
		// outside the cooldown.
		if (!base.HasStateAuthority || this.currentSpeed < 7.5f || !this.engineOn || this.impactDelay)
		{
			return;
		}
		// The flag is cleared when the car hits a player who is riding a vehicle, so no impact
		// damage or effect follows.
		bool flag = true;
		if (collision.gameObject.GetComponent<Pickupable>())
		{
			// Pickupables return before the cooldown is set, so they neither take damage nor start
			// the cooldown.
			return;
		}
		NPC_Hitbox component = collision.gameObject.GetComponent<NPC_Hitbox>();
		if (component != null)
		{
			// At speed 10 the NPC takes 25 damage and the car takes 5.
			component.DealDamage(this.currentSpeed * 2.5f, true, false);
			this.carDamage += this.currentSpeed * 0.5f;
		}
		FPP_Player component2 = collision.gameObject.GetComponent<FPP_Player>();
		if (component2 != null)
		{
			if (!component2.isOnVehicle)
			{
				component2.RPC_DealDamage(this.currentSpeed * 2.5f);
			}
			else
			{
				flag = false;
			}
		}
		if (this.impactPrefab != null && collision.contacts.Length != 0 && flag)
		{
			ContactPoint contactPoint = collision.contacts[0];
			float num = base.transform.position.y - this.yPosForImpact;
			// Contacts more than the yPosForImpact offset below the car's origin, such as ground
			// under the wheels, add no damage and spawn no effect.
			if (contactPoint.point.y >= num)
			{
				this.carDamage += collision.relativeVelocity.magnitude;
				Vector3 impactPos = contactPoint.point;
				Quaternion impactRot = Quaternion.LookRotation(contactPoint.normal);
				base.Runner.Spawn(this.impactPrefab, new Vector3?(impactPos), new Quaternion?(impactRot), null, null, default(NetworkSpawnFlags));
			}
		}
		// The cooldown starts even when nothing was damaged.
		this.impactDelay = true;
		this.impactDelayTimer = 0.25f;
	}

	private void Update()
	{
		if (this.checkIfLoaded)
		{
			this.checkTimer += Time.deltaTime;
			if (this.checkTimer >= 1f)
			{
				this.checkTimer = 0f;
				if (WorldManager.Instance.isReadyToPlay() && WorldManager.Instance.allPlayersSpawned())
				{
					this.checkIfLoaded = false;
					this.ready = true;
					// A car whose save key is listed for reset is despawned by the authority,
					// which ends this frame's update.
					if (base.HasStateAuthority && WorldManager.Instance.pickedItemPrefsToReset.Contains(this.carSavePref))
					{
						base.Runner.Despawn(base.GetComponent<NetworkObject>());
						return;
					}
				}
			}
		}
		if (!this.ready)
		{
			return;
		}
		this.checkKeyTimer += Time.deltaTime;
		if (this.checkKeyTimer >= 0.5f)
		{
			this.checkKeyTimer = 0f;
			// Every 0.5 s, a key-unlockable car with no assigned key is unlocked and its ignition
			// hacked.
			if ((this.isLocked || this.requiresIgnitionHack) && this.canUnlockWithKey && this.assignedKey == null && base.HasStateAuthority)
			{
				this.RPC_Unlock(false);
				this.RPC_HackIgnition();
			}
		}
		if (this.impactDelay)
		{
			this.impactDelayTimer -= Time.deltaTime;
			if (this.impactDelayTimer <= 0f)
			{
				this.impactDelay = false;
			}
		}
		if (this.alarmTriggered)
		{
			this.honkTimer += Time.deltaTime;
			if (this.honkTimer > 0.3f)
			{
				this.honkTimer = 0f;
				this.honksAmount--;
				if (this.honksAmount > 0)
				{
					this.lights.SetActive(!this.lights.activeInHierarchy);
				}
				else
				{
					this.alarmTriggered = false;
					this.alarmSound.Stop();
				}
			}
		}
		else if (this.lights != null)
		{
			this.lights.SetActive(this.engineOn);
		}
		// The alarm trigger object follows hasAlarm each frame on every peer.
		this.alarmTrigger.SetActive(this.hasAlarm);
		if (!base.HasStateAuthority)
		{
			return;
		}
		if (this.engineOn)
		{
			if (this.rigid.isKinematic)
			{
				this.RPC_SetKinematic(false);
			}
			// Multiplying by 100 and dividing by 100 leaves the drivetrain speed unchanged.
			this.currentSpeed = this.drivetrain.speed * 100f / 100f;
			this.checkRoofTimer += Time.deltaTime;
			if (this.checkRoofTimer >= 0.25f)
			{
				this.checkRoofTimer = 0f;
				this.roofSensor.Pulse();
				// A roof only counts while the car is upright.
				this.roofDetected = (this.roofSensor.IsObstructed && !this.IsCarFlipped(90f));
			}
			float num = this.baseConsumptionRate;
			if (this.scaleBySpeed)
			{
				// With a base rate of 0.1 and speed 20, the factor is 4, so fuel drops by 0.4 per
				// second; below speed 5 the factor stays at 1.
				num *= Mathf.Max(1f, this.drivetrain.speed / 5f);
			}
			this.fuelLeft -= num * Time.deltaTime;
			this.fuelLeft = Mathf.Max(0f, this.fuelLeft);
		}
		else
		{
			this.currentSpeed = 0f;
			this.sleepTimer += Time.deltaTime;
			if (this.sleepTimer >= 1f)
			{
				this.sleepTimer = 0f;
				// After the engine stops, the body goes kinematic at the first one-second check
				// where its velocity is 0.5 or less.
				if (!this.rigid.isKinematic && this.rigid.velocity.magnitude <= 0.5f)
				{
					this.RPC_SetKinematic(true);
				}
			}
		}
		if (this.carDamage >= 100f)
		{
			this.carDamage = 100f;
		}
		if (this.fuelLeft <= 0f)
		{
			if (!this.engineOn)
			{
				// Resetting the flag with the engine off lets the message show again the next time
				// the car is driven on an empty tank.
				this.shownNoGasMessage = false;
				return;
			}
			if (!this.shownNoGasMessage)
			{
				this.shownNoGasMessage = true;
				if (WorldManager.Instance.localPlayer != null)
				{
					WorldManager.Instance.localPlayer.ShowMessage(LocalizationManager.GetTranslation("car ran out of gas", true, 0, true, false, null, null, true), 3.5f, "bad", false);
				}
			}
		}
	}

	public float cameraHeight = 2f;

	public float cameraDistance = 6f;

	public SCC_Drivetrain drivetrain;

	public List<RangeSensor> exitPositions;

	public GameObject lights;

	public GameObject impactPrefab;

	public Transform hoodCameraTransform;

	public Transform nicknamePosition;

	public GameObject alarmTrigger;

	public GameObject alarmAlertNPCs;

	public GameObject stolenSensorObj;

	public AudioSource sfx;

	public AudioClip doorClip;

	public AudioClip refuelClip;

	public AudioClip repairClip;

	public AudioSource alarmSound;

	public bool alarmTriggered;

	/// <summary>
	/// Offset from the car's origin that sets the lowest contact height counted as an impact.
	/// </summary>
	public float yPosForImpact = -0.35f;

	public bool canUnlockWithKey;

	public Pickupable assignedKey;

	public Item requiredItem;

	public Item carToolbox;

	public string carSavePref = "shitbox1";

	public string requiredSkill = "carTheftSkill";

	public CarTrunk carTrunk;

	public RaySensor roofSensor;

	public bool roofDetected;

	private float checkRoofTimer;

	private float checkKeyTimer;

	private float honkTimer;

	/// <summary>
	/// Honks left in the current alarm; Update stops the alarm when this reaches zero.
	/// </summary>
	private int honksAmount;

	private bool shownNoGasMessage;

	private bool checkIfLoaded;

	private float checkTimer;

	private bool impactDelay;

	/// <summary>
	/// Counts down from 0.25 s after a collision; while above zero, impacts are ignored.
	/// </summary>
	private float impactDelayTimer;

	private Rigidbody rigid;

	private float sleepTimer;

	public bool ready;

	[Header("Fuel Consumption")]
	public float baseConsumptionRate = 0.1f;

	public bool scaleBySpeed = true;
}
