/*
 * Holds one ability's display data, its state flags, and the effect flags that AbilitiesManager
 * reads on activation. It persists only the unlock and used-up flags, through ES3.
 */
using UnityEngine;

public class SpecialAbility : MonoBehaviour
{
    public string abilityID;
    public string abilityName;
    public string abilityDesc;
    public Sprite abilityImage;
    public bool isUnlocked;
    public bool usedUp;
    public bool blockFromUse;
    public bool canUseAnywhere;
    public bool resetPerQuota;
    public bool blockOnceUsedByOtherPlayer = false;

    [Header("What it does")]
    public bool onActivateDisableNoise;
    public bool sendOffAllLootInHand;
    public bool markLootOver500;
    public bool callOffPolice;
    public bool repairAndUnlockItems;

    /// <summary>
    /// Keys are the ID for the unlock flag and the ID plus "_usedUp" for the cooldown flag. Missing
    /// keys default to false, and abilities that share an ID share saved state.
    /// </summary>
    public void LoadAbility(ES3Settings settings)
    {
        this.isUnlocked = ES3.Load<bool>(this.abilityID, false, settings);
        this.usedUp = ES3.Load<bool>(this.abilityID + "_usedUp", false, settings);
    }

    public void SaveAbility(ES3Settings settings)
    {
        ES3.Save<bool>(this.abilityID, this.isUnlocked, settings);
        ES3.Save<bool>(this.abilityID + "_usedUp", this.usedUp, settings);
    }
}
