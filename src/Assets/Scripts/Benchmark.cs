/*
 * Measures frame rate while a camera animation plays, shows the current and average FPS along with
 * the quality level, and then shows a rated result screen. Update samples FPS every 0.25 seconds
 * and averages those samples. When the animation stops, it freezes the readings and builds the
 * result text. QuitMenu fades out all audio and then loads the menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Enviro;
using I2.Loc;
using UnityEngine.SceneManagement;

public class Benchmark : MonoBehaviour
{
	/// <summary>
	/// Window length for one FPS sample, measured in unscaled time.
	/// </summary>
	static float updateInterval = 0.25f; // Time between FPS updates

	public float currentFPS = 0f;
	public float averageFPS = 0f;

	private float timeSinceLastUpdate = 0f;
	private float frameCount = 0f;
	private float totalFPS = 0f;
	private float totalFrameCount = 0f;

	public int currentGraphicSetting;
	public string graphicSettingName;

	public TextMeshProUGUI currentFPSTxt;
	public TextMeshProUGUI averageFPSTxt;
	public TextMeshProUGUI qualityTxt;

	public Animation cameraAnim;
	public GameObject mainCanvasUI;
	public GameObject resultCanvasUI;
	public TextMeshProUGUI resultTxt;
	public GameObject blurPP;
	public EnviroManager enviro;
	public AudioSource click;

	bool showingResults;

	void Start()
	{
		currentFPS = 0f;
		averageFPS = 0f;

		timeSinceLastUpdate = 0f;
		frameCount = 0f;
		totalFPS = 0f;
		totalFrameCount = 0f;

		// Frame capping and vsync are turned off so the measurement is not limited to the display
		// rate.
		Application.targetFrameRate = 999;
		QualitySettings.vSyncCount = 0;

		currentGraphicSetting = QualitySettings.GetQualityLevel();

		// Only quality levels 0 to 4 get a name. Any other level leaves graphicSettingName unset,
		// and that value is then used as a translation key.
		if (currentGraphicSetting == 4)
			graphicSettingName = "ultra";
		else if (currentGraphicSetting == 3)
			graphicSettingName = "high";
		else if (currentGraphicSetting == 2)
			graphicSettingName = "medium";
		else if (currentGraphicSetting == 1)
			graphicSettingName = "low";
		else if (currentGraphicSetting == 0)
			graphicSettingName = "very low";

		Time.timeScale = 1f;
		CursorLockManager.Instance.LockCursor(false);
		AudioListener.volume = 1f;
	}

	public void UpdateTexts()
	{
		currentFPSTxt.text = LocalizationManager.GetTranslation("current fps") + ": " + Mathf.RoundToInt(currentFPS).ToString();
		averageFPSTxt.text = LocalizationManager.GetTranslation("average fps") + ": " + Mathf.RoundToInt(averageFPS).ToString();
		qualityTxt.text = LocalizationManager.GetTranslation("graphics quality") + ": " + LocalizationManager.GetTranslation(graphicSettingName);
	}

	void Update()
	{
		if (showingResults)
			return;

		float deltaTime = Time.unscaledDeltaTime;
		frameCount++;
		timeSinceLastUpdate += deltaTime;

		// Only update display every 0.25 seconds to avoid frequent UI updates
		if (timeSinceLastUpdate >= updateInterval)
		{
			// For example, 15 frames in 0.25 s gives 60 FPS. This sample is then added to the
			// running total.
			currentFPS = frameCount / timeSinceLastUpdate;
			totalFPS += currentFPS;
			totalFrameCount++;

			// This is the mean of the 0.25 s samples, not of single frames, so each sample counts
			// equally however many frames it holds.
			averageFPS = totalFPS / totalFrameCount;

			frameCount = 0f;
			timeSinceLastUpdate = 0f;

			UpdateTexts();
		}

		// Stopping the camera animation ends the run. showingResults makes this block run only
		// once and stops further sampling.
		if (!cameraAnim.isPlaying && !showingResults)
		{
			showingResults = true;

			mainCanvasUI.SetActive(false);
			resultCanvasUI.SetActive(true);
			blurPP.SetActive(true);
			enviro.Time.Settings.simulate = false;

			string rating = LocalizationManager.GetTranslation("total score") + ": ";

			// The rating bands are 90+, 60–89, 30–59 and below 30, based on the final average.
			if (averageFPS >= 90)
				rating += "OK";
			else if (averageFPS >= 60)
				rating += LocalizationManager.GetTranslation("decent");
			else if (averageFPS >= 30)
				rating += LocalizationManager.GetTranslation("not bad");
			else
				rating += LocalizationManager.GetTranslation("bad");

			resultTxt.text = LocalizationManager.GetTranslation("graphics quality") + ": " + LocalizationManager.GetTranslation(graphicSettingName) + "\n" + LocalizationManager.GetTranslation("average fps") + ": " + Mathf.RoundToInt(averageFPS).ToString() + "\n" + rating;

			resultCanvasUI.GetComponent<RefreshLayoutUI>().RefreshImmediately();
		}
	}

	public void QuitMenu()
	{
		StartCoroutine(QuitToMenu());
	}

	public IEnumerator QuitToMenu()
	{
		click.Play();
		// Volume drops by 2 per second of scaled time, so it goes from 1 to 0 in about half a
		// second before the scene loads.
		while (AudioListener.volume > 0f)
		{
			AudioListener.volume -= Time.deltaTime * 2;

			yield return null;
		}
		AudioListener.volume = 0f;

		SceneManager.LoadScene(1);
	}

	public float GetCurrentFPS()
	{
		return currentFPS;
	}

	public float GetAverageFPS()
	{
		return averageFPS;
	}

}
