// The menus and saves: the player's pause menu, and the end of a session as a player ends it (Escape, then the pause menu's Quit).
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class GameScenes
{
	/// <summary>The pause menu on the player prefab, under its pause canvas, with its main page and buttons.</summary>
	static void BuildPauseMenu(FPP_Player player)
	{
		GameObject root = player.gameObject;
		player.radialMenuManager = Add<RadialMenuManager>("RadialMenus", root);
		player.radialMenuManager.player = player;
		player.pauseMainObj = Child("Pause", root, false);
		player.pauseCanvas = Child("PauseCanvas", player.pauseMainObj, false);
		player.pauseCanvas.AddComponent<Canvas>();
		PauseMenu pause = Add<PauseMenu>("PauseMenu", player.pauseCanvas);
		player.pauseMenu = pause;
		pause.player = player;
		pause.layoutRefresh = pause.gameObject.AddComponent<RefreshLayoutUI>();
		GameObject main = Child("Main", pause.gameObject, false);
		pause.pages.Add(main);
		pause.quitGameButton = MenuButton("Quit", main, pause.QuitClick);
		pause.quitGameButton.gameObject.AddComponent<ButtonInformation>();
		pause.returnToLobbyButton = MenuButton("Return to lobby", main, pause.ReturnToLobby);
		Blanked(pause);
	}

	/// <summary>Ends the session as the player does: "Escape" opens the pause menu, its Quit button saves and goes back to the menu.</summary>
	public static bool QuitToMenu()
	{
		FPP_Player player = WorldManager.Instance.localPlayer;
		ReInput.SetButton("Escape", true);
		bool paused = Engine.RunUntil(() => player.pauseActive, ReactionFrames);
		ReInput.SetButton("Escape", false);
		if (!paused) return false;
		Engine.RunFrames(ReactionFrames);
		Click(player.pauseMenu.quitGameButton);
		return Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", ReactionFrames * 4);
	}
}
