/*
 * Runs the game's main menu: on Start it resets cursor, audio and network state, checks save
 * files, restores language, save slot and region from PlayerPrefs, and chooses which page to show.
 * Pages are child objects switched by name through ActivatePage. The play, tutorial and join
 * actions spawn a fresh NetworkManager and start its Fusion runner from a coroutine, then raise
 * checkIfJoined or checkIfJoinedFriendRoom. Update polls the runner every frame while either flag
 * is set, then loads the next scene or falls back through LeaveSession. Per-slot ES3 reads depend
 * on SelectSaveProfile having set the default save file first.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Fusion;
using Fusion.Photon.Realtime;
using I2.Loc;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public GameObject steamManager;
    public NetworkManager networkManager;
    /// <summary>
    /// The live copy made from the networkManager prefab; SpawnNewNetworkManager replaces it, and
    /// every runner call in this class goes through it.
    /// </summary>
    private NetworkManager networkInstance;
    public GameObject regionChecker;
    public GameObject mainCanvas;
    public GraphicRaycaster raycaster;
    public Camera mainCam;
    public LoadManager loadManager;
    public List<GameObject> pages;
    public TextMeshProUGUI quitReasonTxt;
    public Button cancelConnectButton;
    public TextMeshProUGUI connectingTxt;
    /// <summary>
    /// Raised after a hosted online or single-player start; Update polls the runner while it is
    /// true and clears it once the session is ready.
    /// </summary>
    bool checkIfJoined;
    /// <summary>
    /// Raised after JoinSession starts; Update uses it to decide whether the named room really had
    /// someone in it.
    /// </summary>
    bool checkIfJoinedFriendRoom;
    public TMP_InputField inviteCodeField;
    public Button joinViaCodeButton;
    public GameObject openKeyboardButton;
    public TextMeshProUGUI modeTxt;
    public TextMeshProUGUI versionTxt;
    /// <summary>
    /// Replaced in Start by the saved region or by SetBestRegion, and appended to generated room
    /// names so joiners can read it back.
    /// </summary>
    public string preferredRegion = "eu";
    public bool isOnlineMode;
    /// <summary>
    /// While false, Update abandons an online host attempt when Steam is not initialized.
    /// </summary>
    private bool allowConnectionWithoutSteam = false;
    public Button playButton;
    public ButtonInformation playButtonInfo;
    public GameModes gameModesPrefab;

    public List<GameObject> buttonsOnlyOnline;

    public Button hardcoreModeButton;
    public GameObject hardcoreModeLockImg;

    public Button completionistModeButton;
    public GameObject completionistModeLockImg;

    public ButtonInformation saveSlotInformation;

    public GameObject corruptedSaveFileInfo;

    public AudioSource musicSource;
    public List<AudioClip> menuMusics;
    public AudioSource sfx;
    public AudioClip hoverClip;
    public AudioClip clickClip;

    public Toggle streamerModeToggle;
    public GameSettings gameSettings;

    /// <summary>
    /// Reset to 0 at each connection attempt; once it passes 3 seconds the rounded elapsed seconds
    /// are added to the connecting text.
    /// </summary>
    float connectingTimer;
    /// <summary>
    /// Set by ClickPlay when the current slot has no "Level" key; Update then routes a new game
    /// through the prison scene.
    /// </summary>
    bool isNewGame;
    /// <summary>
    /// Set only by StartTutorial, so a tutorial start never takes the prison scene route even when
    /// isNewGame is true.
    /// </summary>
    bool startTutorial;

    [Header("Controller")]
    public GameObject controllerUI;
    public TextMeshProUGUI controllerNameTxt;
    public UICursorManager uiCursorManager;

    [Header("Tutorial")]
    public List<GameObject> tutorialArrows;

    [Header("Keyboard")]
    public OnScreenKeyboard screenKeyboard;

    [Header("Steam matchmaking")] 
    public List<CSteamID> lobbyIDS;
    ulong current_lobbyID;
    public string joinRoomName;
    SteamManager SM;
    HAuthTicket auth;
    public List<RegionInfo> regions;

    /// <summary>
    /// Keys are upper-case two-letter country codes and values are region codes passed on as
    /// FixedRegion. For example "KZ" maps to "asia" and "TR" to "tr"; countries not listed fall
    /// back to "eu" in GetClosestPhotonRegion.
    /// </summary>
    private static readonly Dictionary<string, string> countryToRegion = new Dictionary<string, string>
    {
        // North America
        { "US", "us" },
        { "CA", "us" },
        { "MX", "us" },

        // Europe
        { "AL", "eu" }, { "AD", "eu" }, { "AM", "eu" }, { "AT", "eu" }, { "AZ", "eu" },
        { "BY", "eu" }, { "BE", "eu" }, { "BA", "eu" }, { "BG", "eu" },
        { "HR", "eu" }, { "CY", "eu" }, { "CZ", "eu" },
        { "DK", "eu" }, { "EE", "eu" }, { "FI", "eu" }, { "FR", "eu" },
        { "GE", "eu" }, { "DE", "eu" }, { "GR", "eu" },
        { "HU", "eu" }, { "IS", "eu" }, { "IE", "eu" }, { "IT", "eu" },
        { "KZ", "asia" }, { "LV", "eu" }, { "LI", "eu" }, { "LT", "eu" }, { "LU", "eu" },
        { "MT", "eu" }, { "MD", "eu" }, { "MC", "eu" }, { "ME", "eu" },
        { "NL", "eu" }, { "MK", "eu" }, { "NO", "eu" }, { "PL", "eu" }, { "PT", "eu" },
        { "RO", "eu" }, { "RU", "tr" }, { "SM", "eu" }, { "RS", "eu" }, { "SK", "eu" },
        { "SI", "eu" }, { "ES", "eu" }, { "SE", "eu" }, { "CH", "eu" }, { "TR", "tr" },
        { "UA", "eu" }, { "GB", "eu" }, { "VA", "eu" },

        // South America
        { "BR", "sa" }, { "AR", "sa" }, { "CL", "sa" }, { "CO", "sa" }, { "PE", "sa" },
        // Asia and Oceania
        { "CN", "hk" }, { "HK", "hk" }, { "MO", "hk" }, { "TW", "hk" }, { "JP", "jp" },
        { "KR", "kr" }, { "SG", "asia" }, { "ID", "asia" }, { "MY", "asia" }, { "PH", "asia" },
        { "TH", "asia" }, { "VN", "asia" }, { "IN", "asia" }, { "AU", "asia" }, { "NZ", "asia" },

    };

    /// <summary>
    /// The order matters: corrupted saves are deleted before SelectSaveProfile reads from the slot,
    /// and a leftover NetworkManager is destroyed before any new one is spawned.
    /// </summary>
    void Start()
    {
        //Start as mouse
        CursorLockManager.Instance.LockCursor(false);
        uiCursorManager.ActivateUICursor();

        BackupManager.ClearCache();
        CheckSaveFileIntegrity();

        // The saved language is applied only if localization still knows it; otherwise the current
        // language stays.
        if (PlayerPrefs.HasKey("LanguageCode"))
        {
            if (LocalizationManager.HasLanguage(PlayerPrefs.GetString("LanguageCode"), true, true, true))
            {
                LocalizationManager.CurrentLanguage = PlayerPrefs.GetString("LanguageCode");
            }
        }

        // GetInt returns 0 when the key was never saved, so a first launch uses the first slot.
        SelectSaveProfile(PlayerPrefs.GetInt("SaveSlot"));
        CheckIfSailingSeas();

        Time.timeScale = 1;
        // Music starts silent and Update fades it toward its target volume.
        musicSource.volume = 0;
        // The int overload of Random.Range excludes the upper bound, so every index of menuMusics
        // can be chosen and none falls outside it.
        musicSource.clip = menuMusics[Random.Range(0,menuMusics.Count)];
        musicSource.Play();

        AudioListener.volume = 1;

        //Try to destroy networkmanager in case leaving session
        if(NetworkManager.Instance)
        {
            // The reason is cleared before the previous session's manager is destroyed.
            NetworkManager.Instance.overwriteReason = "";
            Destroy(NetworkManager.Instance.gameObject);
        }

        //Select the latest region
        if(PlayerPrefs.GetString("Region") != "")
        {
            // GetString returns an empty string when no region was saved, and that case goes to
            // automatic detection instead.
            preferredRegion = PlayerPrefs.GetString("Region");
        }
        else
        {
            SetBestRegion();
        }

        

        // SM has not been assigned yet at this point, so ActivateDisconnectedPage skips its
        // pending-join check during this call.
        CheckStartingPage();

        if (SteamManager.Instance == null)
        {
            Instantiate(steamManager);
        }

        //Join previous room if created
        SM = SteamManager.Instance;

        // A room name left by SteamManager is joined directly, leaving the Steam lobby first; the
        // version text is set only on the other branch.
        if (SM.joinSessionAfterLoadMenu && SM.joinSessionAfterLoadedMenu != "") 
        {

            Debug.Log("Joining session from Steam Manager");
            joinRoomName = SM.joinSessionAfterLoadedMenu;
            SM.LeaveLobby();

            ClickJoin();
        } else
        {
            SM.LeaveLobby();
            versionTxt.text = Application.version ?? "";

        }
        
    }

    /// <summary>
    /// Sets a PlayerPrefs flag when a specific file exists under Application.dataPath. Any IO
    /// exception is swallowed and leaves the flag as it was, and nothing here clears the flag
    /// again.
    /// </summary>
    void CheckIfSailingSeas()
    {
        try
        {
            string path = Path.Combine(Application.dataPath, "_Redist/fitgirl.md5");
            if (File.Exists(path))
            {
                PlayerPrefs.SetInt("r7x2m8v1qe", 1);
            }
        }
        catch (System.Exception)
        {
        }
    }


    /// <summary>
    /// Opens the persistent data folder in explorer.exe, with forward slashes turned into
    /// backslashes; nothing happens if the folder is missing.
    /// </summary>
    public void OpenPersistentDataPath()
    {
        string path = Application.persistentDataPath;  

        if (Directory.Exists(path))
        {
            System.Diagnostics.Process.Start("explorer.exe", path.Replace("/", "\\"));
        }
    }


    /// <summary>
    /// Checks each .es3 file in the top level of the persistent data folder by listing its keys and
    /// loading up to three of them at random. Any exception, including a file with no keys, logs an
    /// error, shows the corrupted-save notice and deletes that file. For example, a file with ten
    /// keys gets three keys loaded and a file with two keys gets both. The notice is hidden first,
    /// so it only shows when this run finds a bad file.
    /// </summary>
    void CheckSaveFileIntegrity()
    {
        corruptedSaveFileInfo.SetActive(false);

        string[] saveFiles = Directory.GetFiles(Application.persistentDataPath, "*.es3", SearchOption.TopDirectoryOnly);

        foreach (string filePath in saveFiles)
        {
            try
            {
                var keys = ES3.GetKeys(filePath)?.ToList();

                if (keys == null || keys.Count == 0)
                    throw new System.Exception("No keys found in save file.");

                // Ordering by a random value shuffles the keys, and Take(3) then keeps at most
                // three of them.
                foreach (var key in keys.OrderBy(k => Random.value).Take(3))
                    ES3.Load<object>(key, filePath); 
            }
            catch (System.Exception ex)
            {
                Debug.LogError("[Corrupted Save Detected] '" + Path.GetFileName(filePath) + "' could not be loaded: " + ex.Message);
                corruptedSaveFileInfo.SetActive(true);

                try
                {
                    File.Delete(filePath);
                    Debug.LogWarning("Deleted corrupted save file: " + Path.GetFileName(filePath));
                }
                catch (System.Exception deleteEx)
                {
                    Debug.LogError("Failed to delete corrupted file '" + Path.GetFileName(filePath) + "': " + deleteEx.Message);
                }
            }
        }
    }



    /// <summary>
    /// Falls back to "us" only if starting the coroutine itself throws.
    /// </summary>
    public void SetBestRegion()
    {
        try
        {
            StartCoroutine(SetBestRegionCoroutine());
        }
        catch
        {
            SetRegion("us");
        }
    }

    /// <summary>
    /// Waits one frame at a time until Steam is initialized, so preferredRegion keeps its current
    /// value for as long as Steam never comes up.
    /// </summary>
    public IEnumerator SetBestRegionCoroutine()
    {
        while (!SteamManager.Initialized)
        {
            yield return null;
        }

        string bestRegion = GetClosestPhotonRegion(SteamUtils.GetIPCountry());

        SetRegion(bestRegion);
    }

    /// <summary>
    /// The code is upper-cased before the lookup, so "de" becomes "DE" and maps to "eu". A null,
    /// empty or unlisted code returns "eu".
    /// </summary>
    public static string GetClosestPhotonRegion(string countryCode)
    {
        if (string.IsNullOrEmpty(countryCode))
            return "eu";

        countryCode = countryCode.ToUpper();

        if (countryToRegion.TryGetValue(countryCode, out string region))
            return region;

        return "eu";
    }

    /// <summary>
    /// Stores the toggle in muteMusic and saves it; Update pushes the stored value back to the
    /// toggle whenever the two differ.
    /// </summary>
    public void SetStreamerMode()
    {
        gameSettings.gameSettingsData.muteMusic = streamerModeToggle.isOn;
        gameSettings.SaveSettings();
    }

    public void OpenKeyboardJoinViaCode()
    {
        screenKeyboard.AssignInputfield(inviteCodeField);
        screenKeyboard.gameObject.SetActive(true);
    }

    public void CloseKeyboard()
    {
        screenKeyboard.gameObject.SetActive(false);
    }

    /// <summary>
    /// nr is the zero-based slot index and is shown plus one. ES3 calls without a file name then
    /// use the AES-encrypted file made from the prefix and nr, so slot 2 becomes prefix + "2.es3".
    /// The refresh calls that follow read from this slot or from the world rewards file.
    /// </summary>
    public void SelectSaveProfile(int nr)
    {
        PlayerPrefs.SetInt("SaveSlot", nr);
        ES3Settings.defaultSettings = new ES3Settings(BackupManager.MAIN_SAVE_FILE_PREFIX + nr + ".es3", new System.Enum[] { ES3.EncryptionType.AES });
        saveSlotInformation.textOnUnlocked = LocalizationManager.GetTranslation("current save slot") + ": " + (PlayerPrefs.GetInt("SaveSlot") + 1);

        CheckGameModeButtons();
        GetPlayInfo();
        CheckTutorial();
    }

    /// <summary>
    /// Every ActivatePage call hides all pages, so the last call wins: the language page comes
    /// first, then the online/offline choice, then the disconnected, slot or main page. A missing
    /// SetOnlineOffline key reads as 0 and falls through to offline mode; the choice page appears
    /// only when -1 has been stored.
    /// </summary>
    public void CheckStartingPage()
    {
        ActivateDisconnectedPage();

        int activatedOnlineOffline = PlayerPrefs.GetInt("SetOnlineOffline");
        //First check the onlineOffline
        if (activatedOnlineOffline == -1)
        {
            ActivatePage("OFFLINE OR ONLINE");
        }else if (activatedOnlineOffline == 1)
        {
            SelectOfflineOrOnline(true);
        }else
        {
            SelectOfflineOrOnline(false);
        }
        if (PlayerPrefs.GetInt("SelectedLanguage") == 0) // Language wasn't selected yet
        {
            LocalizationManager.CurrentLanguage = "English";
            ActivatePage("SELECT LANGUAGE");
        }

        RefreshMode();
    }

    /// <summary>
    /// Shows the stored quit reason unless it is empty or "Left game", translated when a term
    /// exists. Otherwise it opens the slot picker until a slot was chosen, or the main page. The
    /// reason is cleared at the end, so it is shown only once.
    /// </summary>
    public void ActivateDisconnectedPage()
    {
        bool activateDisconnectedPage = false;
        if (SM !=null && SM.joinSessionAfterLoadMenu && SM.joinSessionAfterLoadedMenu != "")
        {
            activateDisconnectedPage = false;
        }
        else if (PlayerPrefs.GetString("QuitReason") != "" && PlayerPrefs.GetString("QuitReason") != "Left game")
        {
            string reason = PlayerPrefs.GetString("QuitReason");

            string WhyQuit = LocalizationManager.GetTranslation(reason);
            // GetTranslation gives null when the reason has no term, and the raw reason is shown
            // instead.
            if (WhyQuit != null)
            {
                quitReasonTxt.text = WhyQuit;
            }
            else
            {
                quitReasonTxt.text = reason;
            }

            activateDisconnectedPage = true;
        }

        if (activateDisconnectedPage)
        {
            ActivatePage("DISCONNECTED REASON");
        }
        else if (PlayerPrefs.GetInt("SlotWasSelected") == 0)
        {
            ActivatePage("CHANGE SAVE SLOT");
        }
        else
        {
            ActivatePage("MAIN");
        }

        PlayerPrefs.SetString("QuitReason", "");
    }

    /// <summary>
    /// Arrows show only while the tutorial is not completed in the world rewards file and the
    /// player has not chosen to ignore it.
    /// </summary>
    public void CheckTutorial()
    {
        bool tutorialCompleted = ES3.Load<bool>("TutorialCompleted", BackupManager.WORLD_REWARDS_FILE_NAME, false) ;
        foreach (GameObject go in tutorialArrows)
        {
            go.SetActive(!tutorialCompleted && PlayerPrefs.GetInt("IgnoreTutorial") == 0);
        }
    }

    /// <summary>
    /// Goes straight to play when the tutorial is done or ignored; otherwise it offers the tutorial
    /// page.
    /// </summary>
    public void CheckPlayOrTutorial()
    {
        if (ES3.Load<bool>("TutorialCompleted", BackupManager.WORLD_REWARDS_FILE_NAME, false) || PlayerPrefs.GetInt("IgnoreTutorial") == 1)
        {
            ClickPlay();
        }else
        {
            ActivatePage("TRY TUTORIAL");
        }
    }

    public void SetTutorialIgnore()
    {
        PlayerPrefs.SetInt("IgnoreTutorial", 1);
        CheckTutorial();
    }

    /// <summary>
    /// Mutes audio and hides the cancel button because the benchmark scene loads at once, with no
    /// connection to cancel.
    /// </summary>
    public void StartBenchmark()
    {
        AudioListener.volume = 0;
        connectingTxt.text = LocalizationManager.GetTranslation("loading...");
        ActivatePage("JOINING");
        cancelConnectButton.gameObject.SetActive(false);
        SceneManager.LoadScene("Benchmark");
    }

    /// <summary>
    /// Reads mode, playtime, level and credits from the current slot's default file and builds the
    /// multi-line text for the play button. The stored game mode is used directly as an index into
    /// gameModes.
    /// </summary>
    public void GetPlayInfo()
    {
        int gameMode = ES3.Load<int>("GameMode", 0);
        float totalPlayTime = ES3.Load<float>("TotalPlaytime", 0f);
        int playerLevel = (ES3.Load<int>("Level", 1));
        int teamMoney = ES3.Load<int>("TeamMoney", 0);

        string infoTxt = LocalizationManager.GetTranslation(gameModesPrefab.gameModes[gameMode].modeName) + "\n" + LocalizationManager.GetTranslation("game time") + ": " + FloatToTime(totalPlayTime) + "\n" + LocalizationManager.GetTranslation("player level") + ": " + playerLevel + "\n" + LocalizationManager.GetTranslation("credits") + ": ₡" + teamMoney + "\n" + LocalizationManager.GetTranslation("current save slot") + ": " + (PlayerPrefs.GetInt("SaveSlot") + 1);
        playButtonInfo.textOnUnlocked = infoTxt;

    }

    /// <summary>
    /// Minutes wrap at 60, hours are not capped, and leftover seconds are dropped: 3725 seconds
    /// gives hours 1 and minutes 62 % 60 = 2, so "1:02".
    /// </summary>
    public static string FloatToTime(float seconds)
    {
        int minutes = (int)(seconds / 60) % 60;
        int hours = (int)(seconds / 3600);
        return string.Format("{0}:{1:00}", hours, minutes);
    }

    /// <summary>
    /// Both unlocks read a fixed world rewards file rather than the slot file. Hardcore needs at
    /// least one standard-mode victory, and completionist needs world level 3 or higher.
    /// </summary>
    public void CheckGameModeButtons()
    {
        hardcoreModeButton.interactable = ES3.Load<int>("Victories Standard mode", BackupManager.WORLD_REWARDS_FILE_NAME, 0) >= 1;
        hardcoreModeLockImg.SetActive(!hardcoreModeButton.interactable);

        completionistModeButton.interactable = ES3.Load<int>("WorldLevel", BackupManager.WORLD_REWARDS_FILE_NAME, 1) >= 3;
        completionistModeLockImg.SetActive(!completionistModeButton.interactable);
    }

    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    public void RefreshMode()
    {
        if (isOnlineMode)
        {
            modeTxt.text = LocalizationManager.GetTranslation("online mode") + " [" + preferredRegion + "]";
        }
        else
        {
            modeTxt.text = LocalizationManager.GetTranslation("offline mode");
        } 
    }

    /// <summary>
    /// The region is saved to PlayerPrefs, so the next Start uses it instead of detecting one
    /// again.
    /// </summary>
    public void SetRegion(string region)
    {
        preferredRegion = region;

        PlayerPrefs.SetString("Region", region);

        RefreshMode();
    }

    /// <summary>
    /// Uses the first entry of regions as the automatic choice.
    /// </summary>
    public void AutoRegionClick()
    {
        if (regions != null)
        {
            SetRegion(regions[0].RegionCode);
            ActivatePage("MAIN");
        }

        PlayClickUI();
    }

    public void PlayHoverUI()
    {
    }

    /// <summary>
    /// Saves the mode to the current slot and, when Steam is up, stores the player's Steam ID there
    /// as a string; a failure while getting the ID is only logged.
    /// </summary>
    public void SetGameMode(int mode)
    {
        ES3.Save("GameMode", mode);

        if (SteamManager.Initialized)
        {
            try
            {
                CSteamID mySteamID = SteamUser.GetSteamID();
                string OwnerSteamIDString = mySteamID.m_SteamID.ToString();
                ES3.Save("SteamID", OwnerSteamIDString);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Could not save Steam ID: " + ex.Message);
            }
        }

        GetPlayInfo();
    }

    public void PlayClickUI()
    {
        sfx.PlayOneShot(clickClip);
    }

    /// <summary>
    /// Stores 1 for online and 2 for offline, and CheckStartingPage reads these values on the next
    /// launch; online-only buttons follow the choice.
    /// </summary>
    public void SelectOfflineOrOnline(bool online)
    {
        isOnlineMode = online;
        foreach (GameObject go in buttonsOnlyOnline)
        {
            go.SetActive(isOnlineMode);
        }

        if (online)
        {
            PlayerPrefs.SetInt("SetOnlineOffline", 1);
        }
        else
        {
            PlayerPrefs.SetInt("SetOnlineOffline", 2);
        }

        RefreshMode();
    }

    /// <summary>
    /// The code is saved even when localization does not know it; Start checks it again before
    /// applying it.
    /// </summary>
    public void SetLanguage(string lang)
    {
        if (LocalizationManager.HasLanguage(lang, true, true, true))
        {
            LocalizationManager.CurrentLanguage = lang;
        }

        PlayerPrefs.SetString("LanguageCode", lang);
        PlayerPrefs.SetInt("SelectedLanguage", 1);
        AfterSelectedLanguage();

        GetPlayInfo();
        RefreshMode();
    }

    public void AfterSelectedLanguage()
    {
        if (PlayerPrefs.GetInt("SetOnlineOffline") == -1)
        {
            ActivatePage("OFFLINE OR ONLINE");
        }
        else if (PlayerPrefs.GetInt("SlotWasSelected") == 0)
        {
            ActivatePage("CHANGE SAVE SLOT");
        }
        else
        {
            ActivatePage("MAIN");
        }
    }


    string ColorToHex(Color color)
    {
        return ColorUtility.ToHtmlStringRGB(color);
    }

    public void ClickRefund()
    {
        OpenURL("https://help.steampowered.com/");
        Application.Quit();
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame while the new instance is created at once, so
    /// for the rest of that frame both managers exist.
    /// </summary>
    public void SpawnNewNetworkManager()
    {

        if (networkInstance == null)
        {
            networkInstance = Instantiate(networkManager);
        }
        else
        {
            Destroy(networkInstance.gameObject);
            networkInstance = Instantiate(networkManager);
        }
    }

    /// <summary>
    /// Hides every page, then shows each one whose object name equals pageActivate exactly; a name
    /// with no match leaves all pages hidden.
    /// </summary>
    public void ActivatePage(string pageActivate)
    {
        foreach (GameObject canvasPage in pages)
        {
            canvasPage.SetActive(false);
        }
        foreach (GameObject canvasPage in pages)
        {
            if (canvasPage.transform.name == pageActivate)
            {
                canvasPage.SetActive(true);
            }
        }
        LocalizeScripts(); //Make sure everything on canvas is translated again
    }

    /// <summary>
    /// Calls OnLocalize on every Localize component under this object so that newly shown pages
    /// pick up the current language; exceptions are swallowed.
    /// </summary>
    public void LocalizeScripts()
    {
        try
        {
            Localize[] localize = GetComponentsInChildren<Localize>();

            foreach (Localize loc in localize)
            {
                loc.OnLocalize(false);
            }
        }
        catch
        {

        }
    }

    public void ClickJoin()
    {
        StartCoroutine(JoinSession());
    }

    public void ActivateSteamOverlay()
    {
        SteamFriends.ActivateGameOverlay("Friends");
    }


    /// <summary>
    /// Requests a ticket into a 1024-byte buffer for the generic identity "photon", trims the
    /// buffer to the length Steam reports, and hex-encodes it with two characters per byte, so a
    /// 200-byte ticket gives 400 characters. The ticket handle is returned through the out
    /// parameter.
    /// </summary>
    public string GetSteamAuthTicket(out HAuthTicket hAuthTicket)
    {
        byte[] array = new byte[1024];
        uint pcbTicket;
        SteamNetworkingIdentity steamNetworkingIdentity = default;
        steamNetworkingIdentity.SetGenericString("photon");
        hAuthTicket = SteamUser.GetAuthSessionTicket(array, array.Length, out pcbTicket, ref steamNetworkingIdentity);
        System.Array.Resize(ref array, (int)pcbTicket);
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        for (ulong num = 0UL; num < pcbTicket; num += 1UL)
        {
            stringBuilder.AppendFormat("{0:x2}", array[num]);
        }
        return stringBuilder.ToString();
    }
    /// <summary>
    /// The ticket handle is kept in the auth field, and the hex ticket is sent as the "ticket"
    /// parameter of Steam-type custom authentication.
    /// </summary>
    public AuthenticationValues GetAuth()
    {
        string ticket = GetSteamAuthTicket(out auth);
        Debug.Log("Ticket created (" + ticket.Length + " chars)");
        AuthenticationValues authenticationValues = new AuthenticationValues
        {
            AuthType = CustomAuthenticationType.Steam
        };
        authenticationValues.AddAuthParameter("ticket", ticket);
        return authenticationValues;
    }

    #region Start Game

    /// <summary>
    /// Points the ES3 default at a separate tutorial file and deletes that file first, so each
    /// tutorial starts with only the keys seeded here. The slot file is selected again only through
    /// SelectSaveProfile.
    /// </summary>
    public void StartTutorial()
    {
        ES3Settings.defaultSettings = new ES3Settings("TutorialSaveBeta.es3", (ES3Settings)null);

        if (ES3.FileExists())
        {
            ES3.DeleteFile();
        }

        ES3.Save("TutorialActive", true);
        ES3.Save("SkillPoints", 1);
        ES3.Save("GameMode", 0);
        ES3.Save("simpleLockpickSkill", false);
        startTutorial = true;
        StartCoroutine(PlaySinglePlayer());
    }


    /// <summary>
    /// A slot without a "Level" key counts as a new game; online or offline mode then decides which
    /// start coroutine runs.
    /// </summary>
    public void ClickPlay()
    {
        if (!ES3.KeyExists("Level"))
        {
            isNewGame = true;
        }
        else
        {
            isNewGame = false;
        }

        if (isOnlineMode)
        {
            StartCoroutine(PlayOnline());
        }
        else
        {
            StartCoroutine(PlaySinglePlayer());
        }
    }

    public void AfterSelectedMode()
    {
        if (PlayerPrefs.GetInt("SlotWasSelected") == 0)
        {
            ActivatePage("CHANGE SAVE SLOT");
        }
        else
        {
            ActivatePage("MAIN");
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Works on the copy returned by GetCopy and always uses the name server. An empty region keeps
    /// whatever FixedRegion the copy had, and any other region is lower-cased.
    /// </summary>
    FusionAppSettings BuildCustomAppSetting(string region, string customAppID = null, string appVersion = "1.0.0")
    {
        var appSettings = PhotonAppSettings.Global.AppSettings.GetCopy();

        appSettings.UseNameServer = true;
        appSettings.AppVersion = appVersion;

        if (!string.IsNullOrEmpty(customAppID))
        {
            appSettings.AppIdFusion = customAppID;
        }

        if (!string.IsNullOrEmpty(region))
        {
            appSettings.FixedRegion = region.ToLower();
        }

        return appSettings;
    }

    public void LeaveSession()
    {
        SpawnNewNetworkManager();
        ActivateDisconnectedPage();
    }

    /// <summary>
    /// Each character is a random byte modulo the 35-character alphabet; for example, byte 200
    /// gives 200 % 35 = 25, which is 'z'. A length of zero or less returns an empty string.
    /// </summary>
    public string RandomString(int length)
    {
        string chars = "abcdefghijklmnopqrstuvwxyz123456790";
        string result = "";
        byte[] randomBytes = new byte[Mathf.Max(length, 0)];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(randomBytes);
        }
        for (int i = 0; i < length; i++)
        {
            result += chars[randomBytes[i] % chars.Length];
        }
        return result;
    }

    /// <summary>
    /// Produces names such as "k3ab9xq1-eu"; JoinSession reads the region back from index 9 onward.
    /// </summary>
    public string CreateRandomRoomName()
    {
        return RandomString(8) + "-" + preferredRegion;
    }
    /// <summary>
    /// Hosts a shared session that is open but not visible, so others can only join it by name. The
    /// StartGame task is not awaited; Update watches checkIfJoined instead. The backup is created
    /// as soon as the start is requested.
    /// </summary>
    public IEnumerator PlayOnline()
    {
        ActivatePage("JOINING");
        SpawnNewNetworkManager();
        connectingTimer = 0;
        yield return new WaitForEndOfFrame();

        networkInstance.runner.StartGame(new StartGameArgs
        {
            SessionName = CreateRandomRoomName(),
            GameMode = GameMode.Shared,
            IsOpen = true,
            IsVisible = false,
            PlayerCount = 999,
            CustomPhotonAppSettings = BuildCustomAppSetting(preferredRegion, null, "1.0.0"),
            SessionProperties = new Dictionary<string, SessionProperty>() 
            {
                { "version", Application.version }
            }
        });

        checkIfJoined = true;

        BackupManager.CreateBackup();
    }

    /// <summary>
    /// Requires at least 10 characters, while a generated name with a two-letter region is 11 long;
    /// the keyboard button shows only when a controller is in use.
    /// </summary>
    public void CheckJoinInputField()
    {
        joinViaCodeButton.interactable = inviteCodeField.text.Length >= 10;
        openKeyboardButton.SetActive(GameSettings.Instance.usingController);
    }

    /// <summary>
    /// Lower-cased because generated room names use only lower-case letters and digits.
    /// </summary>
    public void JoinViaCode()
    {
        joinRoomName = inviteCodeField.text.ToLower();
        StartCoroutine(JoinSession());
    }

    /// <summary>
    /// Marks online as the preferred mode and takes the region from the room name. A name shorter
    /// than 9 characters makes Substring throw and leaves the region empty, so the copied settings
    /// keep their FixedRegion. The start is delayed by 0.1 real-time seconds.
    /// </summary>
    public IEnumerator JoinSession()
    {
        PlayerPrefs.SetInt("SetOnlineOffline", 1);
        ActivatePage("JOINING");
        SpawnNewNetworkManager();
        connectingTimer = 0;

        string name = joinRoomName;

        string roomRegion = "";
        try
        {
            roomRegion = name.Substring(9); // region follows the 8-character code and the dash
        }
        catch
        {
                
        }
        yield return new WaitForSecondsRealtime(0.1f);
        networkInstance.runner.StartGame(new StartGameArgs
        {
            SessionName = joinRoomName,
            GameMode = GameMode.Shared,
            CustomPhotonAppSettings = BuildCustomAppSetting(roomRegion, null, "1.0.0")
        });

        checkIfJoinedFriendRoom = true;

        BackupManager.CreateBackup();
    }

    /// <summary>
    /// Starts a runner in single mode; Update sees IsSinglePlayer and continues without any server
    /// connection.
    /// </summary>
    public IEnumerator PlaySinglePlayer()
    {
        ActivatePage("JOINING");
        connectingTxt.text = LocalizationManager.GetTranslation("Loading...");

        SpawnNewNetworkManager();
        yield return new WaitForEndOfFrame();
        networkInstance.runner.StartGame(new StartGameArgs
        {
            GameMode = GameMode.Single,
            SessionProperties = new Dictionary<string, SessionProperty>()
            {
                { "version", Application.version }
            }
        });
        checkIfJoined = true;

        BackupManager.CreateBackup();
    }

    /// <summary>
    /// A single-player runner hides the menu canvas and camera and loads the hideout through a new
    /// LoadManager; a networked runner loads the "Lobby" scene through the runner instead.
    /// </summary>
    public void StartGame()
    {
        CursorLockManager.Instance.LockCursor(true);

        if (networkInstance.runner.IsSinglePlayer)
        {
            mainCanvas.SetActive(false);
            mainCam.gameObject.SetActive(false);
            Instantiate(loadManager).TriggerLoad("PlayerHideout", false);
        }
        else
        {
            networkInstance.runner.LoadScene("Lobby", LoadSceneMode.Single, LocalPhysicsMode.None, false);
        }
    }

    /// <summary>
    /// Replacing the manager drops the attempt in progress; the polling flags are left as they are.
    /// </summary>
    public void CancelConnect()
    {
        SpawnNewNetworkManager();
        ActivatePage("MAIN");
    }

    #endregion

    /// <summary>
    /// Each frame the volume moves a share of the way to 0.19; at 60 fps that share is 0.75 / 60,
    /// about 1.25 percent of the remaining gap.
    /// </summary>
    void Update()
    {
        //Music
        musicSource.volume = Mathf.Lerp(musicSource.volume, 0.19f, Time.deltaTime * 0.75f);

        // Cancel can be pressed only while a connection is being watched.
        if (checkIfJoined || checkIfJoinedFriendRoom)
        {
            cancelConnectButton.interactable = true;
        }
        else
        {
            cancelConnectButton.interactable = false;
        }

        //Streamer mode
        if(streamerModeToggle.isOn != gameSettings.gameSettingsData.muteMusic)
        {
            streamerModeToggle.SetIsOnWithoutNotify(gameSettings.gameSettingsData.muteMusic);
        }

        //Controller UI
        if (gameSettings.usingController == true && controllerUI.activeInHierarchy == false)
        {
            controllerUI.SetActive(true);
            controllerNameTxt.text = gameSettings.controllerName;
        }
        else if (gameSettings.usingController == false)
        {
            controllerUI.SetActive(false);
        }


        // Handles hosted online and single-player starts until the runner reports a ready session.
        if (checkIfJoined)
        {
            connectingTimer += Time.deltaTime;
            if (isOnlineMode)
            {
                if (connectingTimer > 3)
                {
                    connectingTxt.text = LocalizationManager.GetTranslation("Connecting...") + " (" + Mathf.RoundToInt(connectingTimer) + "s)";
                }
                else
                {
                    connectingTxt.text = LocalizationManager.GetTranslation("Connecting...");
                }
            }
            else
            {
                connectingTxt.text = LocalizationManager.GetTranslation("Loading...");
            }


            // A missing runner counts as a failed attempt and returns to the menu through
            // LeaveSession.
            if (networkInstance.runner == null)
            {
                LeaveSession();
                return;
            }

            // Online needs both a server connection and a session, while single player is ready at
            // once.
            if ((networkInstance.runner.IsConnectedToServer && networkInstance.runner.IsInSession) || networkInstance.runner.IsSinglePlayer)
            {
                checkIfJoined = false;
                cancelConnectButton.gameObject.SetActive(false);
                connectingTxt.text = LocalizationManager.GetTranslation("Loading...");
                
                if (isOnlineMode)
                {
                    if (SteamManager.Initialized)
                    {
                        // The friends-only Steam lobby holds up to 4 members; without Steam the
                        // online start is abandoned with a quit reason.
                        SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, 4);
                    }
                    else if(!allowConnectionWithoutSteam)
                    {
                        PlayerPrefs.SetString("QuitReason", "steam not running");
                        Debug.LogError("Could not host steam lobby");
                        LeaveSession();
                        return;
                    }
                }


                int gameMode = ES3.Load<int>("GameMode", 0);

                // A new game goes through the prison scene unless its mode skips it or the
                // tutorial is starting.
                if (isNewGame && !gameModesPrefab.gameModes[gameMode].skipJailScene && !startTutorial)
                {
                    SceneManager.LoadScene("PrisonScene",LoadSceneMode.Single);
                }
                else
                {
                    StartGame();
                }
            }
        }

        // In a friend join the runner connects even to an empty name, so success is judged by the
        // player count once the client is in the session.
        if (checkIfJoinedFriendRoom)
        {
            connectingTimer += Time.deltaTime;
            if (connectingTimer > 3)
            {
                connectingTxt.text = LocalizationManager.GetTranslation("Connecting...") + " (" + Mathf.RoundToInt(connectingTimer) + "s)";
            }
            else
            {
                connectingTxt.text = LocalizationManager.GetTranslation("Connecting...");
            }

            if (networkInstance.runner == null)
            {
                checkIfJoinedFriendRoom = false;
                LeaveSession();
                return;
            }

            if (networkInstance.runner.IsConnectedToServer && networkInstance.runner.IsInSession)
            {
                checkIfJoinedFriendRoom = false;

                // Any other player present means the room existed, and this branch only updates
                // the text; otherwise this client is alone and the attempt ends with a "room
                // doesnt exist" reason.
                if (networkInstance.runner.SessionInfo.PlayerCount > 1)
                {
                    Debug.Log("Friend room joined. Loading hideout");
                    cancelConnectButton.gameObject.SetActive(false);
                    connectingTxt.text = LocalizationManager.GetTranslation("Loading...");
                }
                else
                {
                    Debug.Log("No such room");
                    PlayerPrefs.SetString("QuitReason", "room doesnt exist");
                    LeaveSession();
                }
            }
        }
    }

}
