// The scenes of the build, and what a scene file would hold: the start builds, in code, the objects that the game's code looks up or that carry its components.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class GameScenes
{
	public static readonly string[] Build = { "Logos", "MainMenu" };

	/// <summary>What a run of the start goes for.</summary>
	public static string Goal => "MainMenu";

	public static bool Reached() => SceneManager.GetActiveScene().name == Goal;

	public static void Register()
	{
		Engine.Scenes.Clear();
		Engine.Scenes.AddRange(Build);
		Engine.BuildScene = scene =>
		{
			switch (scene.name)
			{
				case "Logos":
					BuildLogos();
					break;
			}
		};
	}

	/// <summary>A component on a new object of the scene, its engine references given blank placeholders.</summary>
	public static T Add<T>(string name, GameObject parent = null) where T : Component
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		T c = go.AddComponent<T>();
		return c;
	}

	static T Blanked<T>(T c) where T : Object
	{
		Engine.FillBlanks(c);
		return c;
	}

	static void BuildSettings()
	{
		GameSettings settings = Add<GameSettings>("GameSettings");
		Blanked(settings);
		settings.volume = null;
	}

	static void BuildLogos()
	{
		BuildSettings();
		LogosScene logos = Add<LogosScene>("LogosScene");
		for (int i = 0; i < 2; i++)
		{
			logos.logos.Add(Add<CanvasGroup>("Logo" + i, logos.gameObject));
			logos.timePerLogo.Add(1.5f);
		}
	}
}
