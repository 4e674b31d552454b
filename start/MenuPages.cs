// The rest of the menu's pages and what the settings act on: the other languages, the refund and save-folder buttons,
// a save slot's delete button with its confirmation, the per-mode stats, the on-screen keyboard, the post-processing and the cameras.
using BeautifyForPPS;
using HorizonBasedAmbientOcclusion;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public static partial class GameScenes
{
	/// <summary>The menu's other languages, its refund, save-folder and stats buttons (the stats page with its way back), its camera and its canvas' scale.</summary>
	static void BuildMenuPages(MainMenu menu)
	{
		GameObject languages = menu.pages.Find(p => p.name == "SELECT LANGUAGE");
		foreach (string language in new[] { "German", "French", "Spanish", "Polish", "Russian" }) MenuButton(language, languages, () => menu.SetLanguage(language));

		GameObject main = menu.pages.Find(p => p.name == "MAIN");
		MenuButton("Refund", main, menu.ClickRefund);
		MenuButton("Open save folder", main, menu.OpenPersistentDataPath);
		MenuButton("Stats", main, () => menu.ActivatePage("STATS"));
		GameObject stats = MenuPage(menu, "STATS");
		MenuButton("Back", stats, () => menu.ActivatePage("MAIN"));
		MenuModeStats mode = Add<MenuModeStats>("Standard mode", stats);
		mode.menu = menu;
		mode.refreshLayout = stats.AddComponent<RefreshLayoutUI>();
		Blanked(mode);

		menu.mainCam = Add<Camera>("MenuCamera", menu.gameObject);
		SettingsCamera(menu.mainCam.gameObject);
		menu.mainCanvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920f, 1080f);
		menu.mainCanvas.AddComponent<UIScaler>();
	}

	/// <summary>A save slot card's delete button (shown with the slot's save) and the confirmation it opens.</summary>
	static void SlotDelete(SaveSlotInfo slot)
	{
		slot.modeInfoObj = Child("Info", slot.gameObject);
		slot.deleteObj = Child("Delete save?", slot.gameObject, false);
		MenuButton("Delete", slot.modeInfoObj, () => slot.deleteObj.SetActive(true));
		MenuButton("Yes", slot.deleteObj, slot.DeleteSaveFile);
		MenuButton("No", slot.deleteObj, () => slot.deleteObj.SetActive(false));
	}

	/// <summary>The on-screen keyboard that types the invite code with a gamepad: its keys are copies of one, walked with the dpad.</summary>
	static OnScreenKeyboard Keyboard(GameObject parent)
	{
		OnScreenKeyboard keyboard = Add<OnScreenKeyboard>("OnScreenKeyboard", parent);
		keyboard.allKeys = "1234567890qwertyuiopasdfghjklzxcvbnm-";
		GameObject keys = Child("Keys", keyboard.gameObject);
		foreach (string name in new[] { "Key", "Backspace" })
		{
			KeyboardKey key = Add<KeyboardKey>(name, keys);
			key.keyboard = keyboard;
			key.isBackspace = name == "Backspace";
			key.txt = Add<TextMeshProUGUI>("Text", key.gameObject);
			key.gameObject.AddComponent<Button>().onClick.AddListener(key.Click);
			if (key.isBackspace) keyboard.lastKeys.Add(key.gameObject);
			else keyboard.key = key;
		}
		keyboard.key.gameObject.SetActive(false);
		keyboard.lastKeys.Add(MenuButton("Close", keys, keyboard.CloseKeyboard).gameObject);
		UIControllerButtons pad = keyboard.gameObject.AddComponent<UIControllerButtons>();
		pad.uiCursor = Add<Image>("PadCursor", keyboard.gameObject);
		pad.getButtonsOnStart = true;
		pad.getButtonsDelay = 0.1f;
		keyboard.gameObject.SetActive(false);
		return keyboard;
	}

	/// <summary>The scene's post-processing volume, with the effects that the settings turn.</summary>
	static PostProcessVolume SettingsVolume(GameObject parent)
	{
		PostProcessVolume volume = Add<PostProcessVolume>("PostProcess", parent);
		volume.profile.AddSettings(ScriptableObject.CreateInstance<ColorGrading>());
		volume.profile.AddSettings(ScriptableObject.CreateInstance<Vignette>());
		volume.profile.AddSettings(ScriptableObject.CreateInstance<Grain>());
		volume.profile.AddSettings(ScriptableObject.CreateInstance<Beautify>());
		return volume;
	}

	/// <summary>What a camera of the game carries for the settings: the post-process layer (anti-aliasing) and HBAO.</summary>
	static void SettingsCamera(GameObject camera)
	{
		camera.AddComponent<PostProcessLayer>();
		camera.AddComponent<HBAO>();
		camera.AddComponent<GameCamera>();
	}
}
