// The online parts of the scenes: joining by invite code, the region page and the public lobby browser in the menu,
// the player's chat, and the PvP scoreboard in the hideout.
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
	static void BuildMenuSession(MainMenu menu)
	{
		GameObject main = menu.pages.Find(p => p.name == "MAIN");
		GameObject join = Child("Join game", main);
		menu.buttonsOnlyOnline.Add(join);
		menu.inviteCodeField = Add<TMP_InputField>("Invite code", join);
		menu.inviteCodeField.onValueChanged.AddListener(code => menu.CheckJoinInputField());
		menu.joinViaCodeButton = MenuButton("Join", join, menu.JoinViaCode);
		menu.joinViaCodeButton.interactable = false;
		menu.openKeyboardButton = Child("Open keyboard", join, false);
		MenuButton("Game lobbies", join, () => menu.ActivatePage("GAME LOBBIES"));
		MenuButton("Region", main, () => menu.ActivatePage("REGION"));

		GameObject regions = MenuPage(menu, "REGION");
		foreach ((string code, string name) in new[] { ("eu", "europe"), ("us", "usa"), ("asia", "asia") })
		{
			RegionButton region = Add<RegionButton>(name, regions);
			region.regionCode = code;
			region.regionName = name;
			region.menu = menu;
			Blanked(region);
			region.gameObject.AddComponent<Button>().onClick.AddListener(region.SetRegion);
		}
		MenuButton("Auto", regions, menu.AutoRegionClick);
		FindBestRegion checker = Add<FindBestRegion>("RegionChecker", menu.gameObject);
		checker.mainMenu = menu;
		menu.regionChecker = checker.gameObject;

		GameObject lobbies = MenuPage(menu, "GAME LOBBIES");
		SteamLobbies browser = Add<SteamLobbies>("SteamLobbies", lobbies);
		browser.menu = menu;
		browser.lobbyButton = Add<LobbyButton>("LobbyButton", Child("Content", lobbies));
		browser.lobbyButton.menu = menu;
		browser.lobbyButton.gameModes = menu.gameModesPrefab;
		Blanked(browser.lobbyButton).gameObject.SetActive(false);
		browser.refreshButton = MenuButton("Refresh", lobbies, browser.RefreshLobbyList);
		Blanked(browser);
	}

	static GameObject MenuPage(MainMenu menu, string name)
	{
		GameObject page = Child(name, menu.mainCanvas, false);
		menu.pages.Add(page);
		return page;
	}

	/// <summary>The player's chat: the feed with its message template, and the input field that "chat" opens.</summary>
	static void BuildPlayerChat(FPP_Player player)
	{
		player.chatCanvas = Child("ChatCanvas", player.gameObject, false);
		player.chatCanvas.AddComponent<CanvasGroup>();
		player.chatInputObj = Child("ChatInput", player.chatCanvas, false);
		player.chatField = Add<TMP_InputField>("ChatField", player.chatInputObj);
		ChatEntry entry = Add<ChatEntry>("ChatMessage", Child("Feed", player.chatCanvas));
		entry.group = entry.gameObject.AddComponent<CanvasGroup>();
		entry.group.alpha = 0f;
		entry.sound = entry.gameObject.AddComponent<AudioSource>();
		Add<TextMeshProUGUI>("Text", entry.gameObject);
		entry.gameObject.SetActive(false);
		player.chatMessageObj = entry.gameObject;
		player.myNickColor = new Color32(120, 220, 120, 255);
		player.othersColor = new Color32(120, 180, 255, 255);
		player.joinedColor = new Color32(255, 220, 120, 255);
		player.leftColor = new Color32(255, 120, 120, 255);
	}

	/// <summary>The PvP scoreboard by the truck: a competition mode to pick, and the players' score lines.</summary>
	static void BuildHideoutScoreboard(WorldManager wm)
	{
		PVP_Scoreboard board = Add<PVP_Scoreboard>("PVP_Scoreboard");
		board.gameObject.AddComponent<NetworkObject>();
		board.transform.position = wm.spawnPoints[0].truckSpawnPoint.position;
		board.scoreCol = new Color32(255, 210, 80, 255);
		board.xpRewardCol = new Color32(120, 200, 255, 255);
		GameObject modes = Child("ModesPage", board.gameObject);
		GameObject competition = Child("CompetitionPage", board.gameObject, false);
		board.pagesUI = ListOf(modes, competition);
		PVP_ModeButton mode = Add<PVP_ModeButton>("Score 5000", modes);
		mode.scoreboard = board;
		mode.scoreGoal = 5000;
		mode.rewardIsXP = true;
		mode.xpReward = 500;
		Blanked(mode);
		mode.gameObject.AddComponent<Button>().onClick.AddListener(mode.Click);
		for (int i = 0; i < 4; i++)
		{
			PVP_PlayerScore score = Add<PVP_PlayerScore>("Score" + i, competition);
			score.scoreboard = board;
			score.gameObject.AddComponent<CanvasGroup>();
			score.gameObject.AddComponent<LayoutElement>();
			board.competitionPlayerScores.Add(Blanked(score));
		}
		Blanked(board);
	}
}
