/*
 * Implements a networked laser tripwire. When the sensor reports a detection while the laser is
 * active, and the nearest detected object has an FPP_Player or Pickupable component, the beam is
 * switched off on all peers and the assigned keypad raises an alarm at the sensor's position. Five
 * seconds later the state authority broadcasts RPC_SetEnabled, which shows the beam again and
 * clears the sensor's detections.
 */
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;

public class LaserAlarm : NetworkBehaviour
{
	public GameObject beamObj;

	public bool isActive = true;

	public TriggerSensor sensor;

	[HideInInspector]
	public Keypad assignedKeypad;

	private bool reenableInTime;

	private float reenableTimer;

	public void Detected()
	{
		if (isActive)
		{
			GameObject nearestDetection = sensor.GetNearestDetection();
			bool flag = false;
			if ((bool)nearestDetection)
			{
				if ((bool)nearestDetection.GetComponent<FPP_Player>())
				{
					flag = true;
				}
				else if ((bool)nearestDetection.GetComponent<Pickupable>())
				{
					flag = true;
				}
			}
			if (flag)
			{
				RPC_SetDisabled(reenable: true);
				assignedKeypad.RPC_TriggerAlarm(sensor.transform.position);
			}
		}
	}

	[Rpc(RpcSources.All, RpcTargets.All, InvokeLocal = true)]
	public void RPC_SetDisabled(bool reenable = false)
	{
		isActive = false;
		beamObj.gameObject.SetActive(false);
		reenableInTime = reenable;
		reenableTimer = 0f;
	}

	[Rpc(RpcSources.All, RpcTargets.All, InvokeLocal = true)]
	public void RPC_SetEnabled()
	{
		isActive = true;
		beamObj.gameObject.SetActive(true);
		sensor.Clear();
	}

	private void Update()
	{
		// The RPC sets reenableInTime on every peer, but only the state authority counts down. As
		// a result, the re-enable RPC is sent once.
		if (reenableInTime && HasStateAuthority)
		{
			reenableTimer += Time.deltaTime;
			if (reenableTimer >= 5f)
			{
				reenableTimer = 0f;
				RPC_SetEnabled();
			}
		}
	}
}
