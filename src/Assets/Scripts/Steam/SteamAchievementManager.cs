/*
 * Unlocks a Steam achievement by ID. Nothing happens if Steam isn't initialized, the ID is empty,
 * or the achievement is already held. StoreStats runs only after a successful set.
 */
using Steamworks;
using UnityEngine;

public static class SteamAchievementManager
{
    public static void UnlockAchievement(string achievementID)
    {
        if (!SteamManager.Initialized || string.IsNullOrEmpty(achievementID)) return;

        bool achieved;
        if (SteamUserStats.GetAchievement(achievementID, out achieved) && achieved) return;

        if (SteamUserStats.SetAchievement(achievementID))
        {
            SteamUserStats.StoreStats();
        }
        else
        {
            Debug.LogWarning("Could not unlock achievement: " + achievementID);
        }
    }
}
