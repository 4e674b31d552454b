using Steamworks;
using UnityEngine;
using Xunit;

public class MiscTests : GameTest
{
	[Fact]
	public void AchievementsUnlockAndTheScoreComesBackWithItsRank()
	{
		Load(1); // the main menu brings up Steam
		Assert.True(Engine.RunUntil(() => SteamManager.Instance != null, 60));
		SteamLeaderboard board = SteamManager.Instance.GetComponent<SteamLeaderboard>();
		SteamAchievementManager.UnlockAchievement("DIE");
		board.UploadScore(300, "Normal");
		Engine.RunUntil(() => board.receivedRankAndScore, 10);
		SteamUserStats.GetAchievement("DIE", out bool unlocked);
		Assert.True(unlocked);
		Assert.Equal(300, board.receivedScore);
		Assert.Equal(1, board.globalRank);
		board.UploadScore(120, "Normal");
		Engine.RunUntil(() => board.receivedRankAndScore, 10);
		Assert.Equal(300, board.receivedScore);
	}
}
