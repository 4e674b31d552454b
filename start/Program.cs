// The program's start: does the engine's part. It loads scene 0, runs the frames and prints each scene that becomes active;
// once the goal is reached the player saves and quits through the pause menu, so the next start continues the game.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public const int MaxFrames = 60 * 60;

	public static int Main()
	{
		Engine.EchoLog = Environment.GetEnvironmentVariable("GAME_LOG") == "1";
		GameScenes.Register();
		SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("Scene " + scene.buildIndex + " active: " + scene.name);
		SceneManager.LoadScene(0);
		bool done = Engine.RunUntil(GameScenes.Reached, MaxFrames);
		Console.WriteLine(done ? "Reached: " + GameScenes.Goal : "Stopped after " + MaxFrames + " frames in " + SceneManager.GetActiveScene().name);
		bool quit = done && GameScenes.QuitToMenu();
		if (done) Console.WriteLine(quit ? "Saved and quit through the pause menu" : "Could not quit through the pause menu");
		Application.Quit();
		return quit ? 0 : 1;
	}
}
