// The online parts of the scenes: joining by invite code, the region page, the public lobby browser and a friend's game in the menu,
// the player's chat, and the PvP scoreboard in the hideout, a world-space screen that the player clicks by looking at it.
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
	static void BuildMenuSession(MainMenu menu)
	{
		// The join controls go on the page named MAIN, which must already be in menu.pages when
		// this runs.
		GameObject main = menu.pages.Find(p => p.name == "MAIN");
		GameObject join = Child("Join game", main);
		menu.buttonsOnlyOnline.Add(join);
		menu.inviteCodeField = Add<TMP_InputField>("Invite code", join);
		// Every edit of the invite code calls CheckJoinInputField; the Join button below starts
		// non-interactable.
		menu.inviteCodeField.onValueChanged.AddListener(code => menu.CheckJoinInputField());
		menu.joinViaCodeButton = MenuButton("Join", join, menu.JoinViaCode);
		menu.joinViaCodeButton.interactable = false;
		menu.openKeyboardButton = MenuButton("Open keyboard", join, menu.OpenKeyboardJoinViaCode).gameObject;
		menu.screenKeyboard = Keyboard(menu.mainCanvas);
		// These page names must match the ones given to MenuPage further down ("GAME LOBBIES" and
		// "REGION"), or ActivatePage is asked for a page that was never added.
		MenuButton("Game lobbies", join, () => menu.ActivatePage("GAME LOBBIES"));
		MenuButton("Region", main, () => menu.ActivatePage("REGION"));

		GameObject regions = MenuPage(menu, "REGION");
		// Each pair gives one button, named after the second item and coded by the first. For
		// example, ("eu", "europe") makes a "europe" object with regionCode "eu", whose click
		// calls its own SetRegion.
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
		// The checker sits on the menu's own object, and the menu keeps the checker's GameObject
		// rather than the component.
		FindBestRegion checker = Add<FindBestRegion>("RegionChecker", menu.gameObject);
		checker.mainMenu = menu;
		menu.regionChecker = checker.gameObject;

		GameObject lobbies = MenuPage(menu, "GAME LOBBIES");
		SteamLobbies browser = Add<SteamLobbies>("SteamLobbies", lobbies);
		browser.menu = menu;
		// The single lobby button lives under the page's "Content" child and shares the menu's
		// game modes prefab. It is switched off after Blanked, whose return value is the component
		// passed in.
		browser.lobbyButton = Add<LobbyButton>("LobbyButton", Child("Content", lobbies));
		browser.lobbyButton.menu = menu;
		browser.lobbyButton.gameModes = menu.gameModesPrefab;
		browser.lobbyButton.gameObject.AddComponent<Button>().onClick.AddListener(browser.lobbyButton.ClickJoin);
		Blanked(browser.lobbyButton).gameObject.SetActive(false);
		browser.refreshButton = MenuButton("Refresh", lobbies, browser.RefreshLobbyList);
		Blanked(browser);
		Add<Scrollbar>("Scrollbar", lobbies).gameObject.AddComponent<GamepadScroll>();
		FriendsGameUI friend = Add<FriendsGameUI>("FriendsGame", Child("Friends", lobbies));
		friend.mainMenu = menu;
		friend.txt = Add<TextMeshProUGUI>("Text", friend.gameObject);
		friend.gameObject.AddComponent<Button>().onClick.AddListener(friend.JoinGame);
		// The friend's game entry starts inactive; its click calls JoinGame.
		friend.gameObject.SetActive(false);
	}

	/// <summary>
	/// Adds the page to menu.pages, the list searched by name for MAIN at the top of
	/// BuildMenuSession.
	/// </summary>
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
		// The message template starts fully transparent and inactive, and is kept on the player as
		// chatMessageObj.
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

	/// <summary>The PvP scoreboard by the truck: its world-space screen, clicked by looking at it and pressing "Interact", with the competition modes
	/// (the second one rewards the gold trophy, a networked item that shows its winner's name) and the players' score lines.</summary>
	static void BuildHideoutScoreboard(WorldManager wm)
	{
		PVP_Scoreboard board = Add<PVP_Scoreboard>("PVP_Scoreboard");
		board.gameObject.AddComponent<NetworkObject>();
		// The board stands at the truck spawn of the first spawn point entry, so wm.spawnPoints
		// needs at least one entry.
		board.transform.position = wm.spawnPoints[0].truckSpawnPoint.position;
		board.scoreCol = new Color32(255, 210, 80, 255);
		board.xpRewardCol = new Color32(120, 200, 255, 255);
		board.itemRewardCol = new Color32(255, 180, 40, 255);
		GazeUICursor gaze = Add<GazeUICursor>("Screen", board.gameObject);
		gaze.transform.localPosition = new Vector3(0f, 1.5f, 0f);
		// At a scale of 0.01, canvas units become hundredths of a world unit, so a 160 by 60 mode
		// button is 1.6 by 0.6 in the world, 1.5 above the board.
		gaze.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		gaze.worldCanvas = gaze.gameObject.AddComponent<Canvas>();
		gaze.worldCanvas.renderMode = RenderMode.WorldSpace;
		gaze.raycaster = gaze.gameObject.AddComponent<GraphicRaycaster>();
		gaze.canvasGroup = gaze.gameObject.AddComponent<CanvasGroup>();
		Image cursor = Add<Image>("Cursor", gaze.gameObject);
		// With raycastTarget off, the cursor image is not hit by the GraphicRaycaster, so it
		// cannot block the buttons it points at.
		cursor.raycastTarget = false;
		cursor.gameObject.SetActive(false);
		gaze.uiCursor = cursor.rectTransform;
		gaze.rewiredKey = "Interact";
		GameObject modes = Child("ModesPage", gaze.gameObject);
		GameObject competition = Child("CompetitionPage", gaze.gameObject, false);
		board.pagesUI = ListOf(modes, competition);
		Item trophy = ItemAsset("Gold Trophy");
		// The trophy component is added to the item's drop prefab itself, so the trophy's name
		// text is part of that prefab.
		GoldTrophy goldTrophy = trophy.itemDropPrefab.AddComponent<GoldTrophy>();
		goldTrophy.nicknameTxt = Add<TextMeshPro>("Nickname", goldTrophy.gameObject);
		// With i = 0 the loop gives "Score 5000" (goal 5000, XP reward 500). With i = 1 it gives
		// "Score 10000" (goal 10000, item reward). Both set xpReward to 500, but only the first
		// has rewardIsXP.
		for (int i = 0; i < 2; i++)
		{
			PVP_ModeButton mode = Add<PVP_ModeButton>(i == 0 ? "Score 5000" : "Score 10000", modes);
			mode.scoreboard = board;
			mode.scoreGoal = 5000 * (i + 1);
			mode.rewardIsXP = i == 0;
			mode.xpReward = 500;
			mode.rewardIsItem = i == 1;
			if (mode.rewardIsItem)
			{
				mode.itemDesc = "gold trophy";
				// The reward is the prefab's Pickupable component; GetComponent gives null if the
				// prefab has none.
				mode.itemRewards.Add(trophy.itemDropPrefab.GetComponent<Pickupable>());
			}
			Blanked(mode);
			Image face = mode.gameObject.AddComponent<Image>();
			face.rectTransform.sizeDelta = new Vector2(160f, 60f);
			// The x positions are -100 and 100, so the two 160-wide faces sit 200 apart with a gap
			// of 40 between them.
			face.rectTransform.anchoredPosition = new Vector2(i * 200f - 100f, 0f);
			mode.gameObject.AddComponent<Button>().onClick.AddListener(mode.Click);
		}
		// Makes four score lines, Score0 to Score3, on the competition page, each added to
		// competitionPlayerScores in that order after Blanked.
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
