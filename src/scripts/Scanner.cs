/*
 * Drives a handheld scanner UI with two pages: a category picker and a scanning readout. On the
 * picker, "Next keypad" cycles through the categories, and "Use" on an unlocked category starts
 * scanning and adds 1 damage to the held item. While scanning, Update calls Scan about once a
 * second. Scan pulses the range sensor and picks the nearest detection of the chosen category,
 * unless lock-on keeps the current target while it stays detected. CheckUpgrades derives the
 * locked categories and the range from strings in the held item's first custom property.
 */
using System.Collections.Generic;
using I2.Loc;
using Micosmo.SensorToolkit;
using TMPro;
using UnityEngine;

public class Scanner : MonoBehaviour
{
	public FPP_Player player;
	public GameObject selectCategoryPage;
	public GameObject scanningPage;
	public GameObject typeObj;
	public TextMeshProUGUI currentTypeTxt;
	public TextMeshProUGUI indexTxt;
	public GameObject scanningObj;
	public GameObject objDetectedInfo;
	public GameObject lockOnPrompt;
	public GameObject lockedOnImg;
	public TextMeshProUGUI detectedInfoTxt;
	public List<GameObject> scanPrompt;
	public GameObject lockedObj;
	private bool scanning;
	private float scanTimer;
	public int currentTypeIndex;
	public List<ScanType> scanCategories;
	public AudioClip uiClick;
	public AudioClip startScanClick;
	public AudioClip foundObjectClip;
	public RangeSensor scannerSensor;
	public GameObject detectedObject;
	private bool lockOnObject;
	/// <summary>
	/// Replaced by 25 or 50 in CheckUpgrades each time the scanner is enabled.
	/// </summary>
	private float range = 12f;

	void OnEnable()
	{
		CheckUpgrades();
		detectedObject = null;
		lockOnObject = false;
		scanning = false;
		ActivateMainPage();
	}

	public void Scan()
	{
		scannerSensor.Sphere.Radius = range;
		scannerSensor.Pulse();
		// The results are ordered nearest first, so the first match below is the closest object of
		// the chosen type.
		List<GameObject> detections = scannerSensor.GetDetectionsByDistance();
		GameObject newDetection = null;
		if(lockOnObject)
		{
			if(detections.Contains(detectedObject) == false)
			{
				lockOnObject = false;
				// When the locked target is lost, the next scan runs after about 0.01 s instead of
				// a full second.
				scanTimer = 0.99f;
				return;
			}
			else
			{
				newDetection = detectedObject;
			}
		}
		else
		{
			for(int i = 0; i < detections.Count; i++)
			{
				string chosenType = scanCategories[currentTypeIndex].itemType;
				if(detections[i].GetComponent<Pickupable>() && detections[i].GetComponent<Pickupable>().assignedItem.itemTypeForScanner.Contains(chosenType))
				{
					newDetection = detections[i];
					break;
				}
				else if(detections[i].GetComponent<Note>() && chosenType == "notes")
				{
					newDetection = detections[i];
					break;
				}
			}
			// The found sound and fade play only when the target changes to a non-null object.
			if(newDetection != detectedObject && newDetection != null)
			{
				player.sfxSource.PlayOneShot(foundObjectClip, 0.5f);
				objDetectedInfo.GetComponent<FadeCanvasGroup>().SetAlpha();
			}
			detectedObject = newDetection;
		}
		if(detectedObject != null)
		{
			float dist = Vector3.Distance(transform.position, detectedObject.transform.position);
			// Items whose name contains "money", in any case, show their addAmount as dollars
			// instead of a name.
			if(detectedObject.GetComponent<Pickupable>() && detectedObject.GetComponent<Pickupable>().assignedItem != null && detectedObject.GetComponent<Pickupable>().assignedItem.itemName.ToLower().Contains("money"))
			{
				detectedInfoTxt.text = "$" + detectedObject.GetComponent<Pickupable>().addAmount;
			}
			else if(detectedObject.GetComponent<Pickupable>())
			{
				detectedInfoTxt.text = LocalizationManager.GetTranslation(detectedObject.GetComponent<Pickupable>().assignedItem.itemName);
			}
			else if(detectedObject.GetComponent<Note>())
			{
				detectedInfoTxt.text = LocalizationManager.GetTranslation("note");
			}
			// For example, a 30-character name becomes its first 20 characters plus "..." (23 in
			// total), then " [7m]".
			detectedInfoTxt.text = TruncateText(detectedInfoTxt.text, 23);
			detectedInfoTxt.text += " [" + Mathf.RoundToInt(dist) + "m]";
			scanningPage.GetComponent<RefreshLayoutUI>().Refresh();
			scanningObj.SetActive(false);
			objDetectedInfo.SetActive(true);
			lockOnPrompt.SetActive(true);
		}
		else
		{
			scanningObj.SetActive(true);
			lockOnPrompt.SetActive(false);
			objDetectedInfo.SetActive(false);
		}
	}

	/// <summary>
	/// Keeps maxLength - 3 characters and adds three dots, so the result is exactly maxLength long.
	/// </summary>
	private string TruncateText(string text, int maxLength)
	{
		if (string.IsNullOrEmpty(text)) return text;
		if(text.Length > maxLength)
		{
			return text.Substring(0, maxLength - 3) + "...";
		}
		return text;
	}

	public void ActivateMainPage()
	{
		selectCategoryPage.SetActive(true);
		scanningPage.SetActive(false);
		RefreshType();
	}

	public void CheckUpgrades()
	{
		range = 25;
		for(int i = 0; i < scanCategories.Count; i++)
		{
			if(scanCategories[i].needsUpgrade)
			{
				// Reads customPropertyPerItem[0] of the currently selected inventory slot. A
				// category needing an upgrade is unlocked when that string contains its itemType.
				if(player.inventory.itemSlots[player.inventory.currentItemIndex].customPropertyPerItem[0].Contains(scanCategories[i].itemType))
				{
					scanCategories[i].isLocked = false;
				}
				else
				{
					scanCategories[i].isLocked = true;
				}
			}
			else
			{
				scanCategories[i].isLocked = false;
			}
		}
		if(player.inventory.itemSlots[player.inventory.currentItemIndex].customPropertyPerItem[0].Contains("distanceUpgrade"))
		{
			range = 50;
		}
	}

	public void RefreshType()
	{
		if(scanCategories[currentTypeIndex].isLocked == false)
		{
			lockedObj.SetActive(false);
			typeObj.SetActive(true);
			currentTypeTxt.text = LocalizationManager.GetTranslation(scanCategories[currentTypeIndex].displayName);
			foreach(GameObject obj in scanPrompt)
			{
				obj.SetActive(true);
			}
		}
		else
		{
			lockedObj.SetActive(true);
			typeObj.SetActive(false);
			foreach(GameObject obj in scanPrompt)
			{
				obj.SetActive(false);
			}
		}
		// The index is shown 1-based, for example "(2/5)".
		indexTxt.text = "(" + (currentTypeIndex + 1) + "/" + scanCategories.Count + ")";
		selectCategoryPage.GetComponent<RefreshLayoutUI>().Refresh();
	}

	public void BeginScan()
	{
		scanning = true;
		selectCategoryPage.SetActive(false);
		scanningPage.SetActive(true);
		scanningObj.SetActive(true);
		objDetectedInfo.SetActive(false);
		player.inventory.AddDamageToCurrentItem(1f);
	}

	public void StopScan()
	{
		scanning = false;
		lockOnObject = false;
		detectedObject = null;
		ActivateMainPage();
	}

	void Update()
	{
		// While paused or unable to interact, input is ignored and the scan timer stops.
		if(Time.timeScale <= 0 || player.CheckIfCanInteract() == false)
		{
			return;
		}
		// The scanning page is handled first. The return after StopScan stops the same "Next
		// keypad" press from also cycling the category on the picker it just reopened.
		if(scanningPage.gameObject.activeInHierarchy)
		{
			lockedOnImg.gameObject.SetActive(lockOnObject);
			if(player.rewiredPlayer.GetButtonDown("Use"))
			{
				if(detectedObject != null)
				{
					// Lock-on toggles only when there is a target.
					lockOnObject = !lockOnObject;
					player.sfxSource.PlayOneShot(uiClick, 0.75f);
				}
			}
			if(player.rewiredPlayer.GetButtonDown("Next keypad"))
			{
				player.sfxSource.PlayOneShot(uiClick, 0.75f);
				StopScan();
				return;
			}
		}
		if(scanning)
		{
			scanTimer += Time.deltaTime;
			if(scanTimer >= 1f)
			{
				scanTimer = 0f;
				Scan();
			}
		}
		if(selectCategoryPage.gameObject.activeInHierarchy)
		{
			if(player.rewiredPlayer.GetButtonDown("Use"))
			{
				if(scanCategories[currentTypeIndex].isLocked == false)
				{
					player.sfxSource.PlayOneShot(startScanClick, 0.75f);
					BeginScan();
				}
			}
			if(player.rewiredPlayer.GetButtonDown("Next keypad"))
			{
				player.sfxSource.PlayOneShot(uiClick, 0.75f);
				currentTypeIndex++;
				// Wraps back to the first category after the last one.
				if(currentTypeIndex >= scanCategories.Count)
				{
					currentTypeIndex = 0;
				}
				RefreshType();
			}
		}
	}
}

/// <summary>
/// One selectable scanner category. isLocked is hidden in the Inspector and recomputed by
/// CheckUpgrades.
/// </summary>
[System.Serializable]
public class ScanType
{
	public string displayName;
	public string itemType = "money";
	public bool needsUpgrade;
	[HideInInspector]
	public bool isLocked;
}
