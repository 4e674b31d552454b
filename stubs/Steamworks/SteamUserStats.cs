// Stand-in for Steamworks.NET's SteamUserStats: achievements and leaderboards kept in memory on this machine, ranks computed from the stored scores.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        internal sealed class Board
        {
            internal string name;
            internal readonly Dictionary<ulong, int> scores = new Dictionary<ulong, int>();
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            // Always returns true in this stub, while Steam returns false before the user's stats
            // arrive or for a name that is not one of the app's achievements.
            pbAchieved = SteamState.Current.achievements.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            SteamState.Current.achievements.Add(pchName);
            return true;
        }

        // Achievements are kept in memory, so there is nothing more to send.
        public static bool StoreStats() => true;

        // Every board name the game asks for counts as set up for the game; it is made on first find.
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            List<Board> boards = SteamState.Current.boards;
            int index = boards.FindIndex(b => b.name == pchLeaderboardName);
            if (index < 0 && !string.IsNullOrEmpty(pchLeaderboardName))
            {
                boards.Add(new Board { name = pchLeaderboardName });
                index = boards.Count - 1;
            }
            return SteamAPI.Call(new LeaderboardFindResult_t
            {
                m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)(index + 1)),
                m_bLeaderboardFound = (byte)(index < 0 ? 0 : 1)
            });
        }

        static Board Find(SteamLeaderboard_t board)
        {
            List<Board> boards = SteamState.Current.boards;
            ulong index = board.m_SteamLeaderboard - 1;
            return index < (ulong)boards.Count ? boards[(int)index] : null;
        }

        /// <summary>
        /// Score details are dropped, so GetDownloadedLeaderboardEntry never fills pDetails, while
        /// Steam stores them with the score.
        /// </summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            Board board = Find(hSteamLeaderboard);
            if (board != null)
            {
                ulong user = SteamUser.LocalUser.m_SteamID;
                bool keepBest = eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;
                if (!keepBest || !board.scores.TryGetValue(user, out int best) || nScore > best) board.scores[user] = nScore;
            }
            return SteamAPI.Call(new LeaderboardScoreUploaded_t { m_bSuccess = (byte)(board != null ? 1 : 0) });
        }

        public static SteamAPICall_t DownloadLeaderboardEntriesForUsers(SteamLeaderboard_t hSteamLeaderboard, CSteamID[] prgUsers, int cUsers)
        {
            Board board = Find(hSteamLeaderboard);
            List<LeaderboardEntry_t> entries = new List<LeaderboardEntry_t>();
            for (int i = 0; board != null && i < cUsers; i++)
            {
                if (!board.scores.TryGetValue(prgUsers[i].m_SteamID, out int score)) continue;
                int rank = 1;
                // Ranks count only higher scores, as on a board sorted descending; a Steam board
                // may be sorted ascending, where lower scores rank first.
                foreach (int other in board.scores.Values) if (other > score) rank++;
                entries.Add(new LeaderboardEntry_t { m_nGlobalRank = rank, m_nScore = score });
            }
            List<LeaderboardEntry_t[]> downloads = SteamState.Current.downloads;
            downloads.Add(entries.ToArray());
            return SteamAPI.Call(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = hSteamLeaderboard,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t((ulong)downloads.Count),
                m_cEntryCount = entries.Count
            });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            List<LeaderboardEntry_t[]> downloads = SteamState.Current.downloads;
            ulong download = hSteamLeaderboardEntries.m_SteamLeaderboardEntries - 1;
            pLeaderboardEntry = default;
            if (download >= (ulong)downloads.Count || index < 0 || index >= downloads[(int)download].Length) return false;
            pLeaderboardEntry = downloads[(int)download][index];
            return true;
        }
    }
}
