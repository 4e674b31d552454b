/*
 * Represents one networked job that listens for game messages, counts progress toward a target and
 * pays out when the job is done. Messages arrive through ReceiveMessage, which fails the job if
 * the message is in the fail list and otherwise advances it if the message is in the advance list.
 * Only an accepted job can move. Completion also needs state authority, and then reports stats and
 * challenges and pays either money or a spawned item. Status flags and the day counter are
 * networked, so every peer sees the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using Fusion;

public class JobInstance : NetworkBehaviour
{
    //INFO
    public string jobDesc;
    public int difficulty = 1;
    public int levelReq = 1;

    //REQUIREMENTS
    public int daysToComplete = 2;
    /// <summary>
    /// The owning possession's reset methods restore this to daysToComplete, and so does FailJob.
    /// </summary>
    [Networked][HideInInspector] public int daysRemaining { get; set; } = 2;
    public int numberToComplete = 1;
    /// <summary>
    /// The job completes once this reaches numberToComplete, for example on the third advance when
    /// numberToComplete is 3.
    /// </summary>
    [Networked] public int currentCompletion { get; set; }
    public Sprite jobImage;
    public int retryCost = 50;

    //STATUS
    [Networked] public bool isAccepted { get; set; } = false;
    [Networked] public bool isCompleted { get; set; } = false;
    [Networked] public bool isFailed { get; set; } = false;

    public List<string> advanceOnMessage;

    public List<string> failOnMessage;

    float checkTimer;

    [Header("Rewards")]
    public bool rewardIsMoney;
    public int moneyReward = 50;
    public int xpReward;

    public bool rewardIsRandomItem;
    public Item randomItem;

    /// <summary>
    /// If a message is in both lists, the job fails, because the fail list is checked first.
    /// </summary>
    public void ReceiveMessage(string message)
    {
        if (failOnMessage.Contains(message))
        {
            FailJob();

        }
        else if (advanceOnMessage.Contains(message))
        {          

            AdvanceJob();
        }
    }

    /// <summary>
    /// Returns 0 when the job does not pay money. Otherwise it scales moneyReward by the world job
    /// multiplier and rounds the result, for example 50 × 1.5 = 75.
    /// </summary>
    public int GetMoneyReward()
    {
        float amount = moneyReward;

        if (!rewardIsMoney)
        {
            amount = 0;
        }
        else
        {
            amount = amount * WorldManager.Instance.jobValueMulti;         
        }

        return Mathf.RoundToInt(amount);
    }

    

    public void FailJob()
    {
        // Only an accepted job that has not already failed can fail, so repeated fail messages
        // send a single failure message. Days are restored so the job can be retried.
        if (!isFailed && isAccepted)
        {
            daysRemaining = daysToComplete;
            isAccepted = false;
            isFailed = true;
            WorldManager.Instance.RPC_JobFailedMessage(jobDesc);
        }
    }

    public void AdvanceJob()
    {
        if (!isAccepted)
        {
            return;
        }

        // Only the peer with state authority changes progress and grants rewards.
        if (!HasStateAuthority)
        {
            return;
        }

        currentCompletion++;
        
        if (currentCompletion >= numberToComplete)
        {
            // Clearing isAccepted stops any later message from advancing or failing the completed
            // job.
            isAccepted = false;
            isCompleted = true;

            WorldManager.Instance.RPC_AdvanceStat("job_completed");
            WorldManager.Instance.challengesManager.RPC_AdvanceChallenge("job_completed");

            // Sums the credit gain of every active bonus that has a positive value. For example,
            // active bonuses of 0.2 and 0.05 give 0.25.
            float moneyRewardMulti = 0;
            foreach(BonusPenalty penalty in WorldManager.Instance.bonusManager.allBonuses)
            {
                if (penalty.isActive && penalty.creditGainForJobsAndItemRequests > 0)
                {
                    moneyRewardMulti += penalty.creditGainForJobsAndItemRequests;
                }
            }
            
            // If both reward flags are set, the money reward is used and the item is not spawned.
            if (rewardIsMoney)
            {

                int amount = GetMoneyReward();
                // World XP grows by one for every 50 paid, so a reward of 75 adds 1.5.
                WorldManager.Instance.gainedWorldXP += ((float)amount / 50);

                WorldManager.Instance.quotaManager.RPC_AddValue(Mathf.RoundToInt(amount));
                
                if (moneyRewardMulti > 0)
                {
                    // The bonus is paid as extra money on top of the quota value. For example, a
                    // reward of 100 with a bonus of 0.25 adds 25.
                    WorldManager.Instance.RPC_AddMoney(Mathf.RoundToInt((float)amount * moneyRewardMulti));
                }

                WorldManager.Instance.RPC_JobCompletedMessage("$" + Mathf.RoundToInt(amount).ToString());

                
            }
            else if (rewardIsRandomItem)
            {
                // An item reward adds a flat 10 world XP, whatever the item is.
                WorldManager.Instance.gainedWorldXP += 10;
                //spawn item
                GameObject spawnPos = GameObject.FindGameObjectWithTag("RewardSpawn");

                // Spawns the item's drop prefab at the object tagged RewardSpawn, which must exist
                // in the scene.
                Runner.Spawn(randomItem.itemDropPrefab.GetComponent<NetworkObject>(), spawnPos.transform.position, spawnPos.transform.rotation);
                WorldManager.Instance.RPC_JobCompletedMessage(LocalizationManager.GetTranslation(randomItem.itemName));
            }
        }
    }
}
