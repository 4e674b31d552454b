using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuAndSaveTests : GameTest
{
	/// <summary>Starts the program from scene 0 (as a new run does) and plays to the hideout; returns the scenes it went through.</summary>
	static List<string> PlayToHideout()
	{
		var scenes = new List<string>();
		UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = (scene, mode) => scenes.Add(scene.name);
		SceneManager.sceneLoaded += loaded;
		Load(0);
		bool reached = Engine.RunUntil(GameScenes.Reached, Program.MaxFrames);
		SceneManager.sceneLoaded -= loaded;
		Assert.True(reached);
		return scenes;
	}

	static WorldManager WM => WorldManager.Instance;

	[Fact]
	public void QuittingThroughThePauseMenuSavesSoTheNextRunContinuesTheGame()
	{
		PlayToHideout();
		Assert.Equal(500, (int)WM.sharedMoneySecured);
		WM.RPC_AddMoney(750);
		Assert.True(GameScenes.QuitToMenu());

		Engine.Reset();
		GameScenes.Register();
		Assert.Equal(new[] { "Logos", "MainMenu", "PlayerHideout" }, PlayToHideout());
		Assert.Equal(1250, (int)WM.sharedMoneySecured);
	}
}
