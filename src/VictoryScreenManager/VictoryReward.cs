/*
 * Reward data whose unlocked flag is a Fusion networked property, plus prerequisite and minimum
 * world level.
 */
using UnityEngine;
using Fusion;

public class VictoryReward : Fusion.NetworkBehaviour
{
    public string rewardPref;
    public string rewardDesc;
    public Sprite rewardImage;
    [Networked] public bool isUnlocked { get; set; }

    public string requiredRewardToUnlock;

    public int minWorldLevel = 1;
    
}
