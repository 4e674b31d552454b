/*
 * Plays the game from its first scene through startup, advancing frames with Engine, and checks
 * three paths. The logos fade in one at a time before the main menu loads, Escape skips straight
 * to the menu, and a new single-player game loads scenes in order and ends with a locally
 * controlled player on the network manager's runner.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartupTests : GameTest
{
	[Fact]
	public void LogosFadeInAndOutInTurnThenTheMenuLoads()
	{
		Load(0);
		Engine.Frame();
		List<CanvasGroup> logos = Object.FindObjectOfType<LogosScene>().logos;
		var shown = new List<int>();
		bool bothVisible = false;
		Engine.RunUntil(() =>
		{
			for (int i = 0; i < logos.Count; i++)
			{
				if (logos[i].alpha > 0.9f && !shown.Contains(i)) shown.Add(i);
			}
			// The |= latches a single frame where both logos show at once.
			bothVisible |= logos[0].alpha > 0.01f && logos[1].alpha > 0.01f;
			return ActiveScene == "MainMenu";
		}, 60 * 20);
		// An index is recorded the first time its alpha passes 0.9, so this order means logo 0
		// peaked first.
		Assert.Equal(new[] { 0, 1 }, shown);
		Assert.False(bothVisible);
		Assert.Equal("MainMenu", ActiveScene);
	}

	[Fact]
	public void EscapeSkipsTheLogosToTheMenu()
	{
		Load(0);
		Engine.RunFrames(20);
		Assert.Equal("Logos", ActiveScene);
		ReInput.SetButton("Escape", true);
		Engine.RunFrames(2);
		Assert.Equal("MainMenu", ActiveScene);
	}

	[Fact]
	public void ANewSinglePlayerGameGoesThroughThePrisonToTheHideoutWithThePlayerSpawned()
	{
		var scenes = new List<string>();
		UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = (scene, mode) => scenes.Add(scene.name);
		SceneManager.sceneLoaded += loaded;
		Load(0);
		bool reached = Engine.RunUntil(GameScenes.Reached, Program.MaxFrames);
		// The handler is removed before the asserts so a failure cannot leave it attached to later
		// tests.
		SceneManager.sceneLoaded -= loaded;
		Assert.True(reached);
		Assert.Equal(new[] { "Logos", "MainMenu", "PrisonScene", "PlayerHideout" }, scenes);
		FPP_Player player = WorldManager.Instance.localPlayer;
		Assert.True(player.HasInputAuthority);
		Assert.Same(player.Runner, NetworkManager.Instance.runner);
	}
}
