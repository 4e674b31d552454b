/*
 * Shows a game mode's localized name and, each time the object is enabled, looks up the local
 * Steam user's entry on that mode's leaderboard. The lookup is two chained asynchronous Steam
 * calls: find the leaderboard by name, then download the entry for the current user. Each result
 * arrives through a CallResult callback. When an entry is found, its rank and score are logged and
 * DisplayStats refreshes the layout.
 */
using I2.Loc;
using Steamworks;
using TMPro;
using UnityEngine;

public class MenuModeStats : MonoBehaviour
{
    public MainMenu menu;
    public int gameModeIndex;
    public TextMeshProUGUI nameTxt;
    public TextMeshProUGUI statsTxt;
    SteamManager steamManager;
    private SteamLeaderboard_t m_Leaderboard;
    private CallResult<LeaderboardFindResult_t> m_FindLeaderboardResult;
    private CallResult<LeaderboardScoresDownloaded_t> m_DownloadScoresResult;
    /// <summary>
    /// Set once a leaderboard handle has been found; RetrieveUserRank refuses to run before that.
    /// </summary>
    private bool m_IsLeaderboardReady = false;

    private string LEADERBOARD_NAME;
    public RefreshLayoutUI refreshLayout;

    void Start()
    {


    }
    void OnEnable()
    {
        // gameModeIndex must be a valid index into the prefab's gameModes list, or this throws
        // before any Steam call is made.
        nameTxt.text = LocalizationManager.GetTranslation(menu.gameModesPrefab.gameModes[gameModeIndex].modeName);
        statsTxt.text = LocalizationManager.GetTranslation("loading...");

        LEADERBOARD_NAME = menu.gameModesPrefab.gameModes[gameModeIndex].leaderboard;

        // A new CallResult is created on every enable, replacing the one from any earlier enable.
        m_FindLeaderboardResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
        FindLeaderboard();
    }

    private void FindLeaderboard()
    {
        SteamAPICall_t handle = SteamUserStats.FindLeaderboard(LEADERBOARD_NAME);
        // Set binds the returned handle to the callback, which Steam invokes later once the call
        // completes.
        m_FindLeaderboardResult.Set(handle);
        Debug.Log("Searching for leaderboard: " + LEADERBOARD_NAME);
    }

    private void OnLeaderboardFindResult(LeaderboardFindResult_t result, bool bIOFailure)
    {
        // An I/O failure or a zero found flag leaves no usable handle, so the rank request is
        // skipped and the stats text keeps the loading message.
        if (bIOFailure || result.m_bLeaderboardFound == 0)
        {
            Debug.LogError("Failed to find leaderboard: " + LEADERBOARD_NAME);
            return;
        }

        m_Leaderboard = result.m_hSteamLeaderboard;
        m_IsLeaderboardReady = true;
        Debug.Log("Leaderboard found: " + LEADERBOARD_NAME);

        // Retrieve the user's rank
        RetrieveUserRank();
    }

    private void RetrieveUserRank()
    {
        if (!m_IsLeaderboardReady)
        {
            Debug.LogError("Leaderboard not ready yet.");
            return;
        }

        CSteamID localUserSteamID = SteamUser.GetSteamID();
        // Only one user is requested, so at most one entry comes back, and it is read at index 0
        // below.
        CSteamID[] steamIdArray = new CSteamID[] { localUserSteamID };
        m_DownloadScoresResult = CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardScoresDownloaded);
        SteamAPICall_t handle = SteamUserStats.DownloadLeaderboardEntriesForUsers(m_Leaderboard, steamIdArray, steamIdArray.Length);
        m_DownloadScoresResult.Set(handle);

        Debug.Log("Requesting rank for user: " + localUserSteamID);
    }

    private void OnLeaderboardScoresDownloaded(LeaderboardScoresDownloaded_t result, bool bIOFailure)
    {
        if (bIOFailure || result.m_cEntryCount == 0)
        {
            Debug.LogError("Failed to retrieve leaderboard entry or no entry exists.");
            return;
        }

        LeaderboardEntry_t entry;
        // Passing null and 0 asks for the entry without any extra detail values.
        if (SteamUserStats.GetDownloadedLeaderboardEntry(result.m_hSteamLeaderboardEntries, 0, out entry, null, 0))
        {
            int rank = entry.m_nGlobalRank;
            int score = entry.m_nScore;
            Debug.Log($"User Rank: {rank}, Score: {score}");

            DisplayStats(score, rank);

        }
        else
        {
            Debug.LogError("Failed to get leaderboard entry details.");
        }
    }

    public void DisplayStats(int score, int globalRank)
    {
        refreshLayout.RefreshImmediately();
    }
}
