/*
 * Drives the game through its real scenes and checks the menus, Steam lobbies, Fusion sessions,
 * lobby, pause menu, chat feed and scoreboard. Each test loads with Load(0), directly or through
 * HostOnlineToLobby, and then advances the engine with Engine.RunUntil or RunFrames, so every wait
 * is bounded by a frame count and its result is asserted. The helpers at the end hold the shared
 * steps: they wait for a named menu page to become active before clicking a named button under it,
 * create and search Steam lobbies by pumping Steam callbacks, type chat and read its feed, and aim
 * the player's camera. The tests act through input and clicks, then read state from singletons
 * such as NetworkManager.Instance, WorldManager.Instance and SteamManager.Instance, and from
 * PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Fusion;
using Photon.Voice.Unity;
using Rewired;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SessionTests : GameTest
{
	[Fact]
	public void HostingOnlineGoesFromTheMenuThroughTheLobbyToTheHideoutInASharedSessionOfTheChosenRegion()
	{
		// Scene names are recorded in load order; subscribing before Load(0) captures the very
		// first scene as well.
		var scenes = new List<string>();
		UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = (scene, mode) => scenes.Add(scene.name);
		SceneManager.sceneLoaded += loaded;
		Load(0);
		ClickOnPage("OFFLINE OR ONLINE", "Online");
		ClickOnPage("MAIN", "Region");
		ClickOnPage("REGION", "asia");
		// The handler is removed before asserting, so a failed assertion cannot leave it on the
		// static sceneLoaded event, where it would keep adding later tests' loads to this list.
		bool reached = Engine.RunUntil(GameScenes.Reached, Program.MaxFrames);
		SceneManager.sceneLoaded -= loaded;

		Assert.True(reached);
		// The order is exact, so PrisonScene must load between MainMenu and Lobby.
		Assert.Equal(new[] { "Logos", "MainMenu", "PrisonScene", "Lobby", "PlayerHideout" }, scenes);
		NetworkRunner runner = NetworkManager.Instance.runner;
		Assert.True(runner.IsSharedModeMasterClient);
		Assert.False(runner.IsSinglePlayer);
		Assert.True(WorldManager.Instance.isMasterClient);
		// The session name carries its region as a dash suffix, the same shape as the invite codes
		// used below.
		Assert.EndsWith("-asia", runner.SessionInfo.Name);
		Assert.Equal("asia", runner.SessionInfo.Region);
		var lobby = new CSteamID(SteamManager.Instance.current_lobbyID);
		// The Steam lobby's roomName is the session name itself, which is what a lobby browser or
		// an invite uses to join.
		Assert.Equal(runner.SessionInfo.Name, SteamMatchmaking.GetLobbyData(lobby, "roomName"));
		Assert.Equal("asia", SteamMatchmaking.GetLobbyData(lobby, "region"));
		Assert.Equal(SteamUser.GetSteamID().ToString(), SteamMatchmaking.GetLobbyData(lobby, "hostSteamID"));
	}

	[Fact]
	public void TheRegionPageShowsEachRegionsPingAndAutoPicksTheLowest()
	{
		Load(0);
		ClickOnPage("OFFLINE OR ONLINE", "Online");
		ClickOnPage("MAIN", "Region");
		Engine.RunFrames(40);
		// Each label must match the whole pattern, for example "Ping: <color=#00FF00>42</color>"
		// gives 42. Any other form leaves the group empty and int.Parse throws. ToDictionary also
		// throws if two buttons share a region code.
		var pings = Object.FindObjectsOfType<RegionButton>().ToDictionary(r => r.regionCode, r => int.Parse(Regex.Match(r.regionPingTxt.text, @"^Ping: <color=#\w{6}>(\d+)</color>$").Groups[1].Value));
		Assert.Equal(new[] { "asia", "eu", "us" }, pings.Keys.OrderBy(k => k));
		// The pings must all differ, so the lowest one, and therefore the region Auto should
		// choose, is unambiguous.
		Assert.Equal(pings.Count, pings.Values.Distinct().Count());
		ClickOnPage("REGION", "Auto");
		MainMenu menu = Object.FindObjectOfType<MainMenu>();
		// OrderBy sorts ascending, so First is the region with the smallest ping.
		Assert.Equal(pings.OrderBy(p => p.Value).First().Key, menu.preferredRegion);
		Assert.Equal(menu.preferredRegion, PlayerPrefs.GetString("Region"));
		Assert.True(menu.pages.Find(p => p.name == "MAIN").activeSelf);
	}

	[Fact]
	public void AnInviteCodeOfTenCharactersJoinsItsRegionAndARoomNoOneHostsHereSendsBackToTheMenu()
	{
		Load(0);
		ClickOnPage("OFFLINE OR ONLINE", "Online");
		WaitForPage("MAIN");
		MainMenu menu = Object.FindObjectOfType<MainMenu>();
		// A code with nothing after the dash keeps the join button disabled. Adding a region
		// suffix enables it.
		menu.inviteCodeField.text = "K7QZ2MXA-";
		Assert.False(menu.joinViaCodeButton.interactable);
		menu.inviteCodeField.text = "K7QZ2MXA-us";
		Assert.True(menu.joinViaCodeButton.interactable);
		Click(menu.joinViaCodeButton);

		Assert.True(Engine.RunUntil(() => NetworkManager.Instance.runner.IsRunning, 60));
		SessionInfo session = NetworkManager.Instance.runner.SessionInfo;
		// The typed code is lowercased into the session name, and the part after the dash becomes
		// the session region.
		Assert.Equal("k7qz2mxa-us", session.Name);
		Assert.Equal("us", session.Region);
		// No one hosts this room, so the run ends back in MainMenu on the disconnect page, with
		// its reason shown.
		WaitForPage("DISCONNECTED REASON");
		Assert.Equal("room doesnt exist", menu.quitReasonTxt.text);
		Assert.Equal("MainMenu", ActiveScene);
	}

	[Fact]
	public void TheLobbyBrowserListsThePublicSteamLobbiesOfTheRegionAndTheirRoomIsJoinedAsIsAnInvitesRoom()
	{
		// Only the first lobby is public and in eu. The us lobby is filtered out by region, and
		// the friends-only one by visibility.
		HostedLobby("abcd1234-eu", "eu", ELobbyType.k_ELobbyTypePublic);
		HostedLobby("efgh5678-us", "us", ELobbyType.k_ELobbyTypePublic);
		CSteamID friends = HostedLobby("ijkl9012-eu", "eu", ELobbyType.k_ELobbyTypeFriendsOnly);
		Load(0);
		ClickOnPage("OFFLINE OR ONLINE", "Online");
		ClickOnPage("MAIN", "Region");
		ClickOnPage("REGION", "europe");
		ClickOnPage("MAIN", "Game lobbies");
		// One frame lets the browser fill its list before it is read.
		Engine.Frame();

		LobbyButton[] listed = Object.FindObjectsOfType<LobbyButton>();
		Assert.Equal(new[] { "abcd1234-eu" }, listed.Select(b => b.roomNameTxt.text));
		Assert.Equal("EU", listed[0].regionTxt.text);
		// "1/4" is the playerCount that HostedLobby wrote into the lobby data.
		Assert.Equal("1/4", listed[0].playersCountTxt.text);
		Click(listed[0].GetComponent<Button>());
		Assert.True(Engine.RunUntil(() => NetworkManager.Instance.runner.IsRunning, 60));
		Assert.Equal("abcd1234-eu", NetworkManager.Instance.runner.SessionInfo.Name);
		WaitForPage("DISCONNECTED REASON");
		Assert.Equal("room doesnt exist", Object.FindObjectOfType<MainMenu>().quitReasonTxt.text);

		// Posting the join request stands in for accepting a Steam invite. The friends-only room,
		// never listed, is still joined by its roomName. The wait checks NetworkManager.Instance
		// for null, since after the last disconnect there may be none yet.
		SteamAPI.Post(new GameLobbyJoinRequested_t { m_steamIDLobby = friends });
		Assert.True(Engine.RunUntil(() => NetworkManager.Instance != null && NetworkManager.Instance.runner.IsRunning, 60));
		Assert.Equal("ijkl9012-eu", NetworkManager.Instance.runner.SessionInfo.Name);
		WaitForPage("DISCONNECTED REASON");
	}

	[Fact]
	public void AfterAFailedSteamInviteReloadsTheMenuTheAutoRegionButtonDoesNothing()
	{
		CSteamID friends = HostedLobby("ijkl9012-eu", "eu", ELobbyType.k_ELobbyTypeFriendsOnly);
		Load(0);
		ClickOnPage("OFFLINE OR ONLINE", "Online");
		WaitForPage("MAIN");
		SteamAPI.Post(new GameLobbyJoinRequested_t { m_steamIDLobby = friends });
		Assert.True(Engine.RunUntil(() => NetworkManager.Instance != null && NetworkManager.Instance.runner.IsRunning, 60));
		ClickOnPage("DISCONNECTED REASON", "OK");
		ClickOnPage("MAIN", "Region");
		MainMenu menu = Object.FindObjectOfType<MainMenu>();
		string region = menu.preferredRegion;
		ClickOnPage("REGION", "Auto"); // the reloaded menu found no regions: its check gave up, a network manager being there
		// The Auto button changed nothing: regions stays null, the preferred region is kept and
		// the REGION page stays open.
		Assert.Null(menu.regions);
		Assert.Equal(region, menu.preferredRegion);
		Assert.True(menu.pages.Find(p => p.name == "REGION").activeSelf);
	}

	[Fact]
	public void TheHostsLobbyShowsItsSteamNicknameGoesPublicGivesItsCodeAndClosesWhenTheGameStarts()
	{
		Lobby lobby = HostOnlineToLobby();
		NetworkRunner runner = NetworkManager.Instance.runner;
		var steamLobby = new CSteamID(SteamManager.Instance.current_lobbyID);
		Engine.Frame();
		LobbyPlayer player = Assert.Single(Object.FindObjectsOfType<LobbyPlayer>());
		Assert.Equal(SteamFriends.GetPersonaName(), player.nickname);
		Assert.Equal(player.nickname, player.nicknameTxt.text);
		Assert.Equal(runner.SessionInfo.Name, lobby.roomNameTxt.text);
		// The host sees no client controls. The lobby starts private, so the public search finds
		// nothing.
		Assert.False(lobby.clientUI.activeSelf);
		Assert.Equal("1/999", SteamMatchmaking.GetLobbyData(steamLobby, "playerCount"));
		Assert.Empty(PublicLobbies());

		Assert.Equal("set as public", lobby.publicPrivateButtonTxt.text);
		// The first click makes the lobby public and disables the button. The second click lands
		// on a non-interactable button, so the lobby stays public and PublicRoom stays 1.
		Click(lobby.publicPrivateButton);
		Assert.Equal(new[] { steamLobby.m_SteamID }, PublicLobbies());
		Assert.Equal("[public session]", lobby.publicPrivateTxt.text);
		Assert.Equal("set as private", lobby.publicPrivateButtonTxt.text);
		Assert.False(lobby.publicPrivateButton.interactable);
		Click(lobby.publicPrivateButton);
		Assert.Equal(1, PlayerPrefs.GetInt("PublicRoom"));
		Click(Named(lobby, "Copy code"));
		// Copy code puts the session name itself on the clipboard.
		Assert.Equal(runner.SessionInfo.Name, GUIUtility.systemCopyBuffer);

		// Once the game starts the session is closed and the lobby drops out of the public search.
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		Assert.False(runner.SessionInfo.IsOpen);
		Assert.Empty(PublicLobbies());
	}

	[Fact]
	public void WhenTheConnectionTimesOutTheHostReturnsToTheMenuWithTheReasonAndLeavesTheSteamLobby()
	{
		HostOnlineToLobby();
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		GameObject checker = GameObject.FindGameObjectWithTag("MasterClientChecker");
		Assert.NotNull(checker);
		NetworkRunner runner = NetworkManager.Instance.runner;
		// Despawning the checker object does not end the host's session. Five frames later it is
		// still in the hideout and running.
		runner.Despawn(checker.GetComponent<NetworkObject>());
		Engine.RunFrames(5);
		Assert.Equal("PlayerHideout", ActiveScene);
		Assert.True(runner.IsRunning);

		// A PhotonCloudTimeout shutdown is shown as "Connection timed out", and current_lobbyID
		// returning to 0 shows that the Steam lobby was left.
		runner.Shutdown(true, ShutdownReason.PhotonCloudTimeout);
		WaitForPage("DISCONNECTED REASON");
		Assert.Equal("MainMenu", ActiveScene);
		Assert.Equal("Connection timed out", Object.FindObjectOfType<MainMenu>().quitReasonTxt.text);
		Assert.Equal(0UL, SteamManager.Instance.current_lobbyID);
	}

	[Fact]
	public void AKickInTheLobbySendsOnlyThePlayerOfThatNicknameBackToTheMenu()
	{
		Lobby lobby = HostOnlineToLobby();
		// A kick naming another nickname leaves this player in the lobby with its canvas shown.
		lobby.RPC_KickPlayer("Someone else");
		Engine.RunFrames(3);
		Assert.Equal("Lobby", ActiveScene);
		Assert.True(lobby.mainCanvas.activeSelf);

		lobby.RPC_KickPlayer(SteamFriends.GetPersonaName());
		// The canvas hides within the RPC call itself, before any frame runs.
		Assert.False(lobby.mainCanvas.activeSelf);
		WaitForPage("DISCONNECTED REASON");
		Assert.Equal("Kicked out", Object.FindObjectOfType<MainMenu>().quitReasonTxt.text);
	}

	[Fact]
	public void TheHostQuittingTheLobbyEndsTheSessionAndItsSteamLobbyAndShowsTheMainPage()
	{
		Lobby lobby = HostOnlineToLobby();
		Click(Named(lobby, "Quit"));
		WaitForPage("MAIN");
		// A voluntary quit shows the main page with an empty reason, leaves no running runner of
		// any kind and clears the Steam lobby id.
		Assert.Equal("", Object.FindObjectOfType<MainMenu>().quitReasonTxt.text);
		Assert.DoesNotContain(Object.FindObjectsOfType<NetworkRunner>(), r => r.IsRunning);
		Assert.Equal(0UL, SteamManager.Instance.current_lobbyID);
	}

	[Fact]
	public void OnlineThePauseMenuShowsTheClosedSessionItsPlayersAndPingAndReturnsToTheLobby()
	{
		HostOnlineToLobby();
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		NetworkRunner runner = NetworkManager.Instance.runner;
		FPP_Player player = WorldManager.Instance.localPlayer;
		PauseMenu pause = player.pauseMenu;
		Press("Escape");
		Assert.True(pause.onlineObj.activeInHierarchy);
		Assert.False(pause.offlineObj.activeSelf);
		// The game has started, so the session is closed: its name is hidden behind "closed
		// session" and the copy button is off.
		Assert.Equal("closed session", pause.sessionNameTxt.text);
		Assert.False(pause.copyRoomNameButton.activeSelf);
		Assert.Equal("players: 1/999", pause.limitTxt.text);
		Assert.Equal("0ms", pause.pingTxt.text);
		PausePlayerInfo row = Assert.Single(pause.GetComponentsInChildren<PausePlayerInfo>());
		Assert.Same(player, row.assignedPlayer);
		Assert.Equal(player.nickname, row.nickTxt.text);
		Assert.Equal("level 1", row.levelTxt.text);
		// The only row is the local player's own, and its first button is hidden there.
		Assert.False(row.buttons[0].activeSelf);

		Click(pause.returnToLobbyButton);
		// Returning to the lobby keeps the same runner running, with up to 300 frames for the
		// scene change.
		Assert.True(Engine.RunUntil(() => ActiveScene == "Lobby", 60 * 5));
		Assert.True(runner.IsRunning);
	}

	[Fact]
	public void ASessionOfAnotherGameVersionIsLeftAtTheHideoutWithTheReason()
	{
		Load(0);
		WaitForPage("MAIN");
		// The session as a host on another build made it: its version property is that build's.
		Object.FindObjectOfType<MainMenu>().SpawnNewNetworkManager();
		NetworkRunner runner = NetworkManager.Instance.runner;
		runner.StartGame(new StartGameArgs
		{
			GameMode = GameMode.Shared,
			SessionName = "k7qz2mxa-eu",
			SessionProperties = new Dictionary<string, SessionProperty> { { "version", "0.9" } }
		});
		runner.LoadScene("PlayerHideout");

		WaitForPage("DISCONNECTED REASON");
		Assert.Equal("game version mismatch", Object.FindObjectOfType<MainMenu>().quitReasonTxt.text);
		// The mismatch sends the player back before any FPP_Player exists.
		Assert.Null(Object.FindObjectOfType<FPP_Player>());
	}

	[Fact]
	public void ChatOpensWithItsActionSendsOnEnterIntoTheFeedAndPushToTalkRecordsOnlyWhileHeldOutsideChat()
	{
		Load(0);
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		FPP_Player player = WorldManager.Instance.localPlayer;
		Recorder recorder = NetworkManager.Instance.GetComponentInChildren<Recorder>();
		// Holding push to talk enables recording after one frame.
		ReInput.SetButton("push to talk", true);
		Engine.Frame();
		Assert.True(recorder.RecordingEnabled);

		Press("chat");
		Assert.True(player.chatActive);
		Assert.True(player.chatInputObj.activeInHierarchy);
		// Opening chat stops recording even though push to talk is still held.
		Assert.False(recorder.RecordingEnabled);
		ReInput.SetButton("push to talk", false);
		Send(player, "meet at the van");

		Assert.False(player.chatActive);
		Assert.False(player.chatInputObj.activeInHierarchy);
		// The player's own line gets a "[you]" prefix and a coloured nickname.
		Assert.Equal(new[] { "<color=#78DC78FF>[you] " + player.nickname + "</color>: meet at the van" }, Feed(player));
	}

	[Fact]
	public void TheFeedShowsOthersJoiningAndDyingAndTheChatPostsNeitherEmptyTextNorScoresWithoutACompetition()
	{
		Load(0);
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		FPP_Player player = WorldManager.Instance.localPlayer;
		// The joined message for the player's own nickname adds nothing. Only Vera's messages
		// appear, newest first.
		WorldManager.Instance.RPC_SpawnJoinedMessage(player.nickname);
		WorldManager.Instance.RPC_SpawnJoinedMessage("Vera");
		WorldManager.Instance.RPC_SpawnDiedMessage("Vera");
		// Both the empty text and "/scores" without a competition close the chat but post nothing
		// to the feed.
		foreach (string typed in new[] { "", "/scores" })
		{
			Press("chat");
			Send(player, typed);
			Assert.False(player.chatActive);
		}
		Assert.Equal(new[] { "Vera has died", "Vera has joined game" }, Feed(player));
	}

	[Fact]
	public void TheScoreboardScreenClickedByLookingRefusesACompetitionForOnePlayerAndBetweenMidnightAndSix()
	{
		Load(0);
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		SkipHideoutIntro();
		FPP_Player player = WorldManager.Instance.localPlayer;
		PVP_Scoreboard board = PVP_Scoreboard.Instance;
		PVP_ModeButton[] modes = board.GetComponentsInChildren<PVP_ModeButton>();
		Assert.Contains("reward: <color=#FFB428FF>gold trophy</color>", modes[1].infoTxt.text);
		// The player's queued messages are cleared before the interactions whose notices are
		// checked.
		player.queuedMessageList.Clear();
		LookAt(player, modes[0]);
		Press("Interact");
		Assert.False(board.competitionActive);
		Assert.True(Told("at least 2 players required"));

		// SetTimeOfDay(2f) puts the clock at 2, inside the span from midnight to six in which
		// competitions are refused.
		WorldManager.Instance.enviro.Time.SetTimeOfDay(2f);
		LookAt(player, modes[1]);
		Press("Interact");
		Assert.False(board.competitionActive);
		Assert.True(Told("competitions before midnight"));
		Assert.True(board.pagesUI[0].activeSelf);
		// After both refusals the board stays on its first page and no score row has a player
		// assigned.
		Assert.All(board.competitionPlayerScores, s => Assert.Null(s.assignedPlayer));
	}

	/// <summary>Chooses online in the menu and runs until the lobby shows its host controls.</summary>
	static Lobby HostOnlineToLobby()
	{
		Load(0);
		ClickOnPage("OFFLINE OR ONLINE", "Online");
		// Waits until the lobby exists and its host controls are active in the hierarchy, which
		// marks this runner as the master client.
		Assert.True(Engine.RunUntil(() => Lobby.Instance != null && Lobby.Instance.masterClientUI.activeInHierarchy, Program.MaxFrames));
		return Lobby.Instance;
	}

	/// <summary>A Steam lobby that a host on this machine made for its session.</summary>
	static CSteamID HostedLobby(string room, string region, ELobbyType type)
	{
		var lobby = new CSteamID();
		// CreateLobby only returns a call handle. The CallResult fills the lobby id when
		// RunCallbacks delivers the result, which has to happen before SetLobbyData; otherwise the
		// data would go to a default CSteamID.
		CallResult<LobbyCreated_t> created = CallResult<LobbyCreated_t>.Create((result, failed) => lobby = new CSteamID(result.m_ulSteamIDLobby));
		created.Set(SteamMatchmaking.CreateLobby(type, 4));
		SteamAPI.RunCallbacks();
		SteamMatchmaking.SetLobbyData(lobby, "roomName", room);
		SteamMatchmaking.SetLobbyData(lobby, "region", region);
		SteamMatchmaking.SetLobbyData(lobby, "version", Application.version);
		SteamMatchmaking.SetLobbyData(lobby, "gameMode", "0");
		SteamMatchmaking.SetLobbyData(lobby, "playerCount", "1/4");
		SteamMatchmaking.SetLobbyData(lobby, "hostSteamID", SteamUser.GetSteamID().ToString());
		return lobby;
	}

	/// <summary>The Steam lobbies that a search for public ones finds.</summary>
	static List<ulong> PublicLobbies()
	{
		var found = new List<ulong>();
		// GetLobbyByIndex is valid only inside the result callback, once the list request has
		// completed, for indexes below m_nLobbiesMatching.
		CallResult<LobbyMatchList_t> list = CallResult<LobbyMatchList_t>.Create((result, failed) =>
		{
			for (int i = 0; i < result.m_nLobbiesMatching; i++) found.Add(SteamMatchmaking.GetLobbyByIndex(i).m_SteamID);
		});
		list.Set(SteamMatchmaking.RequestLobbyList());
		SteamAPI.RunCallbacks();
		return found;
	}

	static void Press(string action) => PressAction(action);

	/// <summary>Types into the open chat field and presses Enter.</summary>
	static void Send(FPP_Player player, string text)
	{
		player.chatField.text = text;
		// Return is held for exactly one frame and then released, so Enter registers once.
		Input.SetKey(KeyCode.Return, true);
		Engine.Frame();
		Input.SetKey(KeyCode.Return, false);
	}

	/// <summary>The texts of the chat feed's shown messages, newest first.</summary>
	static List<string> Feed(FPP_Player player) => player.chatMessageObj.transform.parent.GetComponentsInChildren<ChatEntry>()
		.Select(e => e.GetComponentInChildren<TextMeshProUGUI>().text).ToList();

	/// <summary>Waits for a menu page and clicks one of its buttons, before the scripted player picks its own.</summary>
	static void ClickOnPage(string page, string button) => Click(Named(WaitForPage(page), button));

	static Button Named(Component under, string name) => Named(under.gameObject, name);

	/// <summary>
	/// Passing true includes inactive objects, so buttons on hidden pages are found. First throws
	/// if no button has the name.
	/// </summary>
	static Button Named(GameObject under, string name) => under.GetComponentsInChildren<Button>(true).First(b => b.name == name);

	/// <summary>The player's left click on a button, as the event system delivers it.</summary>
	static void Click(Selectable target) => PointerClick(target.gameObject);

	/// <summary>The player stands two steps in front of a screen's button and looks at its middle.</summary>
	static void LookAt(FPP_Player player, Component target)
	{
		Vector3 at = target.transform.position;
		// The player stands 2 units toward -z from the target, so a yaw of 0 faces it.
		player.SetPlayerPosition(new Vector3(at.x, 0.1f, at.z - 2f), Vector3.zero);
		// Two frames let the camera settle at the new spot before its eye position is read.
		Engine.RunFrames(2);
		Vector3 eye = player.cameraTransform.position;
		// A positive x angle pitches the camera down. For example, an eye 0.5 above the target and
		// 2 in front gives atan2(0.5, 2), about 14 degrees down.
		player.cameraTransform.localRotation = Quaternion.Euler((float)(System.Math.Atan2(eye.y - at.y, at.z - eye.z) * 180.0 / System.Math.PI), 0f, 0f);
		Engine.RunFrames(2);
	}

	static GameObject WaitForPage(string page)
	{
		MainMenu menu = null;
		// The menu is looked up again every frame because a reloaded MainMenu scene brings a new
		// instance. The page must be active by name within 1200 frames.
		Assert.True(Engine.RunUntil(() => (menu = Object.FindObjectOfType<MainMenu>()) != null && menu.pages.Any(p => p.name == page && p.activeSelf), 60 * 20));
		return menu.pages.First(p => p.name == page);
	}
}
