// The menus and saves: the menu's settings page and the layout that the virtual cursor points at, the benchmark scene,
// the player's pause menu, and the end of a session as a player ends it (Escape, then the pause menu's Quit).
using Enviro;
using Rewired;
using Rewired.UI.ControlMapper;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class GameScenes
{
	/// <summary>The test plays the active scene itself: the scripted player stops until the next scene.</summary>
	public static void TakeOver() => s_Player = null;

	/// <summary>The menu's settings page (with its defaults, the key-binding screen and its way back) and benchmark button, and its canvas laid out on the screen for the virtual cursor.</summary>
	static void BuildMenuExtras(MainMenu menu)
	{
		// The raycaster lets EventSystem.RaycastAll, which the virtual cursor uses, hit the menu's
		// graphics.
		menu.raycaster = menu.mainCanvas.AddComponent<GraphicRaycaster>();
		GameObject main = menu.pages.Find(p => p.name == "MAIN");
		MenuButton("Settings", main, () => menu.ActivatePage("SETTINGS"));
		MenuButton("Benchmark", main, menu.StartBenchmark);
		// An Image makes the English entry a raycast target. Its fixed position and size give the
		// cursor a known place to hit.
		RectTransform english = menu.pages.Find(p => p.name == "SELECT LANGUAGE").transform.Find("English").gameObject.AddComponent<Image>().rectTransform;
		english.position = new Vector3(1400f, 540f, 0f);
		english.sizeDelta = new Vector2(300f, 80f);

		GameObject page = Child("SETTINGS", menu.mainCanvas, false);
		menu.pages.Add(page);
		MenuButton("Back", page, () => menu.ActivatePage("MAIN"));
		SettingsUI ui = Add<SettingsUI>("SettingsUI", page);
		ui.pages.Add(Child("Graphics", ui.gameObject));
		ui.selectedButtonImgs.Add(Add<Image>("GraphicsSelected", ui.gameObject));
		ui.myGroup = ui.gameObject.AddComponent<CanvasGroup>();
		MenuButton("Restore defaults", ui.gameObject, ui.RestoreDefaults);
		MenuButton("Controls", ui.gameObject, () => ui.OpenMapper(true));
		ui.controlMapper = Add<ControlMapper>("ControlMapper", page);
		MenuButton("Close", ui.controlMapper.gameObject, () => ui.OpenMapper(false));
		Blanked(ui);
		// AddOptions appends to whatever options the dropdown already has.
		Options(ui.fullscreenModeDropdown, "windowed", "fullscreen", "exclusive fullscreen");
		Options(ui.vsyncDropdown, "off", "on", "half");
		Options(ui.framerateDropdown, "30", "60", "120", "144", "240");
		Options(ui.qualityDropdown, "very low", "low", "medium", "high", "ultra");
		Options(ui.antiAliasingDropdown, "TAA", "SMAA", "FXAA", "FSR3", "none");
		Options(ui.antiAliasingQualityDropdown, "performance", "quality", "ultra");
		Options(ui.crosshairDropdown, "dot", "cross", "none");
		Options(ui.UIScaleDropdown, "small", "normal", "large");
		Range(ui.fovSlider, 50f, 90f);
		Range(ui.shadowDistanceSlider, 20f, 150f);
		Range(ui.brightnessSlider, 0f, 2f);
		Range(ui.contrastSlider, -30f, 30f);
		Range(ui.mouseSensitivitySlider, 0.1f, 5f);
		Range(ui.cursorSensitivitySlider, 0.1f, 3f);
		// All three volume sliders share the range -30..10.
		foreach (Slider volume in new[] { ui.SFXVolSlider, ui.musicVolSlider, ui.voiceVolSlider }) Range(volume, -30f, 10f);
		// The true flag includes inactive children, so every toggle, slider and dropdown on the
		// page applies settings on change.
		foreach (Toggle toggle in ui.GetComponentsInChildren<Toggle>(true)) toggle.onValueChanged.AddListener(on => ui.ApplySettingsAfterSec());
		foreach (Slider slider in ui.GetComponentsInChildren<Slider>(true)) slider.onValueChanged.AddListener(value => ui.ApplySettingsAfterSec());
		foreach (TMP_Dropdown dropdown in ui.GetComponentsInChildren<TMP_Dropdown>(true)) dropdown.onValueChanged.AddListener(value => ui.ApplySettingsAfterSec());
	}

	static void Options(TMP_Dropdown dropdown, params string[] options) => dropdown.AddOptions(ListOf(options));

	static void Range(Slider slider, float min, float max)
	{
		slider.minValue = min;
		slider.maxValue = max;
	}

	/// <summary>The benchmark: a camera flight over a lit world while the frame rate is measured, then the results with the way back to the menu.</summary>
	static void BuildBenchmark()
	{
		BuildSettings();
		Add<CursorLockManager>("CursorLockManager");
		Benchmark bench = Add<Benchmark>("Benchmark");
		bench.enviro = Add<EnviroManager>("Enviro");
		bench.cameraAnim = Add<Camera>("Camera").gameObject.AddComponent<Animation>();
		// An empty 5-second clip gives the flight a length without any motion.
		bench.cameraAnim.clip = new AnimationClip { name = "Flight", length = 5f };
		bench.resultCanvasUI = Child("ResultCanvas", bench.gameObject, false);
		bench.resultCanvasUI.AddComponent<RefreshLayoutUI>();
		MenuButton("Menu", bench.resultCanvasUI, bench.QuitMenu);
		Add<EventSystem>("EventSystem");
		Blanked(bench);
		// Relies on Blanked having filled blurPP.
		bench.blurPP.SetActive(false);
		// Played last, once every field of the benchmark is set.
		bench.cameraAnim.Play();
	}

	/// <summary>The pause menu on the player prefab, under its pause canvas, with its main page and buttons; online, the session's code
	/// and invite buttons and a row per player (copied from a hidden one) with the host's kick button.</summary>
	static void BuildPauseMenu(FPP_Player player)
	{
		GameObject root = player.gameObject;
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
		// ButtonInformation makes the virtual cursor send OnCursorEnter and OnCursorExit to the
		// Quit button.
		pause.quitGameButton.gameObject.AddComponent<ButtonInformation>();
		pause.returnToLobbyButton = MenuButton("Return to lobby", main, pause.ReturnToLobby);
		pause.onlineObj = Child("Online", main);
		pause.copyRoomNameButton = MenuButton("Copy code", pause.onlineObj, pause.CopySessionName).gameObject;
		MenuButton("Invite", pause.onlineObj, pause.OpenInviteOverlay);
		PausePlayerInfo row = Add<PausePlayerInfo>("PlayerRow", Child("Players", pause.onlineObj));
		row.myPlayer = player;
		row.pauseMenu = pause;
		Button kick = MenuButton("Kick", row.gameObject, row.KickPlayer);
		row.kickTxt = kick.GetComponentInChildren<TextMeshProUGUI>();
		row.buttons.Add(kick.gameObject);
		// The row is a hidden template that per-player rows are copied from.
		Blanked(row).gameObject.SetActive(false);
		pause.playerInfoObj = row;
		Blanked(pause);
	}

	/// <summary>A first visit plays the hideout's intro camera: the player skips it with Escape.</summary>
	public static void SkipHideoutIntro()
	{
		HideoutIntro intro = Object.FindObjectOfType<HideoutIntro>();
		if (intro == null) return;
		// Waits up to 60 frames for the intro to end or its camera to come on, then presses Escape
		// for 2 frames.
		Engine.RunUntil(() => !intro.enabled || intro.introCamera.gameObject.activeSelf, 60);
		Input.SetKey(KeyCode.Escape, true);
		Engine.RunFrames(2);
		Input.SetKey(KeyCode.Escape, false);
		Engine.RunFrames(30);
	}

	/// <summary>Ends the session as the player does: "Escape" opens the pause menu, its Quit button saves and goes back to the menu.</summary>
	public static bool QuitToMenu()
	{
		WorldManager wm = WorldManager.Instance;
		FPP_Player player = wm.localPlayer;
		// the hideout's saver first brings back what lay there (a quit before it would save an empty hideout), and a first visit's intro is skipped
		Engine.RunUntil(() => wm.sceneSaver == null || !wm.sceneSaver.tryLoad && wm.loadingItemsCounter == 0, ReactionFrames * 4);
		SkipHideoutIntro();
		ReInput.SetButton("Escape", true);
		// Escape is released whether or not the pause opened in time.
		bool paused = Engine.RunUntil(() => player.pauseActive, ReactionFrames);
		ReInput.SetButton("Escape", false);
		if (!paused) return false;
		// Gives the pause menu frames to set itself up before its button is clicked.
		Engine.RunFrames(ReactionFrames);
		Click(player.pauseMenu.quitGameButton);
		// True only if MainMenu becomes the active scene within 4 × ReactionFrames.
		return Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", ReactionFrames * 4);
	}
}
