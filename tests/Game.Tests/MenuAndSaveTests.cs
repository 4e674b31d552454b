/*
 * Drives the game frame by frame through its menus, prison intro and scenes to check what the
 * player sees and what ends up in save files, settings files and PlayerPrefs. The helpers start
 * the program from scene 0 with Load(0), advance it with Engine.Frame, RunFrames and RunUntil, and
 * act as the player by clicking UI handlers and setting buttons and axes through ReInput. Tests
 * about persistence call Engine.Reset and GameScenes.Register between two runs, so only what was
 * written to disk or PlayerPrefs carries over. Press and Slot look controls up with Single, so a
 * duplicate or missing control throws instead of picking one.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rewired;
using HorizonBasedAmbientOcclusion;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuAndSaveTests : GameTest
{
	/// <summary>Starts the program from scene 0 (as a new run does) and plays to the hideout; returns the scenes it went through.</summary>
	static List<string> PlayToHideout()
	{
		var scenes = new List<string>();
		// Subscribing before Load(0) records the very first scene as well, so the list starts with
		// the scene loaded from index 0.
		UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = (scene, mode) => scenes.Add(scene.name);
		SceneManager.sceneLoaded += loaded;
		Load(0);
		bool reached = Engine.RunUntil(GameScenes.Reached, Program.MaxFrames);
		// The handler is removed before the assert so a failed run does not leave it attached for
		// later tests.
		SceneManager.sceneLoaded -= loaded;
		Assert.True(reached);
		return scenes;
	}

	/// <summary>Starts the program, skips the logos with "Escape" and takes the player's place in the main menu.</summary>
	static MainMenu AtMenu()
	{
		Load(0);
		// Escape is held until MainMenu is active, with a limit of 60 frames, to skip the logos.
		ReInput.SetButton("Escape", true);
		Assert.True(Engine.RunUntil(() => ActiveScene == "MainMenu", 60));
		// Escape is released and one frame runs before TakeOver, so the menu never sees the button
		// still held.
		ReInput.SetButton("Escape", false);
		Engine.Frame();
		GameScenes.TakeOver();
		return Object.FindObjectOfType<MainMenu>();
	}

	/// <summary>
	/// Returns the name of the first active page, or null when no page is active.
	/// </summary>
	static string Page(MainMenu menu) => menu.pages.Find(p => p.activeSelf)?.name;

	/// <summary>A first start's way to the main page: the language, offline play and the first save slot (a new game in standard mode when it is empty).</summary>
	static void ToMainPage(MainMenu menu)
	{
		Press("English");
		Press("Offline");
		Click(Card(0));
		// Only an empty slot opens the NEW GAME page; a slot that already holds a save goes
		// straight to MAIN, as the slot card test shows.
		if (Page(menu) == "NEW GAME") Press("Standard mode");
		Assert.Equal("MAIN", Page(menu));
	}

	/// <summary>The player's left click on a button or toggle.</summary>
	static void Click(IPointerClickHandler target) => target.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });

	/// <summary>Clicks the shown button of that name.</summary>
	static void Press(string name)
	{
		// Single throws when no shown button has this name or when more than one does; the frame
		// afterwards lets the click take effect.
		Click(Object.FindObjectsOfType<Button>().Single(b => b.name == name && b.gameObject.activeInHierarchy));
		Engine.Frame();
	}

	static SaveSlotInfo Slot(int index) => Object.FindObjectsOfType<SaveSlotInfo>().Single(s => s.saveSlotIndex == index);

	/// <summary>A button of a slot card by name (the card itself is "Card").</summary>
	static Button Card(int index, string name = "Card") => Slot(index).GetComponentsInChildren<Button>(true).First(b => b.name == name);

	[Fact]
	public void TheMenuChoicesPickTheSaveSlotAndModeThatANewOfflineGameStartsIn()
	{
		// The added German entry gives the mode text a known value, which is checked after
		// choosing Offline.
		I2.Loc.LocalizationManager.AddTranslations("German", new Dictionary<string, string> { ["offline mode"] = "Offline-Modus" });
		MainMenu menu = AtMenu();
		Assert.Equal("SELECT LANGUAGE", Page(menu));
		Press("German");
		Assert.Equal("OFFLINE OR ONLINE", Page(menu));
		Press("Offline");
		Assert.Equal("Offline-Modus", menu.modeTxt.text);
		Assert.Equal("CHANGE SAVE SLOT", Page(menu));
		Click(Card(2));
		Assert.Equal("NEW GAME", Page(menu));
		Press("Standard mode");
		Assert.Equal("MAIN", Page(menu));
		Press("Play");
		Assert.Equal("TRY TUTORIAL", Page(menu));
		Press("Skip tutorial");
		// Skipping the tutorial must reach the prison scene within 60 frames.
		Assert.True(Engine.RunUntil(() => ActiveScene == "PrisonScene", 60));

		Assert.True(NetworkManager.Instance.runner.IsSinglePlayer);
		// Card 2 was clicked, so the slot stored is 2 and only GameSave2.es3 gets the mode key,
		// while slot 0 gets no file at all.
		Assert.Equal(2, PlayerPrefs.GetInt("SaveSlot"));
		Assert.Equal(2, PlayerPrefs.GetInt("SetOnlineOffline"));
		Assert.Equal("German", PlayerPrefs.GetString("LanguageCode"));
		Assert.Equal("German", I2.Loc.LocalizationManager.CurrentLanguage);
		Assert.True(ES3.KeyExists("GameMode", "GameSave2.es3"));
		Assert.False(File.Exists(Path.Combine(DataPath, "GameSave0.es3")));
	}

	[Fact]
	public void QuittingThroughThePauseMenuSavesSoTheNextRunContinuesTheGame()
	{
		Assert.Contains("PrisonScene", PlayToHideout());
		// A new game starts with 500; adding 750 must give 1250 after the restart.
		Assert.Equal(500, (int)WM.sharedMoneySecured);
		WM.RPC_AddMoney(750);
		Assert.True(GameScenes.QuitToMenu());

		// Reset and Register start a fresh run; since slot 0 now holds a save, it must go from the
		// logos to the menu and then straight to the hideout without the prison scene.
		Engine.Reset();
		GameScenes.Register();
		Assert.Equal(new[] { "Logos", "MainMenu", "PlayerHideout" }, PlayToHideout());
		Assert.Equal(1250, (int)WM.sharedMoneySecured);
	}

	static PrisonIntro AtPrison()
	{
		Load(0);
		Assert.True(Engine.RunUntil(() => ActiveScene == "PrisonScene", Program.MaxFrames));
		Engine.Frame();
		return Object.FindObjectOfType<PrisonIntro>();
	}

	[Fact]
	public void HoldingInteractSignsTheDebtContractWithThePlayersNameThenTheHideoutLoads()
	{
		// The test translation contains the [x] and [$] placeholders, so the check below sees the
		// player's name and the debt filled in.
		I2.Loc.LocalizationManager.AddTranslations("English", new Dictionary<string, string> { ["prisoner form 1"] = "I, [x], owe [$]." });
		PrisonIntro intro = AtPrison();
		string name = Steamworks.SteamFriends.GetPersonaName();
		// The debt is expected as 45 followed by any single whitespace character and 000, and the
		// name is escaped so regex characters in it match literally.
		Assert.Matches(@"^I, " + System.Text.RegularExpressions.Regex.Escape(name) + @", owe \$45\s000\.$", intro.firstPageTxt.text);
		// The limit is 1800 frames for the scripted hold to finish signing.
		Assert.True(Engine.RunUntil(() => intro.endingSequence, 60 * 30));
		Assert.Equal(name, intro.signedTxt.text);
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
	}

	[Fact]
	public void HoldingEscapeRefusesTheContractDeletesTheNewSaveAndReturnsToTheMenu()
	{
		PrisonIntro intro = AtPrison();
		// TakeOver stops the scripted play, so the contract is left to this test's own Escape
		// input.
		GameScenes.TakeOver();
		// Reaching the prison scene has already created slot 0's save file, which refusing the
		// contract must remove.
		Assert.True(ES3.FileExists("GameSave0.es3"));
		Assert.True(Engine.RunUntil(() => intro.holdToSignObj.activeSelf, 60 * 30));
		ReInput.SetButton("Escape", true);
		Assert.True(Engine.RunUntil(() => intro.gameOverSequence, 60 * 5));
		ReInput.SetButton("Escape", false);
		Assert.True(Engine.RunUntil(() => ActiveScene == "MainMenu", 60 * 10));
		Assert.False(ES3.FileExists("GameSave0.es3"));
	}

	[Fact]
	public void ContinuingASaveShowsALoadingScreenWithATipUntilThePlayerIsSpawned()
	{
		// Seeding a level makes slot 0 non-empty, so the start continues the save and shows the
		// loading screen while the menu scene is still active.
		ES3.Save("Level", 4, "GameSave0.es3");
		Load(0);
		LoadManager load = null;
		Assert.True(Engine.RunUntil(() => (load = Object.FindObjectOfType<LoadManager>()) != null, Program.MaxFrames));
		Assert.Equal("MainMenu", ActiveScene);
		Assert.Equal("tip lockpick", load.tipNameTxt.text);
		Assert.Equal("tip lockpick desc", load.tipDescTxt.text);
		Assert.True(load.tips[0].tipItem.activeSelf);
		Assert.True(Engine.RunUntil(() => ActiveScene == "PlayerHideout", 60 * 5));
		// Unity's overloaded == treats a destroyed object as null, so this checks that the loading
		// screen survives into the hideout and, below, that it is destroyed after spawning.
		Assert.True(load != null);
		Assert.True(Engine.RunUntil(GameScenes.Reached, 60 * 10));
		Engine.RunFrames(10);
		Assert.True(load == null);
		// The level 4 seeded into the save is applied to the spawned player.
		Assert.Equal(4, WM.localPlayer.skillManager.currentLevel);
	}

	[Fact]
	public void ASettingChangedInTheSettingsPageIsSavedAndTheNextStartSkipsTheLogos()
	{
		MainMenu menu = AtMenu();
		ToMainPage(menu);
		Press("Settings");
		SettingsUI settings = Object.FindObjectOfType<SettingsUI>();
		Assert.False(settings.skipIntroLogosToggle.isOn);
		Click(settings.skipIntroLogosToggle);
		// The slider value is set directly rather than dragged; the ten frames let both changes be
		// stored.
		settings.fovSlider.value = 75f;
		Engine.RunFrames(10);
		Assert.True(GameSettings.Instance.gameSettingsData.skipIntroLogos);
		Press("Back");
		// The settings file exists once the page is left with Back.
		Assert.True(File.Exists(Path.Combine(DataPath, "gameSettings.data")));

		Engine.Reset();
		GameScenes.Register();
		Load(0);
		// A 20 frame limit only passes if skipIntroLogos is honoured on the next start.
		Assert.True(Engine.RunUntil(() => ActiveScene == "MainMenu", 20));
		Engine.Frame();
		Assert.Equal(75f, GameSettings.Instance.gameSettingsData.fieldOfView);
	}

	[Fact]
	public void TheSettingsTurnThePostProcessingTheCameraAndTheUIScaleAndTheirDefaultsComeBack()
	{
		MainMenu menu = AtMenu();
		ToMainPage(menu);
		Press("Settings");
		SettingsUI ui = Object.FindObjectOfType<SettingsUI>();
		GameSettings.Instance.volume.profile.TryGetSettings(out ColorGrading grading);
		GameSettings.Instance.volume.profile.TryGetSettings(out Vignette vignette);
		PostProcessLayer layer = menu.mainCam.GetComponent<PostProcessLayer>();
		HBAO hbao = menu.mainCam.GetComponent<HBAO>();
		CanvasScaler scaler = menu.mainCanvas.GetComponent<CanvasScaler>();
		// Defaults before the changes: exposure 1 and temporal antialiasing.
		Assert.Equal(1f, grading.postExposure.value);
		Assert.Equal(PostProcessLayer.Antialiasing.TemporalAntialiasing, layer.antialiasingMode);

		ui.brightnessSlider.value = 1.5f;
		ui.contrastSlider.value = 10f;
		Click(ui.vignetteToggle);
		Click(ui.hbaoToggle);
		ui.antiAliasingDropdown.value = 3;
		// With dropdown entry 2 the reference width becomes 1728, which is 0.9 of the 1920 that
		// returns after restoring the defaults.
		ui.UIScaleDropdown.value = 2;
		Engine.RunFrames(10);
		Assert.Equal(1.5f, grading.postExposure.value);
		Assert.Equal(10f, grading.contrast.value);
		Assert.False(vignette.enabled.value);
		Assert.False(hbao.enabled);
		Assert.Equal(PostProcessLayer.Antialiasing.FSR3, layer.antialiasingMode);
		Assert.Equal(1728f, scaler.referenceResolution.x, 2);

		Press("Controls");
		Assert.True(ui.controlMapper.isOpen);
		Assert.Equal(0f, ui.myGroup.alpha);
		// While the control mapper is open, Restore defaults leaves the graphics settings alone
		// (exposure stays 1.5); after Close, the same button resets everything below.
		Press("Restore defaults");
		Assert.Equal(1.5f, grading.postExposure.value);
		Press("Close");
		Assert.False(ui.controlMapper.isOpen);
		Press("Restore defaults");
		Assert.Equal(1f, grading.postExposure.value);
		Assert.Equal(1f, ui.brightnessSlider.value);
		Assert.True(vignette.enabled.value);
		Assert.True(hbao.enabled);
		Assert.Equal(PostProcessLayer.Antialiasing.TemporalAntialiasing, layer.antialiasingMode);
		Assert.Equal(1920f, scaler.referenceResolution.x, 2);
	}

	[Fact]
	public void WithAGamepadTheOnScreenKeyboardTypesTheInviteCodeAndTheRightStickScrollsTheLobbyList()
	{
		MainMenu menu = AtMenu();
		Press("English");
		Press("Online");
		Click(Card(0));
		Press("Standard mode");
		// The gamepad is connected only after the online, slot and mode choices, so the earlier
		// presses are plain clicks.
		ReInput.ConnectController("Xbox Wireless Controller");
		Engine.RunFrames(3);
		Press("Open keyboard");
		Assert.True(menu.screenKeyboard.gameObject.activeSelf);
		Engine.RunFrames(10);
		// A types the key in focus and the d-pad moves focus: A gives "1", right then A gives
		// "12".
		Tap("A Button");
		Tap("dpad right");
		Tap("A Button");
		Assert.Equal("12", menu.inviteCodeField.text);
		// The key three places to the left of "2" removes the last character, leaving "1"; one
		// step right from there and A closes the keyboard.
		for (int i = 0; i < 3; i++) Tap("dpad left");
		Tap("A Button");
		Assert.Equal("1", menu.inviteCodeField.text);
		Tap("dpad right");
		Tap("A Button");
		Assert.False(menu.screenKeyboard.gameObject.activeSelf);

		Press("Game lobbies");
		Scrollbar list = Object.FindObjectOfType<GamepadScroll>().GetComponent<Scrollbar>();
		ReInput.SetAxis("Right Joystick Y", 1f);
		Engine.RunFrames(10);
		ReInput.SetAxis("Right Joystick Y", 0f);
		// Holding the right stick up for ten frames must move the lobby scrollbar to 0.5, checked
		// to two decimals.
		Assert.Equal(0.5f, list.value, 2);
	}

	[Fact]
	public void WithAGamepadTheVirtualCursorMovesOntoAButtonAndSubmitClicksIt()
	{
		MainMenu menu = AtMenu();
		ReInput.ConnectController("Xbox Wireless Controller");
		Engine.RunFrames(3);
		// Connecting a gamepad shows the controller UI with the device name and the virtual
		// cursor.
		Assert.True(menu.controllerUI.activeSelf);
		Assert.Equal("Xbox Wireless Controller", menu.controllerNameTxt.text);
		Assert.True(menu.uiCursorManager.cursorCanvas.activeSelf);

		GameObject english = menu.pages[0].transform.Find("English").gameObject;
		ReInput.SetAxis("Horizontal", 1f);
		// The horizontal axis moves the cursor until the English button is selected, with a limit
		// of 120 frames; the page must not change before Submit.
		Assert.True(Engine.RunUntil(() => EventSystem.current.currentSelectedGameObject == english, 120));
		ReInput.SetAxis("Horizontal", 0f);
		Assert.Equal("SELECT LANGUAGE", Page(menu));
		ReInput.SetButton("Submit", true);
		Engine.RunFrames(2);
		Assert.Equal("OFFLINE OR ONLINE", Page(menu));
	}

	/// <summary>
	/// A tap is one press of the named action.
	/// </summary>
	static void Tap(string action) => PressAction(action);

	[Fact]
	public void EscapeOpensAndClosesThePauseMenuAndItsQuitButtonLeavesForTheMenu()
	{
		PlayToHideout();
		SkipHideoutIntro();
		FPP_Player player = WM.localPlayer;
		PauseMenu pause = player.pauseMenu;
		Tap("Escape");
		Assert.True(player.pauseActive);
		Assert.True(pause.pages[0].activeInHierarchy);
		// Pausing sets time scale to 0 and closing the menu restores 1; in offline play only the
		// offline block and the save-and-quit text are shown.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(pause.offlineObj.activeSelf);
		Assert.False(pause.onlineObj.activeSelf);
		Assert.False(pause.returnToLobbyButton.gameObject.activeSelf);
		Assert.Equal("save and quit", pause.quitTxt.text);

		Tap("Escape");
		Assert.False(player.pauseActive);
		Assert.False(player.pauseCanvas.activeSelf);
		Assert.Equal(1f, Time.timeScale);

		// the player orders a lockpick on the computer: no quitting while the drone delivers it
		Computer pc = Computer.Instance;
		Vector3 at = pc.GetComponent<Collider>().bounds.center;
		player.SetPlayerPosition(new Vector3(at.x, 0.1f, at.z - 1f), Vector3.zero);
		// The pitch is atan2(1.7 minus the computer's centre height, 1) in degrees; for a centre
		// at 0.7 that is atan2(1, 1), or 45 degrees, looking down from one unit away.
		player.cameraTransform.localRotation = Quaternion.Euler((float)(System.Math.Atan2(1.7 - at.y, 1.0) * 180.0 / System.Math.PI), 0f, 0f);
		Assert.True(Engine.RunUntil(() => player.currentDetected == pc.gameObject, 60));
		Tap("Interact");
		foreach (string button in new[] { "Store", "Lockpick", "Add to cart", "Checkout", "Order" }) Press(button);
		Tap("Escape");
		Assert.True(Engine.RunUntil(player.CheckIfCanInteract, 60));
		Tap("Escape");
		Assert.True(player.pauseActive);
		// With the drone still on its way, quitting is refused and the hideout stays active after
		// five frames.
		Click(pause.quitGameButton);
		Engine.RunFrames(5);
		Assert.Equal("PlayerHideout", ActiveScene);
		// Closes the pause menu, then waits up to 1800 frames for the drone object to be gone
		// before pausing and quitting again.
		Tap("Escape");
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<DeliveryDrone>() == null, 60 * 30));
		Tap("Escape");
		Click(pause.quitGameButton);
		Assert.True(Engine.RunUntil(() => ActiveScene == "MainMenu", 60));
		Engine.Frame();
		Assert.Equal("MAIN", Page(Object.FindObjectOfType<MainMenu>()));
	}

	[Fact]
	public void TheBenchmarkMeasuresTheFrameRateDuringTheCameraFlightThenReturnsToTheMenu()
	{
		MainMenu menu = AtMenu();
		ToMainPage(menu);
		Press("Benchmark");
		Assert.True(Engine.RunUntil(() => ActiveScene == "Benchmark", 5));
		Engine.Frame();
		Benchmark bench = Object.FindObjectOfType<Benchmark>();
		Engine.RunFrames(60);
		Assert.False(bench.resultCanvasUI.activeSelf);
		// The rounded frame rate is expected to be 60 after 60 frames, and the same value appears
		// in the result text.
		Assert.Equal(60, Mathf.RoundToInt(bench.currentFPS));
		Assert.True(Engine.RunUntil(() => bench.resultCanvasUI.activeSelf, 60 * 5));
		Assert.Contains("average fps: 60", bench.resultTxt.text);
		Assert.Equal("graphics quality: low", bench.qualityTxt.text);
		Assert.False(bench.mainCanvasUI.activeSelf);

		Press("Menu");
		Assert.True(Engine.RunUntil(() => ActiveScene == "MainMenu", 60));
	}

	[Fact]
	public void ChangingSceneSavesThePlayerAndTheWorldAndTheNewSceneLoadsThem()
	{
		PlayToHideout();
		SkipHideoutIntro();
		// The money goes from 500 to 800; the 30 XP lift the player to level 2 with 5 experience
		// left, and the damage is set to 20.
		WM.RPC_AddMoney(300);
		WM.RPC_AddXP(30);
		WM.localPlayer.damage = 20f;
		Engine.Frame();
		Assert.Equal(2, WM.localPlayer.skillManager.currentLevel);
		FPP_Player before = WM.localPlayer;

		// the player uses the pinboard, clicks the Suburb and starts the job
		PinboardActivator pinboard = Object.FindObjectOfType<PinboardActivator>();
		Vector3 at = pinboard.transform.position;
		before.SetPlayerPosition(new Vector3(at.x, 0.1f, at.z - 1f), Vector3.zero);
		Assert.True(Engine.RunUntil(() => before.currentDetected == pinboard.gameObject, 60));
		Tap("Interact");
		Click(pinboard.pinboard.GetComponentsInChildren<LocationButton>().Single(b => b.locationName == GameScenes.Location).GetComponent<Button>());
		Press("Start job");
		// Unity's null check on the old player becomes true once it is destroyed; the new player
		// must be spawned in the job scene within 3000 frames with the saved values.
		Assert.True(Engine.RunUntil(() => before == null && ActiveScene == GameScenes.Location && WM.localPlayer != null && WM.localPlayer.spawnedAndReady, 60 * 50));
		FPP_Player player = WM.localPlayer;
		Assert.Equal(800, (int)WM.sharedMoneySecured);
		Assert.Equal(2, player.skillManager.currentLevel);
		Assert.Equal(5, player.skillManager.currentExperience);
		Assert.Equal(20f, player.damage);
	}

	[Fact]
	public void TheMenuDeletesACorruptSaveAndStartingASessionBacksUpTheSoundOnes()
	{
		ES3.Save("Level", 3, "GameSave0.es3");
		// Slot 1 gets content that cannot be read as a save, while slot 0 gets a valid one.
		File.WriteAllText(Path.Combine(DataPath, "GameSave1.es3"), "\u0001garbage");
		MainMenu menu = AtMenu();
		Assert.True(menu.corruptedSaveFileInfo.activeSelf);
		// Opening the menu shows the corrupt-save notice, deletes only the unreadable file and
		// keeps slot 0.
		Assert.False(File.Exists(Path.Combine(DataPath, "GameSave1.es3")));
		Assert.True(File.Exists(Path.Combine(DataPath, "GameSave0.es3")));

		ToMainPage(menu);
		Press("Play");
		Press("Skip tutorial");
		Engine.Frame();
		// Starting the session must create exactly one Backup_ folder, and it holds only the valid
		// slot 0 file.
		string backup = Assert.Single(Directory.GetDirectories(DataPath, "Backup_*"));
		Assert.Equal(new[] { "GameSave0.es3" }, Directory.GetFiles(backup).Select(Path.GetFileName));
	}

	[Fact]
	public void ThePirateCopysFlagFileSetsThePiracyFlagWhenTheMenuStarts()
	{
		AtMenu();
		// Without the marker file, the menu leaves this key at 0.
		Assert.Equal(0, PlayerPrefs.GetInt("r7x2m8v1qe"));

		// The marker file is created in a _Redist folder under the data path; finally removes the
		// folder even if the second start fails, so later tests do not find it.
		string folder = Path.Combine(Application.dataPath, "_Redist");
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "fitgirl.md5"), "");
		try
		{
			Engine.Reset();
			GameScenes.Register();
			AtMenu();
		}
		finally
		{
			Directory.Delete(folder, true);
		}
		Assert.Equal(1, PlayerPrefs.GetInt("r7x2m8v1qe"));
	}

	[Fact]
	public void ASlotCardShowsItsSaveOpensTheMenuOrANewGameAndIsDeletedOnlyThroughItsConfirmation()
	{
		// Slot 1 is seeded with money and a level so its card shows them and opens MAIN directly.
		ES3.Save("TeamMoney", 1250, "GameSave1.es3");
		ES3.Save("Level", 3, "GameSave1.es3");
		MainMenu menu = AtMenu();
		Press("English");
		Press("Offline");
		Assert.True(Slot(0).emptyObj.activeSelf);
		Assert.False(Card(0, "Delete").gameObject.activeInHierarchy);
		Assert.Contains("credits: ₡1250", Slot(1).modeDescTxt.text);
		Assert.Contains("player level: 3", Slot(1).modeDescTxt.text);
		Click(Card(1));
		Assert.Equal("MAIN", Page(menu));

		Press("Change save slot");
		// While the delete confirmation is showing, clicking the card keeps the slot page open; No
		// keeps the file.
		Click(Card(1, "Delete"));
		Click(Card(1));
		Assert.Equal("CHANGE SAVE SLOT", Page(menu));
		Click(Card(1, "No"));
		Assert.True(File.Exists(Path.Combine(DataPath, "GameSave1.es3")));
		Click(Card(1, "Delete"));
		Click(Card(1, "Yes"));
		Assert.False(File.Exists(Path.Combine(DataPath, "GameSave1.es3")));
		// After Yes, the card shows as empty, its confirmation is hidden, and clicking it now
		// opens NEW GAME.
		Assert.True(Slot(1).emptyObj.activeSelf);
		Assert.False(Slot(1).deleteObj.activeSelf);
		Click(Card(1));
		Assert.Equal("NEW GAME", Page(menu));
	}

	[Fact]
	public void TheStatsPageLooksUpThePlayersRankAndScoreOnTheModesLeaderboard()
	{
		// Log messages are collected to check the leaderboard lookup, and the handler is removed
		// in finally so it does not outlive the test.
		var log = new List<string>();
		Application.LogCallback keep = (text, stack, type) => log.Add(text);
		Application.logMessageReceived += keep;
		try
		{
			MainMenu menu = AtMenu();
			ToMainPage(menu);
			Press("Stats");
			Engine.RunFrames(3);
			Assert.Equal("Standard mode", Object.FindObjectOfType<MenuModeStats>().nameTxt.text);
			// With no score uploaded yet, the lookup logs a failure instead of a rank.
			Assert.Contains("Failed to retrieve leaderboard entry or no entry exists.", log);

			// A game won before put its score on the mode's board, as the victory screen does.
			SteamLeaderboard board = SteamManager.Instance.GetComponent<SteamLeaderboard>();
			// After the upload and the receipt of rank and score, reopening the stats page logs
			// rank 1 with the uploaded 4200.
			board.UploadScore(4200, "CRIME_SCORE");
			Assert.True(Engine.RunUntil(() => board.receivedRankAndScore, 10));
			Press("Back");
			Press("Stats");
			Engine.RunFrames(3);
			Assert.Contains("User Rank: 1, Score: 4200", log);
		}
		finally
		{
			Application.logMessageReceived -= keep;
		}
	}

	[Fact]
	public void TheRefundButtonOpensSteamsHelpPageAndQuitsTheGame()
	{
		MainMenu menu = AtMenu();
		ToMainPage(menu);
		Press("Refund");
		// Refund must open the help page and begin quitting the application.
		Assert.Equal("https://help.steampowered.com/", Application.lastOpenedURL);
		Assert.True(Application.isQuitting);
	}

	[Fact]
	public void AWheelOrAGamepadDisabledInTheSettingsDoesNotTakeOverTheMenu()
	{
		MainMenu menu = AtMenu();
		// A racing wheel does not count as a controller, so the controller UI stays hidden.
		ReInput.ConnectController("Logitech G29 Racing Wheel");
		Engine.RunFrames(3);
		Assert.False(GameSettings.Instance.usingController);
		Assert.False(menu.controllerUI.activeSelf);

		ToMainPage(menu);
		Press("Settings");
		Click(Object.FindObjectOfType<SettingsUI>().disableControllerToggle);
		Engine.RunFrames(10);
		Assert.True(GameSettings.Instance.gameSettingsData.disableController);
		Press("Back");
		ReInput.ConnectController("Xbox Wireless Controller");
		// With disableController saved, even a gamepad with its left stick moved does not switch
		// the menu to controller use or show the cursor.
		ReInput.SetAxis("Left Joystick X", 1f);
		Engine.RunFrames(3);
		Assert.False(GameSettings.Instance.usingController);
		Assert.False(menu.uiCursorManager.cursorCanvas.activeSelf);
	}
}
