/*
 * Tracks the furniture placed in the scene and turns it into networked player bonuses.
 * SaveFurniture writes the prefab ids of all "Furniture"-tagged objects to the Easy Save cache.
 * LoadFurniture reads those ids back into activeFurniture and then calls CalculateBonuses.
 * CalculateBonuses matches the ids against the scene's ES3 prefabs and sums their stat bonuses.
 * Other methods scan the same tagged objects to value refund chest contents, reset weed racks and
 * count copies of one furniture type.
 */
using System.Collections.Generic;
using ES3Internal;
using Fusion;
using UnityEngine;

public class FurnitureManager : NetworkBehaviour
{
	[Networked]
	public int extraItemSlots { get; set; }

	[Networked]
	public int healthBonus { get; set; }

	[Networked]
	public int staminaBonus { get; set; }

	[Networked]
	public float runSpeedBonus { get; set; }

	[Networked]
	public float attackPowerBonus { get; set; }

	[Networked]
	public float bonusXPGain { get; set; }

	[Networked]
	public bool loadedBonuses { get; set; }

	/// <summary>
	/// When false, SaveFurniture returns at once and leaves the stored list as it was.
	/// </summary>
	public bool saveOnThisScene;

	/// <summary>
	/// Holds one prefab id per saved furniture object, so two objects of the same prefab appear
	/// twice.
	/// </summary>
	public List<long> activeFurniture;

	private DroneDeliverySystem droneDelivery;

	private bool furnitureCheck;

	private void Start()
	{
		droneDelivery = GameObject.FindGameObjectWithTag("DroneDelivery").GetComponent<DroneDeliverySystem>();
	}

	/// <summary>
	/// Sends the single prefab as a one-element array to the drone delivery system, which Start
	/// looks up by the "DroneDelivery" tag.
	/// </summary>
	public void OrderFurniture(GameObject prefab)
	{
		List<GameObject> arg = new List<GameObject> { prefab };
		droneDelivery.SpawnDrone(false, arg.ToArray());
	}

	public void SaveFurniture()
	{
		if (!saveOnThisScene)
		{
			return;
		}
		ES3Settings baseSettings = new ES3Settings(ES3.Location.Cache);
		GameObject[] array = GameObject.FindGameObjectsWithTag("Furniture");
		List<long> list = new List<long>();
		int num = 0;
		GameObject[] array2 = array;
		foreach (GameObject gameObject in array2)
		{
			// Counts every tagged object, including any without an ES3Prefab, so the achievement
			// thresholds can be reached by objects that are not saved.
			num++;
			if ((bool)gameObject.GetComponent<ES3Prefab>())
			{
				list.Add(gameObject.GetComponent<ES3Prefab>().prefabId);
			}
			else
			{
				Debug.Log("Cant find ES3 prefab for " + gameObject.transform.name);
			}
		}
		if (num >= 10)
		{
			SteamAchievementManager.UnlockAchievement("HAVE_10_FURNITURE");
		}
		if (num >= 50)
		{
			SteamAchievementManager.UnlockAchievement("HAVE_50_FURNITURE");
		}
		ES3.Save("FurnitureList", list, baseSettings);
	}

	public void LoadFurniture()
	{
		ES3Settings baseSettings = new ES3Settings(ES3.Location.Cache);
		activeFurniture = ES3.Load("FurnitureList", activeFurniture, baseSettings);
		CalculateBonuses();
	}

	/// <summary>
	/// Sums the damage-adjusted value of the non-loot items inside every refund chest and returns
	/// 75% of it, rounded. For example, a damaged value of 150 plus 50 gives 200 and returns 150.
	/// </summary>
	public int GetRefundChestItemsValue()
	{
		float num = 0f;
		try
		{
			GameObject[] array = GameObject.FindGameObjectsWithTag("Furniture");
			foreach (GameObject gameObject in array)
			{
				if ((bool)gameObject.GetComponent<RefundChest>())
				{
					foreach (GameObject detection in gameObject.GetComponent<RefundChest>().sensor.Detections)
					{
						if ((bool)detection.GetComponent<Pickupable>() && detection.GetComponent<Pickupable>().assignedItem != null && !detection.GetComponent<Pickupable>().assignedItem.isLoot)
						{
							num += (float)WorldManager.Instance.ReturnItemValueDamaged(detection.GetComponent<Pickupable>().assignedItem.value, detection.GetComponent<Pickupable>().currentDamage, false);
						}
					}
				}
			}
		}
		catch
		{
		}
		return Mathf.RoundToInt(num * 0.75f);
	}

	public void ResetFurniture()
	{
		GameObject[] array = GameObject.FindGameObjectsWithTag("Furniture");
		foreach (GameObject gameObject in array)
		{
			if ((bool)gameObject.GetComponent<WeedRack>())
			{
				gameObject.GetComponent<WeedRack>().ResetRack();
			}
		}
	}

	/// <summary>
	/// All totals are zeroed first, so calling this again rebuilds the bonuses instead of adding to
	/// them.
	/// </summary>
	public void CalculateBonuses()
	{
		healthBonus = 0;
		staminaBonus = 0;
		extraItemSlots = 0;
		runSpeedBonus = 0f;
		bonusXPGain = 0f;
		attackPowerBonus = 0f;
		try
		{
			List<ES3Prefab> prefabs = ES3ReferenceMgrBase.GetManagerFromScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene(), true).prefabs;
			// Each saved id is checked against every prefab, so an id that appears twice adds its
			// bonuses twice. For example, two beds with +10 health give +20.
			foreach (long item in activeFurniture)
			{
				foreach (ES3Prefab item2 in prefabs)
				{
					if (!(item2 == null) && item2.prefabId == item)
					{
						Furniture furniture = item2.GetComponent<FurnitureObject>().assignedFurniture;
						extraItemSlots += furniture.bonusItemSlots;
						healthBonus += furniture.bonusHealth;
						staminaBonus += furniture.bonusStamina;
						runSpeedBonus += furniture.runSpeedIncrease;
						bonusXPGain += furniture.bonusXPGain;
						attackPowerBonus += furniture.attackPowerIncrease;
						if (furniture.activateBonus != "")
						{
							WorldManager.Instance.bonusManager.ActivateBonus(furniture.activateBonus);
						}
					}
				}
			}
			// Set only when the whole sum completes; on an exception it stays at its previous
			// value and an error is logged.
			loadedBonuses = true;
		}
		catch
		{
			Debug.LogError("Couldnt load furniture bonuses");
		}
	}

	/// <summary>
	/// Every "Furniture"-tagged object must carry a FurnitureObject, because the component is read
	/// without a check.
	/// </summary>
	public int AmountOfFurniture(Furniture furniture)
	{
		int num = 0;
		GameObject[] array = GameObject.FindGameObjectsWithTag("Furniture");
		foreach (GameObject gameObject in array)
		{
			if (gameObject.GetComponent<FurnitureObject>().assignedFurniture == furniture)
			{
				num++;
			}
		}
		return num;
	}
}
