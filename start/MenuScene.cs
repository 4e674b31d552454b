// Scene 1, the main menu: the menu with its pages and buttons, the prefabs it makes (Steam, the network session, the loading screen),
// and a player who clicks through the pages to a single-player game.
using System.Collections.Generic;
using Fusion;
using Photon.Voice.Fusion;
using Photon.Voice.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameScenes
{
	/// <summary>Frames a page shows before the player clicks its button.</summary>
	const int ReactionFrames = 30;

	/// <summary>
	/// Builds the main menu scene: settings, cursor lock, event system and virtual cursor, and a
	/// MainMenu holding its prefabs and pages. It ends with a scripted player that picks one button
	/// on each page it reaches.
	/// </summary>
	static void BuildMainMenu()
	{
		GameSettings settings = BuildSettings();
		Add<CursorLockManager>("CursorLockManager");
		Add<EventSystem>("EventSystem");

		UICursorManager cursor = UICursor();

		MainMenu menu = Add<MainMenu>("MainMenu");
		menu.gameSettings = settings;
		menu.uiCursorManager = cursor;
		menu.steamManager = SteamManagerPrefab();
		menu.networkManager = NetworkManagerPrefab();
		menu.loadManager = LoadManagerPrefab();
		menu.gameModesPrefab = GameModesPrefab();
		menu.menuMusics.Add(new AudioClip { name = "Menu music" });

		menu.mainCanvas = Child("MainCanvas", menu.gameObject);
		menu.mainCanvas.AddComponent<Canvas>();
		UIHoverFollow hover = Blanked(Add<UIHoverFollow>("HoverInfo", menu.mainCanvas));
		// Maps each page to the one button the scripted player clicks there. A later Choice on the
		// same page replaces the earlier one.
		var choices = new Dictionary<GameObject, Button>();
		// Pages are created under the canvas and listed in menu.pages in building order, which is
		// also the order the player's Find searches.
		GameObject Page(string name)
		{
			GameObject page = Child(name, menu.mainCanvas, false);
			menu.pages.Add(page);
			return page;
		}
		Button Choice(GameObject page, string name, params UnityAction[] onClick)
		{
			Button button = MenuButton(name, page, onClick);
			choices[page] = button;
			return button;
		}

		Choice(Page("SELECT LANGUAGE"), "English", () => menu.SetLanguage("English"));
		GameObject mode = Page("OFFLINE OR ONLINE");
		// Offline runs its two listeners in order: it selects offline, then continues. Online is
		// not a choice, so the scripted player goes offline.
		Choice(mode, "Offline", () => menu.SelectOfflineOrOnline(false), menu.AfterSelectedMode);
		MenuButton("Online", mode, () => menu.SelectOfflineOrOnline(true), menu.AfterSelectedMode);

		GameObject slots = Page("CHANGE SAVE SLOT");
		// Three slots with indices 0 to 2 are named Slot1 to Slot3. Only the first card becomes
		// the page's choice.
		for (int i = 0; i < 3; i++)
		{
			SaveSlotInfo slot = Add<SaveSlotInfo>("Slot" + (i + 1), slots);
			slot.menu = menu;
			slot.saveSlotIndex = i;
			slot.gameModes = menu.gameModesPrefab;
			slot.refreshLayout = slot.gameObject.AddComponent<RefreshLayoutUI>();
			SlotDelete(slot);
			Blanked(slot);
			Button card = MenuButton("Card", slot.gameObject, slot.ClickOnSlot);
			if (i == 0) choices[slots] = card;
		}

		GameObject newGame = Page("NEW GAME");
		Choice(newGame, "Standard mode", () => menu.SetGameMode(0), menu.AfterSelectedMode);
		// The other modes get buttons without listeners, and the menu keeps them in its fields.
		menu.hardcoreModeButton = MenuButton("Hardcore mode", newGame);
		menu.completionistModeButton = MenuButton("Completionist mode", newGame);

		GameObject main = Page("MAIN");
		menu.playButton = Choice(main, "Play", menu.CheckPlayOrTutorial);
		menu.playButtonInfo = menu.playButton.gameObject.AddComponent<ButtonInformation>();
		menu.saveSlotInformation = MenuButton("Change save slot", main, () => menu.ActivatePage("CHANGE SAVE SLOT")).gameObject.AddComponent<ButtonInformation>();
		menu.streamerModeToggle = Add<Toggle>("Streamer mode", main);
		menu.streamerModeToggle.onValueChanged.AddListener(on => menu.SetStreamerMode());
		MenuButton("Quit", main, menu.QuitGame);
		// Both hover infos share one follower. Their button is the Button that MenuButton put on
		// the same object.
		foreach (ButtonInformation info in new[] { menu.playButtonInfo, menu.saveSlotInformation })
		{
			info.hoverUI = hover;
			info.button = info.GetComponent<Button>();
		}

		GameObject tutorial = Page("TRY TUTORIAL");
		MenuButton("Play tutorial", tutorial, menu.StartTutorial);
		Choice(tutorial, "Skip tutorial", menu.SetTutorialIgnore, menu.ClickPlay);

		GameObject joining = Page("JOINING");
		menu.connectingTxt = Add<TextMeshProUGUI>("Connecting", joining);
		menu.cancelConnectButton = MenuButton("Cancel", joining, menu.CancelConnect);

		GameObject disconnected = Page("DISCONNECTED REASON");
		menu.quitReasonTxt = Add<TextMeshProUGUI>("Reason", disconnected);
		// OK is the scripted player's choice on the disconnect page and calls
		// AfterSelectedLanguage.
		Choice(disconnected, "OK", menu.AfterSelectedLanguage);

		BuildMenuExtras(menu);
		BuildMenuSession(menu);
		BuildMenuPages(menu);
		Blanked(menu);
		// These two objects are switched off only after the helpers and Blanked(menu) above have
		// run.
		menu.controllerUI.SetActive(false);
		menu.corruptedSaveFileInfo.SetActive(false);

		GameObject shown = null;
		int shownAt = 0;
		// Each call finds the first active page. A new page, or none, restarts the count. The same
		// page is clicked on the call where exactly ReactionFrames have passed, and only if it has
		// a choice, so JOINING just waits. A page shown at frame 500 has its choice clicked once,
		// at frame 530.
		s_Player = () =>
		{
			GameObject page = menu != null ? menu.pages.Find(p => p.activeSelf) : null;
			if (page != shown)
			{
				shown = page;
				shownAt = Time.frameCount;
			}
			else if (page != null && Time.frameCount - shownAt == ReactionFrames && choices.TryGetValue(page, out Button button))
			{
				Click(button);
			}
		};
	}

	/// <summary>
	/// Adds a button with a Text child showing its name. Listeners are added in the given order,
	/// and giving none leaves the button without any.
	/// </summary>
	static Button MenuButton(string name, GameObject parent, params UnityAction[] onClick)
	{
		Button button = Add<Button>(name, parent);
		Add<TextMeshProUGUI>("Text", button.gameObject).text = name;
		foreach (UnityAction call in onClick) button.onClick.AddListener(call);
		return button;
	}

	/// <summary>The player's left click on a button, as the event system delivers it.</summary>
	static void Click(Selectable target)
	{
		// ExecuteHierarchy sends the click to the target or the nearest ancestor that handles it.
		// A Button acts only on the left button and only while active and interactable. This needs
		// a current event system.
		var click = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
		ExecuteEvents.ExecuteHierarchy(target.gameObject, click, ExecuteEvents.pointerClickHandler);
	}

	static GameObject SteamManagerPrefab()
	{
		SteamManager steam = Prefab<SteamManager>("SteamManager");
		steam.gameObject.AddComponent<SteamLeaderboard>();
		return steam.gameObject;
	}

	/// <summary>The session's object: the runner, the game's callbacks on it, and the voice chat's client and recorder.</summary>
	static NetworkManager NetworkManagerPrefab()
	{
		// The runner, NetworkManager and voice client share one object, and the Recorder sits on a
		// child.
		NetworkRunner runner = Prefab<NetworkRunner>("NetworkManager");
		NetworkManager manager = runner.gameObject.AddComponent<NetworkManager>();
		manager.runner = runner;
		runner.gameObject.AddComponent<FusionVoiceClient>();
		Add<Recorder>("Recorder", runner.gameObject);
		return manager;
	}

	/// <summary>The loading screen with a tip.</summary>
	static LoadManager LoadManagerPrefab()
	{
		LoadManager load = Prefab<LoadManager>("LoadManager");
		load.gameObject.tag = "LoadManager";
		// One tip, whose item is a child object; keysToReplace is an empty list.
		load.tips.Add(new LoadTip { tipName = "tip lockpick", tipDesc = "tip lockpick desc", tipItem = Child("Tip", load.gameObject, false), keysToReplace = new List<MinigameKey>() });
		return Blanked(load);
	}

	/// <summary>The game modes: the standard mode, which starts in jail.</summary>
	static GameModes GameModesPrefab()
	{
		GameModes modes = Prefab<GameModes>("GameModes");
		modes.gameModes.Add(StandardMode());
		return modes;
	}

	/// <summary>
	/// Each call makes a new mode, so the menu's prefab and each world's GameModes hold separate
	/// objects. The color is opaque white and the start sequence is empty.
	/// </summary>
	static Game_Mode StandardMode() => new Game_Mode
	{
		modeName = "Standard mode",
		showTextInMenu = true,
		modeTextColor = new Color32(255, 255, 255, 255),
		customSequenceOnStart = new List<VA_Sequence>(),
	};
}
