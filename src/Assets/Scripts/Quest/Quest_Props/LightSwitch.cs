/*
 * Drives a networked set of lamps. RPC_Use switches every lamp on all peers, plays a click at a
 * pitch that differs for on and off, and alerts nearby NPCs. Those alerts are limited to once per
 * 10 seconds. Every 0.5 seconds the cached state authority polls the NPC sensor. Awake NPCs that
 * are not armed, fleeing, knocked down or tied up turn the lights on. If no NPC is detected, the
 * lights go off unless a player set them last.
 */
using Fusion;
using Micosmo.SensorToolkit;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightSwitch : NetworkBehaviour
{
	[HideInInspector]
	public Lamp assignedLamp;

	public List<Lamp> assignedLamps;

	private AudioSource source;

	public TriggerSensor npcSensor;

	private float npcsTimer;

	public bool usedByPlayer;

	public bool hasStateAuthority;

	private bool alertDelay;

	private float alertDelayTimer;

	private IEnumerator Start()
	{
		source = gameObject.GetComponent<AudioSource>();
		while (!WorldManager.Instance.isReadyToPlay() || !WorldManager.Instance.allPlayersSpawned())
		{
			yield return new WaitForSecondsRealtime(0.5f);
		}
		// hasStateAuthority stays false until the world is ready and all players have spawned.
		// Until then, the NPC polling in Update does nothing.
		hasStateAuthority = HasStateAuthority;
	}

	[Rpc(RpcSources.All, RpcTargets.All, InvokeLocal = true)]
	public void RPC_Use(bool onOff)
	{
		usedByPlayer = true;
		if (!onOff)
		{
			foreach (Lamp lamp in assignedLamps)
			{
				lamp.Set(tru: false);
			}
			source.pitch = 0.9f;
			source.Play();
		}
		else
		{
			foreach (Lamp lamp in assignedLamps)
			{
				lamp.Set(tru: true);
			}
			source.pitch = 1.05f;
			source.Play();
		}
		AlertNPCByLights();
	}

	[Rpc(RpcSources.All, RpcTargets.All, InvokeLocal = true)]
	public void RPC_NPCSetLight(bool onOff)
	{
		if (onOff)
		{
			// Clearing usedByPlayer lets a later empty poll turn off lights that an NPC switched
			// on.
			usedByPlayer = false;
		}
		foreach (Lamp lamp in assignedLamps)
		{
			lamp.Set(onOff);
		}
	}

	public void AlertNPCByLights()
	{
		if (npcSensor == null || alertDelay || npcSensor.Detections.Count <= 0)
		{
			return;
		}
		// Setting the timer to -0.5 pushes the next sensor poll about one second out.
		npcsTimer = -0.5f;
		List<NPC> npcs = new List<NPC>();
		foreach (GameObject detection in npcSensor.Detections)
		{
			if ((bool)detection.GetComponent<NPC_Hitbox>() && detection.GetComponent<NPC_Hitbox>().triggerEvents)
			{
				npcs.Add(detection.GetComponent<NPC_Hitbox>().assignedNPC);
			}
		}
		foreach (NPC npc in npcs)
		{
			npc.RPC_AlertToLocation(transform.position, 25f, showMsg: true, updateLocation: true, 0.5f);
		}
		// This starts a 10-second cooldown, counted down in Update, that blocks further alerts.
		alertDelay = true;
		alertDelayTimer = 10f;
	}

	private void Update()
	{
		npcsTimer += Time.deltaTime;
		if (npcsTimer >= 0.5f)
		{
			npcsTimer = 0f;
			if (!hasStateAuthority || npcSensor == null || assignedLamps.Count <= 0)
			{
				return;
			}
			List<NPC> npcs = new List<NPC>();
			foreach (GameObject detection in npcSensor.Detections)
			{
				NPC_Hitbox hitbox = detection.gameObject.GetComponent<NPC_Hitbox>();
				if (hitbox.triggerEvents && detection.gameObject.activeInHierarchy && !hitbox.assignedNPC.sleeping)
				{
					npcs.Add(hitbox.assignedNPC);
				}
			}
			if (npcs.Count > 0)
			{
				// As an example, 3 NPCs with one knocked down and one tied up leave 1 active NPC,
				// so the lights turn on. If every NPC is busy, nothing changes.
				int activeCount = npcs.Count;
				foreach (NPC npc in npcs)
				{
					if (npc.weaponActive || npc.runAway || npc.knockedDown || npc.isTiedUp)
					{
						activeCount--;
					}
				}
				if (activeCount > 0)
				{
					RPC_NPCSetLight(onOff: true);
				}
			}
			else if (!usedByPlayer)
			{
				// Only lights an NPC turned on are switched off here. Lights a player set remain
				// as they are.
				RPC_NPCSetLight(onOff: false);
			}
		}
		if (!alertDelay)
		{
			return;
		}
		alertDelayTimer -= Time.deltaTime;
		if (!(alertDelayTimer <= 0f))
		{
			return;
		}
		alertDelayTimer = 0f;
		alertDelay = false;
	}
}
