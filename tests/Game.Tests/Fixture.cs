using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a clean engine and an empty save folder of its own.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
		Engine.Reset();
		GameScenes.Register();
	}

	protected static void Load(int scene)
	{
		SceneManager.LoadScene(scene);
		Engine.Frame();
	}

	/// <summary>The player presses a Rewired action for some frames, lets go, and the game runs on.</summary>
	protected static void PressAction(string action, int frames = 1, int after = 1)
	{
		Rewired.ReInput.SetButton(action, true);
		Engine.RunFrames(frames);
		Rewired.ReInput.SetButton(action, false);
		Engine.RunFrames(after);
	}

	/// <summary>A first visit plays the hideout's intro camera: the player skips it with Escape.</summary>
	protected static void SkipHideoutIntro()
	{
		HideoutIntro intro = UnityEngine.Object.FindObjectOfType<HideoutIntro>();
		Engine.RunUntil(() => !intro.enabled || intro.introCamera.gameObject.activeSelf, 60);
		Input.SetKey(KeyCode.Escape, true);
		Engine.RunFrames(2);
		Input.SetKey(KeyCode.Escape, false);
		Engine.RunFrames(30);
	}

	protected static string ActiveScene => SceneManager.GetActiveScene().name;

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
	}
}
