/*
 * Defines the rules for each game mode and a networked selector over them. LoadGameMode reads the
 * chosen index from the ES3 cache into the networked currentGameMode. GetGameMode looks that index
 * up in gameModes, so the index must stay inside the list. CheckVictoryByLocations uses the active
 * mode's flag to trigger victory once every available possession has its rewards claimed. GetDebt
 * totals the quotas across all tiers of a given mode.
 */
using UnityEngine;
using System.Collections.Generic;
using Fusion;
using System.Linq;
using SecureVariables;

/// <summary>
/// Serializable settings for one mode, where the Secure types are read as plain int, float or bool
/// values.
/// </summary>
[System.Serializable]
public class Game_Mode
{
    public string modeName;
    public bool showTextInMenu;
    public Color32 modeTextColor;

    public SecureBool lockDifficulty;
    public SecureInt difficultyToLockOn;
    public SecureBool skipJailScene;

    public SecureString achievementOnVictory;
    public SecureString leaderboard = "CRIME_SCORE";

    public List<VA_Sequence> customSequenceOnStart;
    public float customSequenceStartDelay;

    public SecureBool loseEverythingOnQuotaFail;
    public SecureBool noTimeLimitAndDebt;
    public SecureBool lootRespawnsEveryNight;

    public SecureBool allWorldRewardsUnlocked;//posessions unlocked with prefs
    public SecureBool victoryIfAllLocationsCompleted;
    public SecureBool noVictoryConditions;

    public SecureInt startingQuota = 1000;
    public SecureInt increaseQuotaBy = 1000;
    public SecureInt maxTier = 9;

    public SecureFloat scoreMultiplier = 1f;//score gets multiplied by this
    public SecureFloat maxTimeScore = 100000f;
    public SecureFloat multiplyScoredGameTimeBy = 10f;
}
public class GameModes : NetworkBehaviour
{
    public List<Game_Mode> gameModes;
    [Networked]
    public int currentGameMode { get; set; }

    [Header("Voice sequences")]
    public List<VA_Sequence> victorySequence;
    public List<VA_Sequence> restartSequence;
    public List<VA_Sequence> quotaFailSequences;
    public List<VA_Sequence> sequenceOnMapBounds;
    public List<VA_Sequence> sequenceOnMapBoundsDeath;

    public void LoadGameMode()
    {
        ES3Settings settings = new ES3Settings(ES3.Location.Cache);
        // Falls back to mode 0 when the cache holds no GameMode key.
        currentGameMode = ES3.Load("GameMode", defaultValue:0, settings);
    }

    public void CheckVictoryByLocations()
    {
        if (GetGameMode().victoryIfAllLocationsCompleted)
        {
            GameObject[] list = GameObject.FindGameObjectsWithTag("PosessionScript");
            List<Posession> reward = new List<Posession>();
            foreach (GameObject ob in list)
            {
                if (!ob.GetComponent<Posession>().unavailable)
                    reward.Add(ob.GetComponent<Posession>());
            }

            int completed = 0;
            foreach (Posession rw in reward)
            {
                if (rw.rewardsClaimed)
                    completed++;
            }

            // With no available possessions, reward.Count is 0 and the check passes, so victory
            // fires.
            if (completed >= reward.Count)
                WorldManager.Instance.victoryManager.RPC_ActivateVictory();
        }
    }

    public int GetDebt(int gameModeIndex)
    {
        Game_Mode gameMode = gameModes[gameModeIndex];

        int start = gameMode.startingQuota;
        int last = gameMode.startingQuota+((gameMode.maxTier - 1) * gameMode.increaseQuotaBy);
        // This is the sum of an arithmetic series: with the defaults 1000 and 1000 over 9 tiers,
        // last is 9000 and the debt is 9 * 10000 / 2 = 45000.
        return gameMode.maxTier * (start + last) / 2;//maths formula to get sum of all terms up to tier being cleared
    }

    public Game_Mode GetGameMode()
    {
        return gameModes[currentGameMode];
    }
}
