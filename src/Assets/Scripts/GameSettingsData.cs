using System;

/// <summary>
/// The Serializable attribute and public fields (not properties) let name-based serializers read
/// and write every value, so renaming a field changes its stored key.
/// </summary>
[Serializable]
public class GameSettingsData
{
	/// <summary>
	/// Display choices are kept as raw ints with no range checks here, so whatever code reads them
	/// must validate them.
	/// </summary>
	public int fullscreenMode;
	public int resolutionX;
	public int resolutionY;
	public int vsyncVal;
	public int refreshRateIndex;
	public int maxFramerate;
	public int qualityLevel;

	public bool subtitles;
	public bool skipIntroLogos;
	public int fieldOfView;
	public bool headbob;
	public bool cameraShake;
	public float shadowDistance;
	public float contrast;
	public float brightness;
	public bool vignette;
	public bool grain;
	public bool bloom;
	public bool highlightPlayers;
	public bool showPlayerNicknames;
	public bool showItemMarkers;
	public bool coordinates;
	public bool viewMinigameTutorials;
	public bool showControls;
	public int crosshairSetting;
	public bool staminaEffect;
	public bool skipHideoutIntro;
	public bool fovEffects;
	public bool hbao;
	public int antiAliasing;
	public int antialiasingQuality;
	public int UIScale;
	public bool invertY;
	public bool invertItemScroll;
	/// <summary>
	/// Nothing here sets defaults: a new instance holds 0 for every number and false for every
	/// bool.
	/// </summary>
	public float mouseSensitivity;
	public float virtualCursorSensitivity;
	public bool disableController;
	public float sfxVol;
	public float musicVol;
	public bool muteMusic;
	public float voiceVol;
}
