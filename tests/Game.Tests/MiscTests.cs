/*
 * Plays two scenes of the running game and checks the results. The first covers Steam achievements
 * and leaderboard uploads. The second covers the colour codes in a refused interaction prompt and
 * in the pinboard summary, reusing the hideout helpers of HideoutAndProgressTests.
 */
using System.Linq;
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
		// A second, lower upload of 120 must leave the received score at 300, so the board keeps
		// the better score and not the latest one.
		board.UploadScore(120, "Normal");
		Engine.RunUntil(() => board.receivedRankAndScore, 10);
		Assert.Equal(300, board.receivedScore);
	}

	[Fact]
	public void RefusalsAndThePinboardSummaryShowTheirColouredPartsInOpaqueColours()
	{
		HideoutAndProgressTests.ReachHideout();
		WeedRack rack = Object.FindObjectOfType<WeedRack>();
		HideoutAndProgressTests.Face(rack.GetComponent<Collider>().bounds.center);
		Assert.True(Engine.RunUntil(() => Player.currentDetected == rack.gameObject, 30));
		Engine.Frame();
		string prompt = string.Join("\n", Player.interactUI.spawnedPrompts.Select(p => p.GetComponent<InteractPrompt>().text.text));
		Assert.Contains("required skill: <color=#", prompt);
		// The colour must be six hex digits followed by FF, a fully opaque alpha; the next check
		// also rules out an all-zero colour code in the summary.
		Assert.Matches("<color=#[0-9A-F]{6}FF>weedKeeperSkill<", prompt);

		Pinboard pinboard = HideoutAndProgressTests.OpenPinboard();
		HideoutAndProgressTests.Click(pinboard, GameScenes.Location);
		Assert.Contains("quota <color=#", pinboard.summaryTxt.text);
		Assert.DoesNotContain("00000000", pinboard.summaryTxt.text);
	}
}
