/*
 * Submits a score to a named Steam leaderboard and reads back the player's stored score and global
 * rank through three chained asynchronous call results: find the board, upload the score, then
 * download the player's own entry. Each step starts inside the previous step's callback, so
 * results arrive only while SteamManager pumps SteamAPI.RunCallbacks. Callers poll
 * receivedRankAndScore, which becomes true only when the last step succeeds. Any failure logs an
 * error and ends the chain.
 */
using Steamworks;
using UnityEngine;

public class SteamLeaderboard : MonoBehaviour
{
    public bool receivedRankAndScore;
    public int receivedScore;
    public int globalRank;

    SteamLeaderboard_t leaderboard;
    int scoreToUpload;
    CallResult<LeaderboardFindResult_t> findResult;
    CallResult<LeaderboardScoreUploaded_t> uploadResult;
    CallResult<LeaderboardScoresDownloaded_t> downloadResult;

    void Awake()
    {
        // The call results are created once here, so UploadScore must not run before Awake.
        findResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFound);
        uploadResult = CallResult<LeaderboardScoreUploaded_t>.Create(OnScoreUploaded);
        downloadResult = CallResult<LeaderboardScoresDownloaded_t>.Create(OnScoresDownloaded);
    }

    //Uploads the score (Steam keeps the best one), then reads back the best score and the global rank
    public void UploadScore(int score, SecureVariables.SecureString leaderboardName)
    {
        // This is cleared before the Initialized check, so a caller polling without Steam sees
        // false rather than a stale earlier result.
        receivedRankAndScore = false;
        if (!SteamManager.Initialized) return;

        scoreToUpload = score;
        findResult.Set(SteamUserStats.FindLeaderboard(leaderboardName));
    }

    void OnLeaderboardFound(LeaderboardFindResult_t result, bool bIOFailure)
    {
        if (bIOFailure || result.m_bLeaderboardFound == 0)
        {
            Debug.LogError("Failed to find leaderboard");
            return;
        }

        leaderboard = result.m_hSteamLeaderboard;
        // With KeepBest, Steam ignores an upload that doesn't beat the stored score, so the score
        // read back can differ from scoreToUpload.
        uploadResult.Set(SteamUserStats.UploadLeaderboardScore(leaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, scoreToUpload, null, 0));
    }

    void OnScoreUploaded(LeaderboardScoreUploaded_t result, bool bIOFailure)
    {
        if (bIOFailure || result.m_bSuccess == 0)
        {
            Debug.LogError("Failed to upload score");
            return;
        }

        CSteamID[] users = new CSteamID[] { SteamUser.GetSteamID() };
        // Only the local user's entry is requested, so the result holds at most one entry.
        downloadResult.Set(SteamUserStats.DownloadLeaderboardEntriesForUsers(leaderboard, users, users.Length));
    }

    void OnScoresDownloaded(LeaderboardScoresDownloaded_t result, bool bIOFailure)
    {
        LeaderboardEntry_t entry;
        // Index 0 is that single entry, and no extra detail data is read.
        if (bIOFailure || result.m_cEntryCount == 0 || !SteamUserStats.GetDownloadedLeaderboardEntry(result.m_hSteamLeaderboardEntries, 0, out entry, null, 0))
        {
            Debug.LogError("Failed to retrieve leaderboard entry");
            return;
        }

        receivedScore = entry.m_nScore;
        globalRank = entry.m_nGlobalRank;
        receivedRankAndScore = true;
    }
}
