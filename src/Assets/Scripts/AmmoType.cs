/*
 * Serializable settings for one ammo kind: its item and count, prefabs, and the effects a shot
 * applies.
 */
using UnityEngine;

[System.Serializable]
public class AmmoType
{
	public Item ammoItem;
	public int amountInInventory;
	public GameObject ammoObject;
	public GameObject shotPrefab;
	[Header("What do")]
	public bool diversion;
	public bool sleep;
	public bool hackElectronic;
	public float sleepTime = 60f;
}
