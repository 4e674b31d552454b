/*
 * Repairs the items resting in a trigger sensor, charges money for the repair and clears the
 * items' damage over the network.
 */
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;

public class RepairBench : NetworkBehaviour
{
	public TriggerSensor sensor;

	/// <summary>
	/// Returns true if at least one detected Pickupable has damage above zero.
	/// </summary>
	public bool canRepairItems()
	{
		bool toReturn = false;
		if (sensor.Detections.Count > 0)
		{
			foreach (GameObject obj in sensor.Detections)
			{
				if ((bool)obj.GetComponent<Pickupable>() && obj.GetComponent<Pickupable>().currentDamage > 0f)
				{
					toReturn = true;
				}
			}
		}
		return toReturn;
	}

	/// <summary>
	/// Each damaged item costs value × 0.25 × damage fraction × multiplier. Damage is taken as a
	/// percentage, and anything above 100 counts as full. For example, an item worth 200 at 40
	/// damage costs 20, or 16 when active bonuses lower the multiplier to 0.8.
	/// </summary>
	public int getRepairCost()
	{
		float moneyNeeded = 0f;
		// Starts at 1, and each active bonus subtracts its repair discount from it.
		float num = 1f;
		foreach (BonusPenalty item in WorldManager.Instance.bonusManager.allBonuses)
		{
			if (item.isActive && item.decreaseRepairCostBy > 0f)
			{
				num -= item.decreaseRepairCostBy;
			}
		}
		if (sensor.Detections.Count > 0)
		{
			foreach (GameObject obj in sensor.Detections)
			{
				Pickupable component = obj.GetComponent<Pickupable>();
				if (component != null && component.assignedItem != null && component.currentDamage > 0f)
				{
					float num2 = Mathf.Clamp01(component.currentDamage / 100f);
					float num3 = component.assignedItem.value;
					moneyNeeded += num3 * 0.25f * num2 * num;
				}
			}
		}
		return Mathf.RoundToInt(moneyNeeded);
	}

	public void RepairItems()
	{
		// The cost is taken before any damage is cleared, because getRepairCost reads the current
		// damage.
		WorldManager.Instance.RPC_AddMoney(-getRepairCost());
		foreach (GameObject item in sensor.Detections)
		{
			Pickupable component = item.GetComponent<Pickupable>();
			if (component == null)
			{
				continue;
			}
			if (component.assignedItem != null && component.assignedItem.isLoot && component.assignedItem.value >= 500)
			{
				SteamAchievementManager.UnlockAchievement("REPAIR_LOOT_WORTH_500");
			}
			// Clears damage on every detected Pickupable, including items that had no damage.
			component.RPC_SetDamage(0f);
		}
	}
}
