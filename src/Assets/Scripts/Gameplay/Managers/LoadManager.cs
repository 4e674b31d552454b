/*
 * Runs a loading screen that survives the scene change it starts. TriggerLoad shows a random tip
 * and, after 1.75 seconds, loads the scene: locally for a solo load, or through the Fusion
 * NetworkRunner when this peer holds scene authority. Every frame, Update fades out a black
 * overlay and widens the camera's field of view. While a load is in progress it also fades the
 * global audio volume and checks every 0.1 seconds whether the new scene is ready. Once it is,
 * LoadedScene clears the loading flag and destroys this object.
 */
using System.Collections;
using System.Collections.Generic;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadManager : MonoBehaviour
{
	public string sceneToLoad;

	public CanvasGroup fadeOutBlack;

	public Camera cam;

	public Image loadBar;

	public AudioListener myListener;

	[Header("Tips")]
	public Animation tipAnim;

	public TextMeshProUGUI tipNameTxt;

	public TextMeshProUGUI tipDescTxt;

	public List<LoadTip> tips;

	private bool loading;

	private float checkForPlayer;

	private float fadeOutTimer;

	private void Awake()
	{
		transform.position = new Vector3(0f, -100f, 0f);
		Time.timeScale = 1f;
		// The object must persist across the scene switch it triggers. LoadedScene or application
		// quit are what remove it.
		Object.DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		cam.fieldOfView = 48f;
		// The screen starts fully black. Update fades it out once 0.2 seconds have passed.
		fadeOutBlack.alpha = 1f;
	}

	public void DisplayTip()
	{
		// All tip items are hidden first so that only the chosen one is visible.
		foreach (LoadTip tip in tips)
		{
			tip.tipItem.SetActive(false);
		}
		// The integer Range excludes its maximum, so index falls in 0..Count-1. The tips list
		// needs at least one entry.
		int index = UnityEngine.Random.Range(0, tips.Count);
		tipNameTxt.text = I2.Loc.LocalizationManager.GetTranslation(tips[index].tipName, true, 0, true, false, null, null, true);
		string translation = I2.Loc.LocalizationManager.GetTranslation(tips[index].tipDesc, true, 0, true, false, null, null, true);
		tipDescTxt.text = DisplayKeyManager.ReplacePromptsWithKeys(translation, tips[index].keysToReplace);
		tips[index].tipItem.SetActive(true);
		tipAnim.Play();
	}

	public void TriggerLoad(string scene, bool soloLoad = false)
	{
		if ((bool)WorldManager.Instance)
		{
			WorldManager.Instance.CheckAudioListener(forceOneActive: true, myListener);
		}
		loading = true;
		sceneToLoad = scene;
		DisplayTip();
		if (soloLoad)
		{
			StartCoroutine(LoadDelaySingle());
		}
		else
		{
			StartCoroutine(LoadDelayCoop());
		}
	}

	public IEnumerator LoadDelaySingle()
	{
		yield return new WaitForSeconds(1.75f);
		SceneManager.LoadScene(sceneToLoad);
	}

	public IEnumerator LoadDelayCoop()
	{
		NetworkRunner r = NetworkManager.Instance.GetComponent<NetworkRunner>();
		// Only the scene-authority peer issues the networked load. On other peers this coroutine
		// ends without doing anything.
		if (r.IsSceneAuthority)
		{
			yield return new WaitForSeconds(1.75f);
			r.LoadScene(sceneToLoad, LoadSceneMode.Single, LocalPhysicsMode.None, false);
		}
	}

	private void OnApplicationQuit()
	{
		Object.DestroyImmediate(gameObject);
	}

	public void LoadedScene()
	{
		loading = false;
		Object.Destroy(gameObject);
	}

	private void Update()
	{
		// Unscaled time keeps the fade and polling running whatever the timeScale is.
		fadeOutTimer += Time.unscaledDeltaTime;
		if (fadeOutTimer > 0.2f)
		{
			// This eases toward zero rather than stepping linearly. At 60 fps each frame closes
			// about a sixth of the remaining gap.
			fadeOutBlack.alpha = Mathf.Lerp(fadeOutBlack.alpha, 0f, Time.unscaledDeltaTime * 10f);
			cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 54f, Time.unscaledDeltaTime * 5f);
		}
		if (!loading)
		{
			return;
		}
		// The volume is lowered here but never raised again in this class.
		AudioListener.volume = Mathf.Lerp(AudioListener.volume, 0f, Time.unscaledDeltaTime * 5f);
		checkForPlayer += Time.unscaledDeltaTime;
		if (!(checkForPlayer >= 0.1f))
		{
			return;
		}
		checkForPlayer = 0f;
		// With no NetworkManager and build index 1 active, the load counts as finished at once.
		// Otherwise the code waits until the Lobby reports it is not loading, or until
		// WorldManager has a local player and is not loading.
		if ((bool)NetworkManager.Instance || SceneManager.GetActiveScene().buildIndex != 1)
		{
			if (SceneManager.GetActiveScene().name == "Lobby" && !Lobby.Instance.loadingScene)
			{
				LoadedScene();
			}
			else if ((bool)WorldManager.Instance && WorldManager.Instance.localPlayer != null && !WorldManager.Instance.loadingScene)
			{
				WorldManager.Instance.localPlayer.GameLoaded();
				LoadedScene();
			}
		}
		else
		{
			LoadedScene();
		}
	}
}
