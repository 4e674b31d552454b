/*
 * Defines an item as an editor-created asset: display data, boolean type flags with the fields
 * each one uses, and tuning for pickup sound, carrying, placement, dropping and NPC use. Its one
 * method, GetItemName, builds the shown name from a localization lookup.
 */
using UnityEngine;
using SecureVariables;

[CreateAssetMenu]
public class Item : ScriptableObject
{
    public string itemName;
    public string itemNameExtra;
    public GameObject itemDropPrefab;

    public GameObject itemHoldingPrefab;
    public Sprite itemSlotIcon;
    /// <summary>
    /// ItemSlot.AssignItem scales the slot icon uniformly by iconSizeMulti, tints it with iconColor
    /// and mirrors it horizontally when flipIconX is set.
    /// </summary>
    public float iconSizeMulti = 1;
    public Color32 iconColor = new Color32(255, 255, 255, 255);

    public bool flipIconX;

    [Header("Item type")]
    public bool canStack;

    public bool isMoney;
    public bool isLoot;
    /// <summary>
    /// SecureInt and SecureFloat come from the SecureVariables library; multiplyValueForBox takes
    /// the literal 1, so SecureFloat converts implicitly from a number.
    /// </summary>
    public SecureInt value;
    
    public SecureFloat multiplyValueForBox = 1;

    public bool isElectronicallyLocked;
    public Item unlockedItem;

    public bool isAmmo;

    public bool isCreditCard;
    public int creditCardValue;

    public bool isWeapon;
    public float damageToUSBTool = 25;

    public bool isSkillBook;
    public string skillLearnID;

    public bool isArmorVest;

    public bool isDrone;
    public GameObject droneSpawnPrefab;

    public bool isGoldenCard;

    public bool isVoucher;
    public string voucherID = "Gift";

    public bool isItemUpgrade;
    public Item itemToUpgrade;
    public string upgradeID;
    public string requiredSkillForUpgrade;

    public bool isFirstAid;

    public bool isKey;

    public bool isVIPItem;

    public bool isRequested;

    public bool isCarFuel;

    public bool isJewelry;

    public bool unavailableInDemo;

    public string achievementOnPurchase;

    public bool alternativeFPPCarry;
    public bool hideCrosshair;

    public string itemTypeForScanner;
    public string requiredPlayerPrefToSpawn;

    public Vector3 fppHoldExtraPosition;

    [Header("Pickup sound")]
    public AudioClip pickUpSound;
    public float pickUpSoundVol = 0.6f;
    public float pickUpSoundDelay;

    [Header("Carrying")]
    public bool hasToBeCarried;
    public bool requireSkillToCarry;
    public string skillIDToCarry;

    public bool displayLootInfoOnPlaced = true;

    [Header("Item placement")]
    public float placementExtraPositionY;
    public Vector3 placementExtraRotation;
    public float minDistanceFromWall = 1;
    public bool dontAllowPlacement;
    public bool onPlaceSetKinematic;

    public bool showUsePrompt = true;
    public string usePrompt = "use";

    [Header("Item dropping")]
    public float dropExtraPositionY;
    public float dropExtraPositionForward;
    public Vector3 dropExtraRotation;
    public bool spawnInFront;

    public float minDamageIfNPCWields = 30;
    public float maxDamageIfNPCWields = 45;

    public bool magicLeverEgible = true;

    public string GetItemName()
    {
        // itemName is a localization key, not display text; the translation is what players see.
        string returnStr = I2.Loc.LocalizationManager.GetTranslation(itemName);

        // A non-empty extra is appended after a space, so a translated "Watch" with extra "Gold"
        // becomes "Watch Gold".
        if (itemNameExtra != "")
        {
            returnStr = returnStr + " " + itemNameExtra;
        }

        return returnStr;
    }
}
