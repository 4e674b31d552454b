/*
 * A taser shot that runs once on the state-authority peer when it starts. It first pulses a window
 * sensor and breaks any Destroyable it hits. It then pulses the main sensor and tazes a player or
 * NPC, spawning the taser sound, or else spawns a dart stuck to the surface it hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion;
using Micosmo.SensorToolkit;

public class TaserDart : NetworkBehaviour
{
	public RaySensor sensor;
	public RaySensor windowSensor;
	public NetworkObject dartPrefab;
	public NetworkObject taserAudioPrefab;
	bool worked;

	void Start()
	{
		StartCoroutine(Sensor());
	}

	public IEnumerator Sensor()
	{
		// worked makes the sequence run at most once for this object, and peers without state
		// authority skip it.
		if (!worked && HasStateAuthority)
		{
			worked = true;


			windowSensor.Pulse();

			// It waits until the end of the frame after each Pulse before reading that sensor's
			// detections.
			yield return new WaitForEndOfFrame();

			if (windowSensor.GetNearestDetection() != null && windowSensor.GetNearestDetection().GetComponent<Destroyable>())
			{
				WorldManager world = WorldManager.Instance;
				windowSensor.GetNearestDetection().GetComponent<Destroyable>().RPC_DealDamage(999f, world.localPlayer.GetComponent<NetworkObject>().Id);
			}

			sensor.Pulse();

			yield return new WaitForEndOfFrame();

			if (sensor.GetNearestDetection() != null)
			{
				RayHit hit = sensor.GetDetectionRayHit(sensor.GetNearestDetection());

				if (sensor.GetNearestDetection().GetComponent<FPP_Player>())
				{
					sensor.GetNearestDetection().GetComponent<FPP_Player>().RPC_Tazed();
					Runner.Spawn(taserAudioPrefab, hit.Point, Quaternion.identity);
				}
				else if (sensor.GetNearestDetection().GetComponent<NPC>())
				{
					sensor.GetNearestDetection().GetComponent<NPC>().RPC_Tazed();
					Runner.Spawn(taserAudioPrefab, hit.Point, Quaternion.identity);
				}
				else
				{
					// When the hit is neither a player nor an NPC, a dart is spawned at the hit
					// point, facing along the surface normal.
					Runner.Spawn(dartPrefab, hit.Point, Quaternion.LookRotation(hit.Normal));
				}
			}
		}
	}
}
