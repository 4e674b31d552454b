/*
 * Connects the settings screen's widgets to the shared GameSettings instance and its
 * gameSettingsData record. On first enable it fills the resolution and refresh-rate dropdowns and
 * opens page 0. On every enable LoadSettings copies the stored values into the widgets.
 * ApplySettings works the other way: it copies every widget back into the data, hands it to the
 * manager and refreshes dependent widget states. ApplySettingsAfterSec and Update put a short
 * delay in front of that apply. OnDisable saves the data and closes the input mapper if it is
 * open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired.UI.ControlMapper;
using I2.Loc;

public class SettingsUI : MonoBehaviour
{
	public List<GameObject> pages;
	public List<Image> selectedButtonImgs;
	public TextMeshProUGUI pageNameTxt;
	public TMP_Dropdown fullscreenModeDropdown;
	public TMP_Dropdown resolutionsDropdown;
	public TMP_Dropdown refreshRateDropdown;
	public TMP_Dropdown vsyncDropdown;
	public TMP_Dropdown framerateDropdown;
	public TMP_Dropdown qualityDropdown;
	public TMP_Dropdown antiAliasingDropdown;
	public TMP_Dropdown antiAliasingQualityDropdown;
	public TMP_Dropdown crosshairDropdown;
	public TMP_Dropdown UIScaleDropdown;

	public Toggle subtitlesToggle;
	public Toggle headbobToggle;
	public Toggle cameraShakeToggle;

	public Toggle vignetteToggle;
	public Toggle hbaoToggle;
	public Toggle grainToggle;
	public Toggle bloomToggle;

	public Slider fovSlider;
	public TextMeshProUGUI fovTxt;
	public Toggle fovEffectsToggle;
	public Slider shadowDistanceSlider;
	public TextMeshProUGUI shadowDistanceTxt;
	public Slider brightnessSlider;
	public Slider contrastSlider;
	public Toggle minigameTutorialsToggle;
	public Toggle showControlsToggle;
	public Toggle staminaEffectToggle;
	public Toggle playerHighlightToggle;
	public Toggle showNicknamesToggle;
	public Toggle skipHideoutIntroToggle;
	public Toggle itemMarkersToggle;
	public Toggle skipIntroLogosToggle;

	public Toggle coordinatesToggle;

	public Toggle invertYToggle;
	public Toggle invertItemScrollToggle;
	public Slider mouseSensitivitySlider;
	public Slider cursorSensitivitySlider;
	public Toggle disableControllerToggle;


	public Slider SFXVolSlider;
	public Slider musicVolSlider;
	public Slider voiceVolSlider;

	public ControlMapper controlMapper;
	public CanvasGroup myGroup;

	public Image graphicSettingWarningImg;

	/// <summary>
	/// Cached from GameSettings.Instance in OnEnable; every other method reads and writes
	/// gameSettingsData through it, so none of them can run before the first enable.
	/// </summary>
	GameSettings settingsScript;

	/// <summary>
	/// Parallel lists with one entry per resolution dropdown option, in the same order;
	/// SetResolution reads both at the dropdown's index.
	/// </summary>
	public List<int> resolutionsX;
	public List<int> resolutionsY;

	/// <summary>
	/// Guards the one-time option building, because CreateResolutionOptions appends to
	/// resolutionsX/Y and would duplicate them on a second run.
	/// </summary>
	bool onlyOnce;

	/// <summary>
	/// A pending delayed apply; Update counts applySettingsTimer down while this is true.
	/// </summary>
	public bool applySettingsAfterSec;
	float applySettingsTimer;

	void OnEnable()
	{
		if(settingsScript == null)
        {
			settingsScript = GameSettings.Instance;
        }
		if(onlyOnce == false)
        {
			onlyOnce = true;
			CreateResolutionOptions();
			CreateRefreshRateOptions();
			ActivatePage(0);
        }
        // Runs on every enable, so the widgets show the stored values even if the data changed
        // while the panel was hidden.
        LoadSettings();
	}

	void OnDisable()
	{
		settingsScript.SaveSettings();

		// Drops any pending delayed apply, so a change made less than the delay before closing is
		// not applied by this component.
		applySettingsAfterSec = false;

		// Closing the mapper here also restores this panel's CanvasGroup, which OpenMapper(true)
		// had hidden.
		if (controlMapper.isOpen)
		{
			OpenMapper(false);
		}
	}

	public void RestoreDefaults()
    {
		// The current data is saved before the manager resets it; afterwards the widgets are
		// reloaded from the reset data.
		settingsScript.SaveSettings();
		settingsScript.RestoreDefaults();

		LoadSettings();
		ActivatePage(0);
	}

	public void CheckGraphicSettingWarning()
    {
		// Unity reports this size in megabytes.
		int graphicsMemory = SystemInfo.graphicsMemorySize;

		int quality = QualitySettings.GetQualityLevel();

		// Stays 0 for a negative quality level, and then the warning never shows.
		int requiredMemory = 0;

		// Levels 3 and up need 12000, levels 1–2 need 8000 and level 0 needs 4000. For example, a
		// 6144 MB card at level 2 gives 6144 < 8000, so the warning image is shown.
		if(quality >= 4 || quality == 3)
        {
			requiredMemory = 12000;
        }
		else if(quality == 2 || quality == 1)
        {
			requiredMemory = 8000;
        }
		else if(quality == 0)
        {
			requiredMemory = 4000;
        }

		if(graphicsMemory < requiredMemory)
        {
			graphicSettingWarningImg.enabled = true;
        }
		else
        {
			graphicSettingWarningImg.enabled = false;
        }
    }

	public void ApplySettingsAfterSec()
    {		
		applySettingsAfterSec = true;
		// Calling this again before the timer runs out resets it to 0.1 s, so a burst of changes
		// ends in a single ApplySettings.
		applySettingsTimer = 0.1f;
	}

	public void RefreshTexts()
    {
		// The values are rounded for display only. For example, a shadowDistance of 74.6 shows as
		// "(75m)".
		shadowDistanceTxt.text = LocalizationManager.GetTranslation("shadow distance") + " (" + Mathf.RoundToInt(settingsScript.gameSettingsData.shadowDistance).ToString() + "m)";
		fovTxt.text = LocalizationManager.GetTranslation("field of view") + " (" + Mathf.RoundToInt(settingsScript.gameSettingsData.fieldOfView).ToString() + ")";
	}

	private void Update()
    {
		if (applySettingsAfterSec)
        {
			// Unscaled time, so the countdown still runs while Time.timeScale is 0.
			applySettingsTimer -= Time.unscaledDeltaTime;

			if(applySettingsTimer <= 0)
            {
				applySettingsAfterSec = false;

				ApplySettings();
            }
        }
    }

	public void OpenMapper(bool tru)
    {
		// If the mapper object is inactive, the call does nothing and this panel keeps its current
		// visibility.
		if (!controlMapper.gameObject.activeInHierarchy)
			return;

		if (tru)
		{
			// Hides this panel and stops it from taking input or raycasts while the mapper is
			// shown over it.
			myGroup.alpha = 0;
			myGroup.interactable = false;
			myGroup.blocksRaycasts = false;
			controlMapper.Open();
		}
		else
		{
			myGroup.alpha = 1;
			myGroup.interactable = true;
			myGroup.blocksRaycasts = true;
			controlMapper.Close(true);
		}
	}

	public void ActivatePage(int nr)
    {
        // pages and selectedButtonImgs are matched by index. nr must be a valid index in both
        // lists, or the indexer throws after everything has already been hidden.
        foreach (GameObject page in pages)
        {
			page.SetActive(false);
        }
		foreach (Image img in selectedButtonImgs)
		{
			img.enabled = false;
		}
		// The page GameObject's name is used as the localization key for the title.
		pageNameTxt.text = LocalizationManager.GetTranslation(pages[nr].transform.name);

		selectedButtonImgs[nr].enabled = true;
		pages[nr].SetActive(true);
    }

    public void CreateResolutionOptions()
    {
        Resolution[] resolutions = Screen.resolutions;
        string res = "";
        List<string> resOptions = new List<string>();

        // A resolution is skipped only when its size equals the one just added, so only adjacent
        // entries with the same width and height collapse into one option.
        foreach (Resolution rez in resolutions)
        {
            if (res != rez.width.ToString() + "x" + rez.height.ToString())
            {
                resolutionsX.Add(rez.width);
                resolutionsY.Add(rez.height);
                res = rez.width.ToString() + "x" + rez.height.ToString();
                resOptions.Add(rez.width.ToString() + "x" + rez.height.ToString());
            }
        }

        resolutionsDropdown.ClearOptions();
        resolutionsDropdown.AddOptions(resOptions);
    }

    public void CreateRefreshRateOptions()
    {
        List<string> refreshRates = new List<string>();

        foreach (var rate in settingsScript.refreshRates)
        {
            // The rate is computed as a fraction and rounded. For example, 59940/1000 = 59.94,
            // which shows as "60 Hz". Option indexes match settingsScript.refreshRates, which is
            // what refreshRateIndex refers to.
            refreshRates.Add(Mathf.RoundToInt((float)rate.numerator / (float)rate.denominator).ToString() + " Hz");
        }

        refreshRateDropdown.ClearOptions();
        refreshRateDropdown.AddOptions(refreshRates);
    }

    public void SetResolution()
    {
        // This index maps into resolutionsX/Y because both were built in the same loop as the
        // options.
        int nr = resolutionsDropdown.value;

        settingsScript.gameSettingsData.resolutionX = resolutionsX[nr];
        settingsScript.gameSettingsData.resolutionY = resolutionsY[nr];
    }

    public void LoadSettings()
    {
        // The SetValueWithoutNotify and SetIsOnWithoutNotify calls update the widgets without
        // raising their change events.
        fullscreenModeDropdown.SetValueWithoutNotify(settingsScript.gameSettingsData.fullscreenMode);
        refreshRateDropdown.SetValueWithoutNotify(settingsScript.gameSettingsData.refreshRateIndex);
        vsyncDropdown.SetValueWithoutNotify(settingsScript.gameSettingsData.vsyncVal);
        qualityDropdown.SetValueWithoutNotify(settingsScript.gameSettingsData.qualityLevel);

        subtitlesToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.subtitles);
        headbobToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.headbob);
        cameraShakeToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.cameraShake);

        vignetteToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.vignette);
        hbaoToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.hbao);
        grainToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.grain);
        bloomToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.bloom);
        antiAliasingDropdown.SetValueWithoutNotify(settingsScript.gameSettingsData.antiAliasing);
        antiAliasingQualityDropdown.SetValueWithoutNotify(settingsScript.gameSettingsData.antialiasingQuality);

        UIScaleDropdown.SetValueWithoutNotify(settingsScript.gameSettingsData.UIScale);

        fovEffectsToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.fovEffects);
        skipIntroLogosToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.skipIntroLogos);
        skipHideoutIntroToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.skipHideoutIntro);

        staminaEffectToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.staminaEffect);
        playerHighlightToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.highlightPlayers);
        showNicknamesToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.showPlayerNicknames);
        itemMarkersToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.showItemMarkers);

        minigameTutorialsToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.viewMinigameTutorials);
        showControlsToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.showControls);
        invertYToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.invertY);
        invertItemScrollToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.invertItemScroll);

        mouseSensitivitySlider.SetValueWithoutNotify(settingsScript.gameSettingsData.mouseSensitivity);
        cursorSensitivitySlider.SetValueWithoutNotify(settingsScript.gameSettingsData.virtualCursorSensitivity);
        disableControllerToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.disableController);

        shadowDistanceSlider.SetValueWithoutNotify(settingsScript.gameSettingsData.shadowDistance);
        contrastSlider.SetValueWithoutNotify(settingsScript.gameSettingsData.contrast);
        brightnessSlider.SetValueWithoutNotify(settingsScript.gameSettingsData.brightness);

        coordinatesToggle.SetIsOnWithoutNotify(settingsScript.gameSettingsData.coordinates);

        SFXVolSlider.SetValueWithoutNotify(settingsScript.gameSettingsData.sfxVol);
        musicVolSlider.SetValueWithoutNotify(settingsScript.gameSettingsData.musicVol);
        voiceVolSlider.SetValueWithoutNotify(settingsScript.gameSettingsData.voiceVol);

        crosshairDropdown.SetValueWithoutNotify(settingsScript.gameSettingsData.crosshairSetting);

        // Every option text must parse as an integer, or int.Parse throws. If no option equals
        // maxFramerate, the dropdown keeps its previous selection.
        for (int i = 0; i < framerateDropdown.options.Count; i++)
        {
            if (int.Parse(framerateDropdown.options[i].text) == settingsScript.gameSettingsData.maxFramerate)
            {
                framerateDropdown.SetValueWithoutNotify(i);
            }
        }
        fovSlider.SetValueWithoutNotify(settingsScript.gameSettingsData.fieldOfView);

        // The selection follows the screen's current size, not the stored resolutionX/Y. With no
        // matching option, the previous selection stays.
        for (int i = 0; i < resolutionsDropdown.options.Count; i++)
        {
            if (resolutionsDropdown.options[i].text == Screen.width.ToString() + "x" + Screen.height.ToString())
            {
                resolutionsDropdown.SetValueWithoutNotify(i);
            }
        }

        // These run after all widgets are set, because CheckDropdowns reads the dropdown values
        // that were just loaded.
        RefreshTexts();
        CheckMusicSlider();
        CheckDropdowns();
    }

    public void CheckMusicSlider()
    {
		musicVolSlider.interactable = !settingsScript.gameSettingsData.muteMusic;
	}

    public void CheckDropdowns()
    {
        // vsync options 1 and 2 lock the framerate dropdown; any other value unlocks it.
        if (vsyncDropdown.value == 1 || vsyncDropdown.value == 2)
        {
            framerateDropdown.interactable = false;
        }
        else
        {
            framerateDropdown.interactable = true;
        }

        // The quality dropdown is usable only at anti-aliasing option 3, and the refresh rate only
        // at fullscreen mode 0.
        antiAliasingQualityDropdown.interactable = antiAliasingDropdown.value == 3;

        refreshRateDropdown.interactable = fullscreenModeDropdown.value == 0;
    }

    public void ApplySettings()
    {
        settingsScript.gameSettingsData.fullscreenMode = fullscreenModeDropdown.value;
        settingsScript.gameSettingsData.vsyncVal = vsyncDropdown.value;
        // Stores the number shown on the selected option, not its index. For example, an option
        // text "144" is stored as 144.
        settingsScript.gameSettingsData.maxFramerate = int.Parse(framerateDropdown.options[framerateDropdown.value].text);
        settingsScript.gameSettingsData.refreshRateIndex = refreshRateDropdown.value;

        settingsScript.gameSettingsData.qualityLevel = qualityDropdown.value;
        // Rounded before storing. For example, a slider at 89.6 stores 90.
        settingsScript.gameSettingsData.fieldOfView = Mathf.RoundToInt(fovSlider.value);

        settingsScript.gameSettingsData.subtitles = subtitlesToggle.isOn;
        settingsScript.gameSettingsData.headbob = headbobToggle.isOn;
        settingsScript.gameSettingsData.cameraShake = cameraShakeToggle.isOn;

        settingsScript.gameSettingsData.contrast = contrastSlider.value;
        settingsScript.gameSettingsData.brightness = brightnessSlider.value;
        settingsScript.gameSettingsData.shadowDistance = shadowDistanceSlider.value;
        settingsScript.gameSettingsData.vignette = vignetteToggle.isOn;
        settingsScript.gameSettingsData.hbao = hbaoToggle.isOn;
        settingsScript.gameSettingsData.grain = grainToggle.isOn;
        settingsScript.gameSettingsData.bloom = bloomToggle.isOn;
        settingsScript.gameSettingsData.antiAliasing = antiAliasingDropdown.value;
        settingsScript.gameSettingsData.antialiasingQuality = antiAliasingQualityDropdown.value;

        settingsScript.gameSettingsData.mouseSensitivity = mouseSensitivitySlider.value;
        settingsScript.gameSettingsData.virtualCursorSensitivity = cursorSensitivitySlider.value;
        settingsScript.gameSettingsData.disableController = disableControllerToggle.isOn;
        settingsScript.gameSettingsData.invertY = invertYToggle.isOn;

        settingsScript.gameSettingsData.viewMinigameTutorials = minigameTutorialsToggle.isOn;
        settingsScript.gameSettingsData.skipHideoutIntro = skipHideoutIntroToggle.isOn;

        settingsScript.gameSettingsData.showControls = showControlsToggle.isOn;
        settingsScript.gameSettingsData.crosshairSetting = crosshairDropdown.value;
        settingsScript.gameSettingsData.staminaEffect = staminaEffectToggle.isOn;
        settingsScript.gameSettingsData.coordinates = coordinatesToggle.isOn;
        settingsScript.gameSettingsData.highlightPlayers = playerHighlightToggle.isOn;
        settingsScript.gameSettingsData.showPlayerNicknames = showNicknamesToggle.isOn;
        settingsScript.gameSettingsData.showItemMarkers = itemMarkersToggle.isOn;
        settingsScript.gameSettingsData.invertItemScroll = invertItemScrollToggle.isOn;
        settingsScript.gameSettingsData.fovEffects = fovEffectsToggle.isOn;
        settingsScript.gameSettingsData.skipIntroLogos = skipIntroLogosToggle.isOn;
        settingsScript.gameSettingsData.UIScale = UIScaleDropdown.value;

        // A slider value at or below -30 is stored as -80, and anything above it is stored
        // unchanged. For example, -30 becomes -80, while -29.5 is kept.
        if (SFXVolSlider.value <= -30)
        {
            settingsScript.gameSettingsData.sfxVol = -80;
        }
        else
        {
            settingsScript.gameSettingsData.sfxVol = SFXVolSlider.value;
        }
        if (musicVolSlider.value <= -30)
        {
            settingsScript.gameSettingsData.musicVol = -80;
        }
        else
        {
            settingsScript.gameSettingsData.musicVol = musicVolSlider.value;
        }
        if (voiceVolSlider.value <= -30)
        {
            settingsScript.gameSettingsData.voiceVol = -80;
        }
        else
        {
            settingsScript.gameSettingsData.voiceVol = voiceVolSlider.value;
        }

        // Updates the labels and interactable states from the values just copied in, before the
        // data is handed over.
        RefreshTexts();
        CheckDropdowns();
        CheckMusicSlider();

        // The chosen resolution goes into the data before the manager's ApplySettings, so that
        // call sees it together with the other fields.
        SetResolution();
        settingsScript.ApplySettings();

        // Reads the engine's current quality level rather than qualityDropdown, so it runs after
        // the apply call.
        CheckGraphicSettingWarning();
    }
}
