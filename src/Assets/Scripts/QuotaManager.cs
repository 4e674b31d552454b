/*
 * Tracks quota tiers, debt, deadline days, the player's cut and the hot item for the session.
 * Quota, debt and day values are written to SecureInt fields, and on the state authority Update
 * copies them into the matching Networked properties each frame. The Networked copies are only
 * ever assigned from the secured ones. NextTier advances the game: it sets the new deadline,
 * charges the finished tier's quota against the debt, raises the tier and required quota, then
 * resets bonuses, abilities, challenges, shop stock, hot item, location security and the cut.
 */
using Fusion;
using System.Collections.Generic;
using UnityEngine;

public class QuotaManager : NetworkBehaviour
{  
    [Networked] public int currentTier {get;set;}
    [Networked] public int currentQuota {get;set;}
    /// <summary>
    /// Authoritative value; UpdateSecuredValues copies it into currentQuota, and the other
    /// SecureInt fields pair with their properties the same way.
    /// </summary>
    public SecureVariables.SecureInt currentQuotaSecured;
    [Networked] public int requiredQuota {get;set;}
    public SecureVariables.SecureInt requiredQuotaSecured;
    [Networked] public int remainingDebt {get;set;}
    public SecureVariables.SecureInt remainingDebtSecured;
    [Networked] public int daysRemaining {get;set;} = 3;

    public SecureVariables.SecureInt daysRemainingSecured;
    [Networked] public float yourCut {get;set;} = 25;

    /// <summary>
    /// Makes the victory-reward lookup run once per instance; later calls reuse cutIncreaseReward.
    /// </summary>
    private bool checkedReward;
    private int cutIncreaseReward;
    [Networked] public int currentHotItem {get;set;} = -1;
    public List<Item> randomHotItems;

    WorldManager WM;
    // Start is called before the first frame update
    void Start()
    {
        WM = WorldManager.Instance;
    }

    public void CheckCutReward()
    {
        if(checkedReward == false)
        {
            checkedReward = true;
            if(WM.victoryManager.CheckIfRewardUnlocked("increaseCutReward2") == true)
                cutIncreaseReward = 10;
            else if(WM.victoryManager.CheckIfRewardUnlocked("increaseCutReward") == true)
                cutIncreaseReward = 5;
            else
                cutIncreaseReward = 0;
        }
        // Runs on every call, so callers must reset yourCut first, as RefreshCut does. Example:
        // base cut 25 with increaseCutReward2 unlocked gives 35.
        yourCut += cutIncreaseReward;
    }

    public void RandomizeHotItem()
    {
        // The int overload excludes the max, so with three hot items the index is 0, 1 or 2.
        currentHotItem = Random.Range(0,randomHotItems.Count);
    }

    public int ReturnCurrentQuota()
    {
        Game_Mode current_mode = WM.gameModes.GetGameMode();
        // Tier 1 gets the starting quota. Example: starting quota 1000, increase 500, tier 3 gives
        // 1000 + 2 * 500 = 2000.
        return current_mode.startingQuota + (currentTier - 1) * current_mode.increaseQuotaBy;
    }

    public int GetDaysRemaining()
    {
        Game_Mode current_mode = WM.gameModes.GetGameMode();
        // The deadline always starts at 3 days. Each active bonus with a positive
        // increaseQuotaDeadline adds to it, so one active bonus of 2 gives 5.
        int currentDayCount = 3;

        foreach(BonusPenalty bonus in WM.bonusManager.allBonuses)
        {
            if(bonus.isActive == true)
            {
                if(bonus.increaseQuotaDeadline > 0)
                    currentDayCount += bonus.increaseQuotaDeadline;
            }
        }
        return currentDayCount;
    }

    [Rpc]
    public void RPC_AddValue(int val)
    {
        // Only the state authority changes the value. The total is clamped at zero, so a quota of
        // 100 plus -150 becomes 0.
        if(HasStateAuthority)
        {
            currentQuotaSecured = currentQuotaSecured + val;
            if(currentQuotaSecured < 0)
                currentQuotaSecured = 0;
        }
    }

    public int CalculateRemainingDebt()
    {
        Game_Mode current_mode = WM.gameModes.GetGameMode();
        int currentPreset = WM.gameModes.currentGameMode;
        // Debt is looked up by the game-mode preset index.
        return WM.gameModes.GetDebt(currentPreset);
    }

    public void NextTier()
    {
        daysRemainingSecured = GetDaysRemaining();
        currentQuotaSecured = 0;
        // This must run before currentTier++, so the quota of the tier just finished is charged.
        // Swapped, it would charge the next tier's higher quota.
        remainingDebtSecured -= ReturnCurrentQuota();
        currentTier++;
        // The tier is already incremented here, so this is the new tier's target.
        requiredQuotaSecured = ReturnCurrentQuota();
        WM.difficultyManager.difficultyLocked = false;
        WM.exchangeCreditsAmount = 0;

        foreach(BonusPenalty bonus in WM.bonusManager.allBonuses)
        {
            if(bonus.resetAfterNextQuota == true)
            {
                bonus.isActive = false;
            }
        }
        WM.RPC_ResetAbilities();

        int currentPreset = WM.difficultyManager.currentPreset;
        // The bound is inclusive, so every preset up to the current one advances its challenge.
        // With preset 2, three RPCs are sent.
        for (int i = 0; i <= currentPreset; i++)
        {
            DifficultyPreset diff = WM.difficultyManager.presets[i];
            WM.challengesManager.RPC_AdvanceChallenge(diff.sendMessageOnComplete);
        }

        WM.challengesManager.RPC_AutoAdvanceQuota();
        WM.challengesManager.ActivateRandomChallenges();
        Computer.Instance.RestockItems();
        RandomizeHotItem();
        ResetSecurity();
        // This runs after expiring bonuses were deactivated above, so they no longer add to the
        // new cut.
        RefreshCut();
    }

    public void ResetSecurity()
    {
        // Flags are saved to the ES3 cache location. Each location with a non-empty securityPref
        // gets false.
        ES3Settings localSettings = new ES3Settings(ES3.Location.Cache);
        foreach(Location loc in WM.locations)
        {
            if(loc.securityPref != "")
            {
                ES3.Save<bool>(loc.securityPref,false,localSettings);
            }
        }
        foreach(GameObject posession in GameObject.FindGameObjectsWithTag("PosessionScript"))
        {
           posession.GetComponent<Posession>().ResetSecurityLevel();
        }

        GameObject pinboard = GameObject.FindGameObjectWithTag("Pinboard");
        // Passing true also includes inactive buttons, so hidden ones refresh too.
        foreach(LocationButton loc_button in pinboard.GetComponentsInChildren<LocationButton>(true))
        {
            loc_button.Refresh();
        }
    }

    public void RefreshCut()
    {
        // The cut is rebuilt from the preset's base each time, so repeated calls do not stack.
        // Example: base 20, reward 5 and an active +3 bonus give 28.
        yourCut = WM.difficultyManager.presets[WM.difficultyManager.currentPreset].baseCut;
        CheckCutReward();

        foreach(BonusPenalty bonus in WM.bonusManager.allBonuses)
        {
            if(bonus.isActive == true)
                yourCut += bonus.increaseCutBy;
        }
    }

    void UpdateSecuredValues()
    {
        // The copy is one-way, from secured to networked. Writes made directly to the Networked
        // properties are overwritten on the next authority frame.
        requiredQuota = requiredQuotaSecured;
        currentQuota = currentQuotaSecured;
        remainingDebt = remainingDebtSecured;
        daysRemaining = daysRemainingSecured;
    }

    private void Update()
    {
        if (HasStateAuthority)
        {
            UpdateSecuredValues();
        }
    }
}
