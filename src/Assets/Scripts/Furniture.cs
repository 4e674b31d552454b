/*
 * Defines a shop furniture asset: the networked prefab to spawn, a preview shadow object, store
 * price, image and text, a maximum count, wall placement, and stat bonuses.
 */
using UnityEngine;
using Fusion;

[CreateAssetMenu]
public class Furniture : ScriptableObject
{
    public string furnitureName;
    public NetworkObject prefab;
    public GameObject shadow;
    public string achievementOnPurchase;

    public int cost = 250;
    public Sprite storeImage;
    public string storeDesc;
    
    public int maxLimit = 1;

    public bool wallPlacement;

    [Header("Bonuses")]
    public int bonusItemSlots;
    public int bonusHealth;
    public int bonusStamina;
    public float bonusXPGain;

    public float runSpeedIncrease;
    public float attackPowerIncrease;

    public string activateBonus;
}
