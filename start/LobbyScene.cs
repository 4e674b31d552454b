// The lobby of an online session: the players' places, the lobby player prefab, the host's and everyone's buttons, and a host who starts the game once the lobby shows.
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
	/// <summary>
	/// Builds the online lobby: settings, cursor lock and a networked Lobby with its loading
	/// screen, music, places, player prefab, camera and canvas, then sets up a scripted host that
	/// presses Start game.
	/// </summary>
	static void BuildLobby()
	{
		BuildSettings();
		Add<CursorLockManager>("CursorLockManager");

		Lobby lobby = Add<Lobby>("Lobby");
		lobby.gameObject.AddComponent<NetworkObject>();
		lobby.loadManager = LoadManagerPrefab();
		lobby.randomMusic.Add(new AudioClip { name = "Lobby music" });
		// Four places are children of the lobby, offset 1.5 along local x: 0, 1.5, 3 and 4.5.
		for (int i = 0; i < 4; i++)
		{
			Transform spawn = Child("PlayerSpawn" + i, lobby.gameObject).transform;
			spawn.localPosition = new Vector3(i * 1.5f, 0f, 0f);
			lobby.playerSpawns.Add(spawn);
		}

		NetworkObject player = Prefab<NetworkObject>("LobbyPlayer");
		Blanked(player.gameObject.AddComponent<LobbyPlayer>());
		lobby.lobbyPlayer = player;

		lobby.camera = Child("Camera", lobby.gameObject);
		lobby.camera.tag = "MainCamera";
		lobby.camera.AddComponent<Camera>();
		lobby.camera.AddComponent<CameraFilterPack_Colors_Brightness>().enabled = false;
		lobby.mainCanvas = Child("MainCanvas", lobby.gameObject);
		lobby.mainCanvas.AddComponent<Canvas>();
		lobby.refreshLayout = lobby.mainCanvas.AddComponent<RefreshLayoutUI>();
		lobby.masterClientUI = Child("MasterClientUI", lobby.mainCanvas, false);
		// The Start game button is kept in a local so the scripted host below can click it.
		Button play = MenuButton("Start game", lobby.masterClientUI, lobby.PlayGame);
		lobby.publicPrivateButton = MenuButton("Public or private", lobby.masterClientUI, lobby.ToggleRoomVisibility);
		lobby.publicPrivateButtonTxt = lobby.publicPrivateButton.GetComponentInChildren<TextMeshProUGUI>();
		MenuButton("Invite", lobby.mainCanvas, lobby.InviteFriendsOverlay);
		MenuButton("Copy code", lobby.mainCanvas, lobby.CopySessionName);
		MenuButton("Quit", lobby.mainCanvas, lobby.Quit);
		lobby.startingGameUI = Child("StartingGameUI", lobby.mainCanvas, false);
		lobby.kickButton = Add<LobbyKickButton>("KickButton", lobby.mainCanvas);
		lobby.kickButton.lobby = lobby;
		lobby.kickButton.nicknameTxt = Add<TextMeshProUGUI>("Nickname", lobby.kickButton.gameObject);
		lobby.kickButton.gameObject.AddComponent<Button>().onClick.AddListener(lobby.kickButton.Click);
		// The kick button is hidden only after its nickname text and click listener are wired.
		lobby.kickButton.gameObject.SetActive(false);
		Blanked(lobby);

		// Minus one marks that the host buttons have not been seen shown yet. Once set it is never
		// reset, so hiding and showing them again does not restart the count.
		int shownAt = -1;
		s_Player = () =>
		{
			// Does nothing while the lobby is destroyed (Unity's null check) or the host buttons
			// are hidden. Play is clicked only on the call where exactly ReactionFrames have
			// passed: first seen at frame 200, it is clicked at frame 230.
			if (lobby == null || !lobby.masterClientUI.activeInHierarchy) return;
			if (shownAt < 0) shownAt = Time.frameCount;
			if (Time.frameCount - shownAt == ReactionFrames) Click(play);
		};
	}
}
