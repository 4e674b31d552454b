/*
 * Keeps the list of bonuses and penalties and changes their state only on the state authority.
 * ActivateBonus turns matching entries on, awards world XP and asks each player to recompute bonus
 * values. ActivateQuotaPenalty subtracts from the quota. Penalty notices go out as RPCs that play
 * a sound and show a translated message wherever a local player exists. Save, load and reset use
 * the ES3 cache, and LoadBonuses sets bonusesLoaded after reading the flags.
 */
using Fusion;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BonusesManager : NetworkBehaviour
{
    public List<BonusPenalty> allBonuses;
    [Networked] public bool bonusesLoaded { get; set; }

    public AudioClip penaltyClip;


    /// <summary>
    /// Does nothing on peers without state authority. Every entry with the given name that is still
    /// inactive is turned on, so a duplicated name activates each copy and grants 10 world XP per
    /// copy. An already active bonus grants nothing.
    /// </summary>
    public void ActivateBonus(string bonusName)
    {
        if (!HasStateAuthority)
            return;

        WorldManager w = WorldManager.Instance;

        foreach (BonusPenalty bonus in allBonuses)
        {
            if (bonus.bonusName == bonusName && !bonus.isActive)
            {
                bonus.isActive = true;
                w.gainedWorldXP += 10;

                if (bonus.isPenalty)
                {
                    RPC_ShowPenaltyMessage(bonus.bonusDesc);
                }

            }
        }

        // The cut and the player bonus values are recalculated after the loop, even when no entry
        // was activated.
        if (w.localPlayer != null)
        {
            w.quotaManager.RefreshCut(); //Refresh cut if bonus did something to it

            foreach(GameObject player in w.allPlayers) //Refresh bonuses so it will be able to read bonus values
            {
                player.GetComponent<FPP_Player>().RPC_CalculateBonuses();
            }
        }
    }

    public void ActivateQuotaPenalty(int penalty, string reason) //Applies penalty to quota value
    {
        if (!HasStateAuthority)
            return;

        WorldManager w = WorldManager.Instance;

        // The penalty is negated, so passing 50 lowers the quota value by 50.
        w.quotaManager.RPC_AddValue(-penalty);

        RPC_ShowQuotaPenaltyMessage(penalty, reason);
    }

    /// <summary>
    /// Returns true if any entry with that name is active; an empty list or an unknown name gives
    /// false.
    /// </summary>
    public bool CheckIfBonusActive(string bonusName)
    {
        bool active = false;

        foreach (BonusPenalty bonus in allBonuses)
        {
            if (bonus.bonusName == bonusName && bonus.isActive)
            {
                active = true;
            }
        }

        return active;
    }

    /// <summary>
    /// Returns true for an empty list, since no entry can then be inactive.
    /// </summary>
    public bool allBonusesActive()
    {
        bool toReturn = true;

        foreach (BonusPenalty bonus in allBonuses)
        {
            if (!bonus.isActive)
            {
                toReturn = false;
            }
        }

        return toReturn;
    }

    [Rpc]
    public void RPC_ShowPenaltyMessage(string penalty)
    {
        WorldManager w = WorldManager.Instance;

        if (w.localPlayer != null)
        {
            w.localPlayer.sfxSource.PlayOneShot(penaltyClip);
            w.localPlayer.ShowMessage(I2.Loc.LocalizationManager.GetTranslation("you receive penalty") + ": " + I2.Loc.LocalizationManager.GetTranslation(penalty), 4.5f, "bad", false);
        }
    }

    [Rpc]
    public void RPC_ShowQuotaPenaltyMessage(int penalty, string reason)
    {
        WorldManager w = WorldManager.Instance;

        if (w.localPlayer != null)
        {
            w.localPlayer.sfxSource.PlayOneShot(penaltyClip);
            string pen = I2.Loc.LocalizationManager.GetTranslation("you receive quota penalty");
            // Fills the [x] placeholder in the translated text, so a penalty of 200 appears as
            // [$200].
            pen = pen.Replace("[x]", "[$" + penalty.ToString() + "]");
            w.localPlayer.ShowMessage(pen + " " + I2.Loc.LocalizationManager.GetTranslation(reason), 5f, "bad", false);
        }
    }

    /// <summary>
    /// Writes false into the cache for each bonus but leaves the in-memory isActive flags
    /// unchanged; those change only when LoadBonuses reads the cache again.
    /// </summary>
    public void ResetBonuses()
    {
        if (HasStateAuthority)
        {
            ES3Settings settings = new ES3Settings(ES3.Location.Cache);

            for (int i =0; i < allBonuses.Count; i++)
            {
                bool load = true;

                if (WorldManager.Instance.victoryManager.CheckIfRewardUnlocked("goldenCardSaveReward"))
                {
                    // With the golden card reward, a bonus whose name contains "card" keeps its
                    // cached value when Random.Range(0, 100) returns 0 to 25, which is 26 of the
                    // 100 possible results.
                    if (allBonuses[i].bonusName.Contains("card") && (UnityEngine.Random.Range(0, 100) <= 25))
                    {
                        load = false; //golden cards victory reward
                    }
                }

                if (load)
                {
                    ES3.Save<bool>("Bonus_" + allBonuses[i].bonusName, false, settings);
                }
            }
        }
    }

    public void SaveBonuses()
    {
        if (HasStateAuthority)
        {
            ES3Settings settings = new ES3Settings(ES3.Location.Cache);

            for (int i = 0; i < allBonuses.Count; i++)
            {
                allBonuses[i].SaveBonus(settings);
            }
        }
    }

    public void LoadBonuses()
    {
        if (HasStateAuthority)
        {
            ES3Settings settings = new ES3Settings(ES3.Location.Cache);

            for (int i = 0; i < allBonuses.Count; i++)
            {
                allBonuses[i].LoadBonus(settings);
            }

            bonusesLoaded = true;
        }
    }
}
