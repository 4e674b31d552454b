/*
 * Describes one bonus or penalty: display text and image, a networked active flag, and outcome
 * values that other code reads while the bonus is active. SaveBonus and LoadBonus persist only the
 * active flag through ES3, keyed by bonus name, so two entries with the same name share one saved
 * value.
 */
using Fusion;
using System;
using UnityEngine;

[System.Serializable]
public class BonusPenalty : NetworkBehaviour
{
    public string bonusName;
    public string bonusDesc;

    public Sprite bonusImage;

    /// <summary>
    /// Networked, so the change made on the state authority by the manager reaches every peer.
    /// </summary>
    [Networked] public bool isActive { get; set; }

    public bool isPenalty;
    public bool resetAfterNextQuota; 



    //Outcome

    public int chanceNotToTriggerTrap;
    public int increaseCutBy;
    public int reducePoliceSearchPointsBy;
    public int increaseQuotaDeadline;
    public float NPCSightReduce;
    public float NPCHearReduce;

    /// <summary>
    /// Defaults to 1 rather than 0, unlike the other numeric outcome values.
    /// </summary>
    public float NPCAimMultiplier = 1;

    public bool disableCivilianPenalty;
    public bool disableNoiseWhileCarryingItems;
    public bool npcsDontNoticeOpenDoors;
    public bool npcsDontNoticeStolenItems;
    public bool freeFastDelivery;
    public bool disableCopCarSight;
    public bool disablePoliceDrones;
    public bool regenerateHealthFully;

    public float decreaseRepairCostBy;
    public bool blowtorchUpgrade;

    public int increaseChanceForVIPLoot;
    public float storePricesReduce;
    public float bonusForEarlyDelivery;
    public float increaseXPGain;
    public float creditGainForJobsAndItemRequests;

    public float increaseTiedUpTime;
    public float increaseCrouchSpeed;

    public float decreaseSoundSensorRange;

    public bool fixJewelryOnInspect;

    public float cameraDetectSpeedMulti = 1;

    public float increaseHeavyLootValueMulti;

    public void SaveBonus(ES3Settings settings)
    {
        ES3.Save<bool>("Bonus_" + bonusName, isActive, settings);
    }

    public void LoadBonus(ES3Settings settings)
    {
        // A missing key loads as false, so a bonus that was never saved starts inactive.
        isActive = ES3.Load<bool>("Bonus_" + bonusName, false, settings);
    }
}
