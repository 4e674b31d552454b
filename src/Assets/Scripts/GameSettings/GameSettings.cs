/*
 * Loads, saves and applies the player's settings (display, quality, audio, post-processing, camera
 * anti-aliasing, UI scale) and tracks whether the player is using a gamepad or keyboard and mouse.
 * Start builds the refresh-rate list before LoadSettings, which reads the saved GameSettingsData
 * through ES3 or builds hardware-based defaults, then calls ApplySettings and marks settings as
 * loaded. SaveSettings writes the current data and reapplies it. Cameras and UI scalers register
 * themselves so each apply pass reaches them. Rewired connect events assign gamepads only after
 * settings are loaded, and Update rechecks the last used input device every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using HorizonBasedAmbientOcclusion;
using PI.NGSS;
using TND.FSR;
using UnityEngine.Rendering.PostProcessing;
using Rewired;
using System;
using UnityEngine.SceneManagement;

public class GameSettings : MonoBehaviour
{
	/// <summary>
	/// Current settings; replaced as a whole by LoadSettings and written out by SaveSettings, so
	/// edits made through the menu must be saved to persist.
	/// </summary>
	public GameSettingsData gameSettingsData;
	/// <summary>
	/// Added to the player's contrast value before it is written to the color grading override.
	/// </summary>
	public float contrastOffset;
	public AudioMixerGroup sfxMixer;
    public AudioMixerGroup musicMixer;
    public AudioMixerGroup voiceMixer;
	/// <summary>
	/// Distinct refresh rates offered for selection, highest first;
	/// gameSettingsData.refreshRateIndex indexes into this list.
	/// </summary>
	public List<RefreshRate> refreshRates = new List<RefreshRate>();

	public PostProcessVolume volume;
	private ColorGrading cg;
	private Vignette vg;
	private Grain gr;
	private ChromaticAberration ca;
	private BeautifyForPPS.Beautify beautify;

	public NGSS_Directional directionalLight;

	/// <summary>
	/// Set only at the end of LoadSettings; controller assignment waits for it so the
	/// disableController check reads loaded data.
	/// </summary>
	bool settingsLoaded = false;

	public string controllerName;

	public List<GameObject> gameCameras;

	public List<UIScaler> uiScalers;

	//Controls properties
	Rewired.Player rewiredPlayer;

	enum LastInputType
	{
		None = 0,
		Keyboard = 1,
		Mouse = 2
	}

	/// <summary>
	/// Only written, never read, in the shown code.
	/// </summary>
	LastInputType lastInput = LastInputType.None;

	public bool usingKeyboardMouse;
	public bool usingController;

	/// <summary>
	/// Treats two rates as equal only when both numerator and denominator match, so 60/1 and 120/2
	/// are different.
	/// </summary>
	private class RefreshRateComparer : IEqualityComparer<RefreshRate>
	{
		public bool Equals(RefreshRate x, RefreshRate y)
		{
			return x.numerator == y.numerator && x.denominator == y.denominator;
		}

		public int GetHashCode(RefreshRate obj)
		{
			return obj.numerator.GetHashCode() ^ obj.denominator.GetHashCode();
		}
	}

	/// <summary>
	/// Assigned in Awake, so if several instances awake the last one is returned by Instance.
	/// </summary>
	private static GameSettings _instance;

	private void Awake()
	{
		// The handlers registered below are removed again in OnDestroy so the Rewired events do
		// not call into a destroyed component.
		_instance = this;

		//Controls init
		rewiredPlayer = Rewired.ReInput.players.GetPlayer(0);

		//Register for controller connections
		Rewired.ReInput.ControllerConnectedEvent += OnControllerConnected;
		Rewired.ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
	}

	public static GameSettings Instance
	{
		get
		{
			return _instance;
		}
	}


	private void Start()
	{
		// Must run before LoadSettings, because ApplySettings clamps the saved refreshRateIndex
		// against this list.
		GetRefreshRates();
		LoadSettings();
	}


	private void Update()
	{
		CheckIfLastUsedKeyboardOrMouse();
	}

	/// <summary>
	/// Checks keyboard, then sticks, then mouse movement, then mouse buttons, so in one frame a
	/// later source overrides an earlier one; mouse input wins over stick input. Prompts are
	/// refreshed only when the active scheme actually changes, not every frame.
	/// </summary>
	public void CheckIfLastUsedKeyboardOrMouse()
	{
		bool shouldUseController = false;
		bool shouldUseKeyboardMouse = false;

		// Check for keyboard input
		bool keyboardInputDetected = Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return);
		// Only these six keys count as keyboard use; other keys do not switch the scheme.
		if (keyboardInputDetected)
		{
			lastInput = LastInputType.Keyboard;
			shouldUseController = false;
			shouldUseKeyboardMouse = true;
		}

		// Check for controller input
		Vector2 leftJoystickInput = new Vector2(rewiredPlayer.GetAxis("Left Joystick X"), rewiredPlayer.GetAxis("Left Joystick Y"));
		Vector2 rightJoystickInput = new Vector2(rewiredPlayer.GetAxis("Right Joystick X"), rewiredPlayer.GetAxis("Right Joystick Y"));

		// A dead zone of 0.1 on stick magnitude keeps small drift from switching to controller
		// mode.
		if (leftJoystickInput.magnitude > 0.1f || rightJoystickInput.magnitude > 0.1f)
		{
			lastInput = LastInputType.None;
			shouldUseController = true;
			shouldUseKeyboardMouse = false;
		}

		// Check for mouse input
		Vector2 mouseInput = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));

		if (mouseInput.magnitude > 0.1f)
		{
			lastInput = LastInputType.Mouse;
			shouldUseController = false;
			shouldUseKeyboardMouse = true;
		}

		// Check for mouse button input
		if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
		{
			lastInput = LastInputType.Mouse;
			shouldUseController = false;
			shouldUseKeyboardMouse = true;
		}

		// With controllers disabled the scheme is forced to keyboard and mouse regardless of what
		// was detected above.
		if (gameSettingsData.disableController)
		{
			shouldUseController = false;
			usingController = false;
			shouldUseKeyboardMouse = true;
		}

		// Apply changes to control scheme
		if (shouldUseController && !usingController)
		{
			usingKeyboardMouse = false;
			usingController = true;

			RefreshPlayerControlPrompts();
		}

		if (shouldUseKeyboardMouse && !usingKeyboardMouse)
		{
			usingController = false;
			usingKeyboardMouse = true;

			RefreshPlayerControlPrompts();
		}
	}

	/// <summary>
	/// Only joystick-type controllers are handled; other types are ignored without a log line.
	/// </summary>
	private void OnControllerConnected(ControllerStatusChangedEventArgs args)
	{
		Rewired.Controller newController = ReInput.controllers.GetController(args.controllerType, args.controllerId);
		if (newController.type == ControllerType.Joystick)
		{
			Joystick joystick = (Joystick)newController;

			if (IsProperJoystick(joystick))
			{
				// Assignment is deferred to a coroutine because the device may connect before
				// LoadSettings has run.
				StartCoroutine(AssignControllerNextFrame(joystick));
			}
			else
			{
				Debug.Log("Steering wheel detected and ignored: " + joystick.name);
			}
		}
	}

	/// <summary>
	/// Removes all connected gamepads from the player, so gamepads cannot be used to control the character.
	/// </summary>
	public void ForceDisconnectGamepads()
	{
		// Iterate through all assigned controllers for the player
		foreach (Controller controller in rewiredPlayer.controllers.Controllers)
		{
			if (controller.type == ControllerType.Joystick && controller.isConnected)
			{
				// Remove the controller from the player
				rewiredPlayer.controllers.RemoveController(controller);
			}
		}

		// Clears the controller state even when no gamepad was removed.
		usingController = false;
		controllerName = "";
	}

	private IEnumerator AssignControllerNextFrame(Joystick joystick)
	{
		// Wait one frame to ensure connection stability
		yield return null;

		// Polls once per frame until LoadSettings finishes.
		while (!settingsLoaded)
		{
			yield return new WaitForEndOfFrame();
		}

		if (gameSettingsData.disableController)
		{
			yield break;
		}

		// Assign the joystick to the player
		rewiredPlayer.controllers.AddController(joystick, false);
		rewiredPlayer.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
		usingKeyboardMouse = false;
		usingController = true;
		controllerName = joystick.name;
		// The prompts are refreshed one frame later, after the new joystick maps are loaded.
		yield return new WaitForEndOfFrame();
		RefreshPlayerControlPrompts();
	}

	public void RefreshPlayerControlPrompts()
	{
		try
		{
			// Skips the refresh until the local player exists and its playtime exceeds 1; errors
			// from the prompt components are only logged.
			if (WorldManager.Instance != null && WorldManager.Instance.localPlayer != null && WorldManager.Instance.localPlayer.playtime > 1)
			{
				DisplayKeyUI[] dUI = WorldManager.Instance.localPlayer.GetComponentsInChildren<DisplayKeyUI>(true);
				RefreshLayoutUI[] rUI = WorldManager.Instance.localPlayer.GetComponentsInChildren<RefreshLayoutUI>(true);

				foreach (DisplayKeyUI display in dUI)
				{
					display.ShowPrompt();
				}

				foreach (RefreshLayoutUI display in rUI)
				{
					display.Refresh();
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Couldnt refresh key prompts: " + e.Message);
		}
	}

	/// <summary>
	/// Clears the state for any disconnect without checking which controller left.
	/// </summary>
	private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
	{
		usingController = false;
		controllerName = "";
	}

	/// <summary>
	/// Rejects a joystick when its lowercased name contains any of the listed substrings; all other
	/// names are accepted.
	/// </summary>
	private bool IsProperJoystick(Joystick joystick)
	{
		string name = joystick.name.ToLower();
		return !(name.Contains("wheel") || name.Contains("steering") || name.Contains("logitech") || name.Contains("thrustmaster") || name.Contains("razer") || name.Contains("keyboard"));
	}

	public void RestoreDefaults()
	{
		// With no saved file nothing happens; otherwise the file is deleted and LoadSettings falls
		// into its default branch and applies those values without saving them.
		if (ES3.FileExists("gameSettings.data"))
		{
			ES3.DeleteFile("gameSettings.data");
			LoadSettings();
		}
	}

	/// <summary>
	/// Applies the current scale even when the scaler was already registered, so a newly created
	/// scaler picks up the setting at once.
	/// </summary>
	public void AddUIScaler(UIScaler scaler)
	{
		if (!uiScalers.Contains(scaler))
		{
			uiScalers.Add(scaler);

		}
		ApplyUIScale();
	}

	public void ApplyUIScale()
	{
		foreach (UIScaler scaler in uiScalers)
		{
			scaler.ApplyScale();
		}
	}

	/// <summary>
	/// Duplicates are ignored, but all cameras are updated so the new one matches current settings.
	/// </summary>
	public void AddGameCamera(GameObject cam)
	{
		if (!gameCameras.Contains(cam))
		{
			gameCameras.Add(cam);

		}
		ApplyCameraSettings();
	}

	public void RemoveGameCamera(GameObject cam)
	{
		if (gameCameras.Contains(cam))
		{
			gameCameras.Remove(cam);
		}
	}

	/// <summary>
	/// Cameras without HBAO or a PostProcessLayer are skipped for that part. antiAliasing maps 0
	/// TAA, 1 SMAA, 2 FXAA, 3 FSR3, 4 none; any other value leaves the layer's mode unchanged.
	/// </summary>
	public void ApplyCameraSettings()
	{
		foreach (GameObject camera in gameCameras)
		{
			//HBAO
			if (camera.GetComponent<HBAO>())
			{
				camera.GetComponent<HBAO>().enabled = gameSettingsData.hbao;
			}

			//Antialiasing
			if (camera.GetComponent<PostProcessLayer>())
			{
				PostProcessLayer ppl = camera.GetComponent<PostProcessLayer>();

				//TAA
				if (gameSettingsData.antiAliasing == 0)
				{
					ppl.antialiasingMode = PostProcessLayer.Antialiasing.TemporalAntialiasing;
				}
				//SMAA
				else if (gameSettingsData.antiAliasing == 1)
				{
					ppl.antialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
				}

				//FXAA
				else if (gameSettingsData.antiAliasing == 2)
				{
					ppl.antialiasingMode = PostProcessLayer.Antialiasing.FastApproximateAntialiasing;
				}
				//FSR3
				else if (gameSettingsData.antiAliasing == 3)
				{
					//Define quality

					if (gameSettingsData.antialiasingQuality == 0)
					{
						ppl.fsr3.qualityMode = FSR3_Quality.Performance;
					}
					else if (gameSettingsData.antialiasingQuality == 1)
					{
						ppl.fsr3.qualityMode = FSR3_Quality.Quality;
					}
					else if (gameSettingsData.antialiasingQuality == 2)
					{
						ppl.fsr3.qualityMode = FSR3_Quality.Ultra;
					}

					ppl.fsr3.sharpness = 0.75f;

					ppl.antialiasingMode = PostProcessLayer.Antialiasing.FSR3;
				}

				else if (gameSettingsData.antiAliasing == 4)
				{
					//No antialiasing
					ppl.antialiasingMode = PostProcessLayer.Antialiasing.None;
				}

			}

		}
	}

	private bool IsLikelySteamDeck()
	{
		// Detection rests only on a case-insensitive substring of the GPU name reported by
		// SystemInfo.
		return SystemInfo.graphicsDeviceName.ToLower().Contains("radv vangogh");
	}

	/// <summary>
	/// Both sizes are in megabytes. Example: 10000 MB VRAM and 16000 MB RAM fails the two VRAM &gt;
	/// 12000 tiers, passes VRAM &gt; 8000 and RAM &gt; 8000, and returns 2; anything smaller
	/// returns 1.
	/// </summary>
	public int GetDefaultQualityLevel()
	{
		//Compute dedicated vram + System RAM and suggest a performance profile
		int vram = SystemInfo.graphicsMemorySize;
		int ram = SystemInfo.systemMemorySize;

		return IsLikelySteamDeck() ? 1
				: vram > 12000 && ram > 12000 ? 4
				: (vram > 12000 && ram > 8000 ? 3
				: (vram > 8000 && ram > 8000 ? 2
				: 1));
	}

	public void GetRefreshRates()
	{
		refreshRates.Clear();

		try
		{
			var resolutions = Screen.resolutions;
			var uniqueRoundedRatesSet = new HashSet<uint>();

			foreach (var res in resolutions)
			{
				var rr = res.refreshRateRatio;
				// Rounds each rate to whole hertz and stores it over 1, so 60000/1001 (about
				// 59.94) and 60/1 both become a single 60 entry.
				var roundedRate = (uint)Mathf.RoundToInt((float)rr.numerator / (float)rr.denominator);

				if (!uniqueRoundedRatesSet.Contains(roundedRate))
				{
					uniqueRoundedRatesSet.Add(roundedRate);
					refreshRates.Add(new RefreshRate { numerator = roundedRate, denominator = 1 });
				}
			}

			// Descending Sort
			refreshRates.Sort((a, b) =>
			{
				float aVal = (float)a.numerator / a.denominator;
				float bVal = (float)b.numerator / b.denominator;
				return bVal.CompareTo(aVal);
			});
		}
		catch (Exception e)
		{
			Debug.LogWarning($"Failed to get refresh rates. Adding fallback 60Hz. Error: {e.Message}");
			// The fallback is added only if reading resolutions throws; an empty result with no
			// error leaves the list empty.
			refreshRates.Add(new RefreshRate { numerator = 60, denominator = 1 });
		}
	}

	public void LoadSettings()
	{
		ES3Settings settings = new ES3Settings("gameSettings.data", null);
		if (ES3.KeyExists("GameSettings", settings))
		{
			gameSettingsData = ES3.Load<GameSettingsData>("GameSettings", settings);
		}
		else
		{
			// Defaults differ when a Steam Deck is detected: windowed mode 0, vsync 2, smaller
			// FOV, shadow distance and HBAO off, larger UI scale and mouse sensitivity.
			GameSettingsData data = new GameSettingsData();
			data.qualityLevel = GetDefaultQualityLevel();
			data.fullscreenMode = IsLikelySteamDeck() ? 0 : 1;
			data.resolutionX = Screen.currentResolution.width;
			data.resolutionY = Screen.currentResolution.height;
			data.vsyncVal = IsLikelySteamDeck() ? 2 : 1;
			data.maxFramerate = 60;
			data.refreshRateIndex = 0;
			data.subtitles = true;
			data.cameraShake = true;
			data.fieldOfView = IsLikelySteamDeck() ? 57 : 60;
			data.headbob = true;
			data.shadowDistance = IsLikelySteamDeck() ? 45 : 90;
			data.fovEffects = true;
			data.contrast = 0;
			data.brightness = 1;
			data.UIScale = IsLikelySteamDeck() ? 2 : 1;
			data.vignette = true;
			data.grain = true;
			data.bloom = true;
			data.skipIntroLogos = false;
			data.highlightPlayers = true;
			data.showPlayerNicknames = true;
			data.showItemMarkers = true;
			data.skipHideoutIntro = false;
			data.coordinates = false;
			data.viewMinigameTutorials = true;
			data.showControls = true;
			data.crosshairSetting = 0;
			data.staminaEffect = true;
			data.hbao = IsLikelySteamDeck() ? false : true;
			data.antiAliasing = 0;
			data.antialiasingQuality = 1;
			data.invertY = false;
			data.invertItemScroll = false;
			data.mouseSensitivity = IsLikelySteamDeck() ? 2 : 1;
			data.virtualCursorSensitivity = 1;
			data.disableController = false;
			data.sfxVol = 0;
			data.musicVol = 0;
			data.muteMusic = false;
			data.voiceVol = 0;
			gameSettingsData = data;
		}

		// The effect references are fetched on every load; without a volume they stay unset and
		// the post-processing part of ApplySettings is skipped.
		if (volume != null)
		{
			//Get the colorgrading settings
			volume.profile.TryGetSettings<ColorGrading>(out cg);
			volume.profile.TryGetSettings<ChromaticAberration>(out ca);
			volume.profile.TryGetSettings<Vignette>(out vg);
			volume.profile.TryGetSettings<Grain>(out gr);
			volume.profile.TryGetSettings<BeautifyForPPS.Beautify>(out beautify);
		}

		ApplySettings();
		// Set after applying, so controller coroutines waiting on it see fully applied settings.
		settingsLoaded = true;
	}

	/// <summary>
	/// Saves before applying, so the file holds the values even if applying fails partway.
	/// </summary>
	public void SaveSettings()
	{
		ES3Settings settings = new ES3Settings("gameSettings.data", null);
		ES3.Save("GameSettings", gameSettingsData, settings);
		ApplySettings();
	}

	public void ApplySettings()
	{
		//Options
		FullScreenMode fullscreenMode = FullScreenMode.Windowed;
		// fullscreenMode 1 is borderless fullscreen, 2 is exclusive, and any other value is
		// windowed.
		if (gameSettingsData.fullscreenMode == 1)
		{
			fullscreenMode = FullScreenMode.FullScreenWindow;
		}
		else if (gameSettingsData.fullscreenMode == 2)
		{
			fullscreenMode = FullScreenMode.ExclusiveFullScreen;
		}

		// Clamps a saved index that is past the end, such as index 3 on a display with two rates,
		// to the last entry. An empty list gets the display's current rate so the lookup below
		// stays in range.
		if (refreshRates.Count > 0)
		{
			if (gameSettingsData.refreshRateIndex >= refreshRates.Count)
			{
				gameSettingsData.refreshRateIndex = refreshRates.Count - 1;
			}
		}
		else
		{
			gameSettingsData.refreshRateIndex = 0;
			refreshRates.Add(Screen.currentResolution.refreshRateRatio);
		}

		RefreshRate refreshRate = refreshRates[gameSettingsData.refreshRateIndex];
		Resolution currentResolutionAndRefreshRate = Screen.currentResolution;

		float roundedCurrentRefreshRate = (float)currentResolutionAndRefreshRate.refreshRateRatio.numerator / (float)currentResolutionAndRefreshRate.refreshRateRatio.denominator;
		float roundedNewRefreshRate = (float)refreshRate.numerator / (float)refreshRate.denominator;

		// Rates are compared after rounding, so 59.94 Hz and 60 Hz count as the same and do not
		// trigger a mode change by themselves.
		bool isSameRoundedRefreshRate = Mathf.RoundToInt(roundedCurrentRefreshRate) == Mathf.RoundToInt(roundedNewRefreshRate);

		bool isSameResolution = Screen.width == gameSettingsData.resolutionX && Screen.height == gameSettingsData.resolutionY;
		bool isSameFullscreen = Screen.fullScreenMode == fullscreenMode;

		// SetResolution is called only when resolution, rounded rate or window mode differs,
		// avoiding needless display mode switches on each apply.
		if (!isSameResolution || !isSameRoundedRefreshRate || !isSameFullscreen)
		{
			Screen.SetResolution(gameSettingsData.resolutionX, gameSettingsData.resolutionY, fullscreenMode, refreshRate);
		}


		if (QualitySettings.GetQualityLevel() != gameSettingsData.qualityLevel)
		{
			// The expensive quality changes are applied only while the active scene's build index
			// is 0 or 1.
			QualitySettings.SetQualityLevel(gameSettingsData.qualityLevel, SceneManager.GetActiveScene().buildIndex <= 1);
		}

		// With vsync off the frame cap comes from maxFramerate; with vsync on, -1 leaves the frame
		// rate to the platform default.
		QualitySettings.vSyncCount = gameSettingsData.vsyncVal;
		if (gameSettingsData.vsyncVal == 0)
		{
			Application.targetFrameRate = gameSettingsData.maxFramerate;
		}
		else
		{
			Application.targetFrameRate = -1;
		}

		QualitySettings.shadowDistance = gameSettingsData.shadowDistance;

		//Assign volume accordingly
		sfxMixer.audioMixer.SetFloat("SFXVol", gameSettingsData.sfxVol);
		musicMixer.audioMixer.SetFloat("MusicVol", gameSettingsData.musicVol);
		voiceMixer.audioMixer.SetFloat("VoiceVol", gameSettingsData.voiceVol);

		if (gameSettingsData.muteMusic)
		{
			// Muting overrides the music value set just above with -80 rather than changing the
			// stored musicVol.
			musicMixer.audioMixer.SetFloat("MusicVol", -80);
		}

		if (UICursorManager.Instance != null)
		{
			UICursorManager.Instance.cursorController.moveSpeedMulti = gameSettingsData.virtualCursorSensitivity;
		}

		//Controls
		if (gameSettingsData.disableController)
		{
			// Runs on every apply while the option is set, removing any gamepad assigned since.
			ForceDisconnectGamepads();
		}

		if (directionalLight != null)
		{
			// Quality level 0 forces very low NGSS shadow maps; every other level defers to the
			// quality settings.
			if (gameSettingsData.qualityLevel == 0)
			{
				directionalLight.NGSS_SHADOWS_RESOLUTION = NGSS_Directional.ShadowMapResolution.VeryLow;
			}
			else
			{
				directionalLight.NGSS_SHADOWS_RESOLUTION = NGSS_Directional.ShadowMapResolution.UseQualitySettings;
			}
		}

		if (volume != null)
		{
			cg.postExposure.Override(gameSettingsData.brightness);
			// contrastOffset shifts the stored value, so contrast 0 with an offset of 10 overrides
			// contrast with 10.
			cg.contrast.Override(gameSettingsData.contrast + contrastOffset);
			if (vg != null)
			{
				vg.enabled.Override(gameSettingsData.vignette);
			}

			if (gr != null)
			{
				gr.enabled.Override(gameSettingsData.grain);
			}

			if (beautify != null)
			{
				// Bloom is toggled through the override state only, so turning it off falls back
				// to the profile's default intensity.
				beautify.bloomIntensity.overrideState = gameSettingsData.bloom;
			}
		}

		ApplyCameraSettings();

		ApplyUIScale();

	}

	private void OnDestroy()
	{
		// Unsubscribe from the event
		Rewired.ReInput.ControllerConnectedEvent -= OnControllerConnected;
		Rewired.ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
	}



}
