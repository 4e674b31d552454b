// The program's start: does the engine's part. It loads scene 0, runs the frames and prints each scene that becomes active.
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
		Application.Quit();
		Console.WriteLine(done ? "Reached: " + GameScenes.Goal : "Stopped after " + MaxFrames + " frames in " + SceneManager.GetActiveScene().name);
		return done ? 0 : 1;
	}
}
