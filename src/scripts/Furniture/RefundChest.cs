/*
 * Exposes the trigger sensor whose detections FurnitureManager values for refunds.
 */
using Micosmo.SensorToolkit;
using UnityEngine;

public class RefundChest : MonoBehaviour
{
	public TriggerSensor sensor;
}
