/*
 * Runs a networked pinboard UI through which players pick a location, difficulty and spawn point,
 * start a job countdown, or count down a return home during a run. Update finds the local player,
 * refreshes every page about once a second through CheckStuff, moves a dedicated camera between
 * screen targets while the board is in use, and ticks both countdowns. The countdowns are started
 * and stopped through RPCs, which set networked flags. Each peer then runs its own local
 * cooldownTimer. Only the state-authority peer acts when a countdown expires, by loading the
 * location scene or opening the summary. Difficulty is previewed in a local index and written to
 * the DifficultyManager only by ApplyDifficulty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using Fusion;
using System.Linq;

public class Pinboard : NetworkBehaviour
{
    /// <summary>
    /// Set in Awake with no duplicate check, so when several instances exist, the last one to wake
    /// is the one Instance returns.
    /// </summary>
    private static Pinboard _instance;
    private void Awake() { 
        _instance  = this;
    }
    public static Pinboard Instance  { get  { return _instance; } }


    [HideInInspector]
    public FPP_Player player;
    /// <summary>
    /// Pages are found by GameObject name in ActivatePage and ActivatePageNoSound, so these names
    /// must match the strings passed there, such as "Summary" or "Main Page".
    /// </summary>
    public List<GameObject> allPages;
    /// <summary>
    /// These raycasters stay disabled except between ActivatePinboard and Deactivate, so the
    /// board's UI only takes clicks while a player is using it.
    /// </summary>
    public List<GraphicRaycaster> canvasRaycasters;
    /// <summary>
    /// Optimization toggles all of these canvases together, depending on how far the camera is from
    /// the board.
    /// </summary>
    public List<Canvas> allCanvases;
    public GameObject fakePinboardImg;
    public GameObject controlsCanvas;
    public bool pinboardActive;

    /// <summary>
    /// When false, Optimization returns at once and the canvases keep whatever enabled state they
    /// already have.
    /// </summary>
    public bool optimizationActive = true;
    [HideInInspector]
    public WorldManager WM;

    float checkDistTimer;
    Transform playerCam;
    public Camera cameraObj;
    /// <summary>
    /// Camera targets for the board view, chosen by currentMoveTo. The Next and Prev camera inputs
    /// in Update wrap this index around the list's count.
    /// </summary>
    public List<Transform> screenMoveTo;
    public int currentMoveTo;

    public AudioSource sfx;
    public AudioClip flipPaperClip;

    public AudioSource countdownSource;

    public GameObject pinboardClicker;
    public GameObject challengesClicker;

    // Page Information
    public TextMeshProUGUI creditsTxt;
    public TextMeshProUGUI lootLimitTxt;

    [Header("Difficulty UI")]
    public Button difficultyButton;
    public GameObject lockedDifIcon;
    public TextMeshProUGUI currentDifTxt;
    public TextMeshProUGUI difDescTxt;
    public GameObject nextDifButton;
    public GameObject prevDifButton;
    public GameObject confirmDifButton;
    public FadeCanvasGroup fadeDifficultyGroup;
    public RefreshLayoutUI refreshLayoutDif;
    public TextMeshProUGUI mainPageDifButton;

    
    // Page - Selection Page
    [Header("Selection Page")]
    public List<GameObject> locationCategoryPages;
    public List<Image> locationCategoryBGs;
    public int currentLocationCategoryIndex;
    public Color32 selectedLocationCategoryCol;
    public Color32 unselectedLocationCategoryCol;

    // Page - Info About the selected level
    [Header("Stage Selection")]
    public TextMeshProUGUI selectedMapNameTxt;
    public TextMeshProUGUI mapDescTxt;
    public List<Image> locationImages;
    public GameObject policeAlertObj;
    public TextMeshProUGUI reqItemsTxt;
    public TextMeshProUGUI dayCooldownTxt;
    public TextMeshProUGUI arrivalPointTxt;
    public List<TextMeshProUGUI> startPointButtons;
    public int currentStartPoint;
    public GameObject confirmLocationButton;
    public Color32 goodTxtColor;
    public Color32 badTxtColor;

    // Page - Invite friends
    [Header("Invite page")]
    public TextMeshProUGUI roomNameTxt;
    public TextMeshProUGUI playersInRoomTxt;
    public GameObject inviteButton;
    public GameObject inviteSteamButton;
    public GameObject copyInviteCodeButton;
    public GameObject inviteInfoTxt;
    public GameObject tutorialInviteInfoTxt;

    // Page - Current Challenge
    [Header("Summary")]
    public List<Image> summaryImages;
    public TextMeshProUGUI summaryTxt;
    public GameObject summaryButtons;
    public GameObject countdownButtons;
    public GameObject countdownCancelButton;
    public TextMeshProUGUI countdownTxt;

    [Header("Run info")]
    public bool displayOnlyRunInfo;
    /// <summary>
    /// Recomputed from zero on every CheckStuff call in run-info mode, from the items the truck
    /// sensor currently detects.
    /// </summary>
    public int collectedLootValue;
    public List<Image> runInfoImages;
    public GameObject runInfoButtons;
    public TextMeshProUGUI runInfoLocationTxt;
    public TextMeshProUGUI runInfoTxt;
    public TextMeshProUGUI runQuotaTxt;
    public GameObject returnCountdownButtons;
    public GameObject returnCancelButton;
    public TextMeshProUGUI returnCountdownTxt;

    public GameObject mainSummaryObj;
    public GameObject mapObj;
    public PinboardMap maps;


    float getPlayerTimer;

    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    public bool blockUsage;

    [Header("---")]
    public Color32 normalCol;
    public Color32 moneyCol;
    public Color32 badQuotaCol;

    void Start()
    {
        foreach (GraphicRaycaster raycaster in canvasRaycasters)
        {
            raycaster.enabled = false;
        }

        WM = WorldManager.Instance;
        // Starting at 0.9 means the first once-a-second refresh in Update happens about 0.1 s
        // after the player is found and the world is ready, instead of after a full second.
        checkStuffTimer = 0.9f;

        // Check lvl stuff at start
        CheckLocationCategory();
        

    }

    [Networked]
    public bool cooldownToStart { get; set; }

    [Networked]
    public bool cooldownToReturn { get; set; }

    /// <summary>
    /// Not networked. Each peer sets it when a countdown RPC runs and counts it down locally in
    /// Update, so the displayed numbers can drift slightly between peers.
    /// </summary>
    public float cooldownTimer;

    [Networked]
    public bool usedByAnotherPlayer { get; set; }

    /// <summary>
    /// Preview index for the difficulty page. It only reaches DifficultyManager.currentPreset
    /// through ApplyDifficulty.
    /// </summary>
    int selectedDifficulty;

    [Rpc]
    public void RPC_SetUsed(bool tru) {
        if (HasStateAuthority) {
            usedByAnotherPlayer = tru;
        }
    }

    public void SetLocationCategory(int index)
    {
        currentLocationCategoryIndex = index;
        CheckLocationCategory();
        PlayPaperSound();
    }

    public void CheckLocationCategory()
    {
        // Every background is reset to the unselected colour first, so exactly one tab shows as
        // selected. The index must be in range for both lists, or the indexing throws.
        foreach (Image image in locationCategoryBGs)
        {
            image.color = unselectedLocationCategoryCol;
        }
        locationCategoryBGs[currentLocationCategoryIndex].color = selectedLocationCategoryCol;

        foreach (GameObject go in locationCategoryPages)
        {
            go.SetActive(false);
        }

        locationCategoryPages[currentLocationCategoryIndex].SetActive(true);
    }
    GameObject currentCamera;
    /// <summary>
    /// Called every frame from Update once the player is known, but it only does work every 0.5 s.
    /// The camera reference is fetched again from Camera.main whenever it is missing or inactive,
    /// which covers camera switches such as the pinboard camera itself.
    /// </summary>
    public void Optimization()
    {
        if (!optimizationActive)
        {
            return;
        }

        checkDistTimer += Time.deltaTime;
        if (checkDistTimer >= 0.5f)
        {
            if (currentCamera == null || !currentCamera.gameObject.activeInHierarchy)
            {
                currentCamera = Camera.main.gameObject;
            }

            checkDistTimer = 0;
            bool shouldBeVisible = true;
            // More than 20 units away, the real canvases are hidden and the flat fakePinboardImg
            // stands in for them. Within that distance, the canvases are shown again and the fake
            // image is hidden.
            if (currentCamera != null && Vector3.Distance(transform.position, currentCamera.transform.position) > 20)
            {
                shouldBeVisible = false;
            }

            foreach (Canvas canvas in allCanvases)
            {
                canvas.enabled = shouldBeVisible;
            }

            fakePinboardImg.SetActive(!shouldBeVisible);
        }
    }

    [Rpc]
    public void RPC_Countdown(bool play = true)
    {
        if (play)
        {
            cooldownToStart = true;

            // A solo session gets a 0.01 s timer, so the job starts on the next frame without a
            // countdown sound. With two or more active players the timer is 10.5 s and the sound
            // plays.
            if (Runner.ActivePlayers.Count() <= 1)
            {
                cooldownTimer = 0.01f;
            } else
            {
                cooldownTimer = 10.5f;
            }
   
            if(cooldownTimer > 0.01f)
            {
                countdownSource.Play();
            }

            summaryButtons.SetActive(false);
            countdownButtons.SetActive(true);
            countdownCancelButton.SetActive(HasStateAuthority);
        }
        else
        {
            countdownSource.Stop();
            cooldownToStart = false;
            summaryButtons.SetActive(HasStateAuthority);
            countdownButtons.SetActive(false);
        }
    }

    [Rpc]
    public void RPC_ReturnCountdown(bool play = true)
    {
        if (play)
        {
            countdownSource.Play();

            cooldownToReturn = true;
            cooldownTimer = 10.5f;

            runInfoButtons.SetActive(false);
            returnCountdownButtons.SetActive(true);
            returnCancelButton.SetActive(true);
        }
        else
        {
            countdownSource.Stop();
            cooldownToReturn = false;
            runInfoButtons.SetActive(true);
            returnCountdownButtons.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the local buttons before sending the RPC, so the player who clicked sees the countdown
    /// panel at once. Nearby players within 120 units get a chat message.
    /// </summary>
    public void BeginReturnCooldown()
    {
        player.WM.RPC_SendMessageToNearbyPlayers(120f, base.transform.position, "return home in 10 sec", "normal", true);
        runInfoButtons.SetActive(false);
        returnCountdownButtons.SetActive(true);
        RPC_ReturnCountdown(true);
        PlayPaperSound();
    }

    public void BeginJobCooldown()
    {
        // When the quota has failed, no job countdown can start from the board. Update also aborts
        // an already running countdown in that state.
        if (WM.quotaFailed)
        {
            return;
        }

        player.WM.RPC_SendMessageToNearbyPlayers(120f, base.transform.position, "job starting in 10 sec", "normal", false);
        summaryButtons.SetActive(false);
        countdownButtons.SetActive(true);
        RPC_Countdown(true);
        PlayPaperSound();
    }

    public void CancelReturnCooldown()
    {
        player.WM.RPC_SendMessageToNearbyPlayers(120f, base.transform.position, "return to hideout cancelled", "bad", true);
        RPC_ReturnCountdown(false);
        PlayPaperSound();
    }

    public void CancelCooldown()
    {
        player.WM.RPC_SendMessageToNearbyPlayers(120f, base.transform.position, "job cancelled by host", "bad", false);
        RPC_Countdown(false);
        PlayPaperSound();
    }

    /// <summary>
    /// Target 1 enables the pinboard clicker and target 0 the challenges clicker. Any other index
    /// disables both.
    /// </summary>
    public void CheckClickers()
    {
        pinboardClicker.SetActive(currentMoveTo == 1);
        challengesClicker.SetActive(currentMoveTo == 0);
    }

    public void ChangeCurrentMoveTo(int nr)
    {
        currentMoveTo = nr;
    }

    // Spawnpoint
    public void SetSpawnPoint(int nr)
    {
        // Locations that do not allow a spawn choice, and active tutorials, force start point 0.
        // They return without refreshing the UI or playing the sound.
        if (!player.WM.locations[player.WM.currentLocationIndex].canSelectSpawnPoint || WM.tutorialJobs != null && WM.tutorialJobs.tutorialActive)
        {
            currentStartPoint = 0;
            return;
        }
        currentStartPoint = nr;
        CheckStuff();
        PlayPaperSound();
    }

    public void RefreshCredits()
    {
        creditsTxt.text = "₡" + WM.sharedMoney.ToString();
    }

    /// <summary>
    /// Rebuilds all page text from WorldManager state. Update calls it about once per second, as do
    /// the selection handlers. It assumes player is set and currentLocationIndex is valid.
    /// </summary>
    public void CheckStuff()
    {
        int numPlayers = base.Runner.SessionInfo.PlayerCount;


        // Guards the display against a session count of zero or less, so the UI shows at least one
        // player.
        if (numPlayers <= 0) numPlayers = 1;

        RefreshCredits();

        string currentLocationName = player.WM.locations[player.WM.currentLocationIndex].locationName;
        if (player.WM.locations[player.WM.currentLocationIndex].translateLocationName)
        {
            currentLocationName = I2.Loc.LocalizationManager.GetTranslation(player.WM.locations[player.WM.currentLocationIndex].locationName);
        }

        if (displayOnlyRunInfo)
        {
            runInfoLocationTxt.text = currentLocationName;

            // Indexes the UI list by the location's image count, so runInfoImages must have at
            // least as many entries as the location has images.
            for (int i = 0; i < player.WM.locations[player.WM.currentLocationIndex].locationImages.Count; i++)
            {
                runInfoImages[i].sprite = player.WM.locations[player.WM.currentLocationIndex].locationImages[i];
                runInfoImages[i].rectTransform.sizeDelta = player.WM.locations[player.WM.currentLocationIndex].imageSize;
            }

            int hoursLeft = 0;
            // Counts hours until 6:00 and wraps at 24. Starting at 22, i runs 22, 23, 24→0, 1 … 5,
            // which gives 8. Starting exactly at 6 gives 0.
            for (int i = player.WM.enviro.Time.hours; i != 6; i++)
            {
                if (i >= 24)
                {
                    i = 0;
                }
       
                hoursLeft += 1;
            }

            collectedLootValue = 0;
            // Run Stats
            foreach(GameObject go in player.WM.truckItemsSaver.sensor.Detections)
            {
                Pickupable pick = go.GetComponent<Pickupable>();
                if(pick != null)
                {
                    if (pick.assignedItem.isLoot || pick.assignedItem.isVIPItem)
                    {
                        collectedLootValue += WM.ReturnItemValueDamaged((int)pick.assignedItem.value, pick.currentDamage, pick.assignedItem.hasToBeCarried);
                    }
                }
            }
            string timeLeftTxt = hoursLeft + "h";
            // Between 5.5 and 7 on the time-of-day clock, the hour count is replaced by a red "<
            // 30 min." warning.
            if(player.WM.enviro.Time.GetTimeOfDay() >= 5.5f && player.WM.enviro.Time.GetTimeOfDay() < 7f)
            {
                timeLeftTxt = "<color=#" + ColorUtility.ToHtmlStringRGBA(badQuotaCol) + ">< 30 min.</color>";
            }

            runInfoTxt.text = LocalizationManager.GetTranslation("time left") + ": " + timeLeftTxt + "\n" + LocalizationManager.GetTranslation("collected loot value") + ": $" + collectedLootValue + "\n"
                     + LocalizationManager.GetTranslation("difficulty") + ": " + LocalizationManager.GetTranslation(player.WM.difficultyManager.presets[player.WM.difficultyManager.currentPreset].difName) + "\n"
                     + LocalizationManager.GetTranslation("players") + ": " + numPlayers;
            runQuotaTxt.text = "<color=#173F0D>" + LocalizationManager.GetTranslation("quota") + "</color>\n$" + player.WM.quotaManager.currentQuota + "/" + player.WM.quotaManager.requiredQuota + "\n" + LocalizationManager.GetTranslation("your cut") + " " + player.WM.quotaManager.yourCut + "%\n";
            // The days-left line is left out entirely in game modes with no time limit and debt.
            if (!player.WM.gameModes.GetGameMode().noTimeLimitAndDebt) runQuotaTxt.text += LocalizationManager.GetTranslation("days left") + " " + player.WM.quotaManager.daysRemaining;

            return;
        }

        // The lock icon only shows on the state-authority peer. On other peers the button stays
        // interactable here, even when the difficulty is locked.
        if (HasStateAuthority && (player.WM.difficultyManager.difficultyLocked || player.WM.gameModes.GetGameMode().lockDifficulty))
        {
            difficultyButton.interactable = false;
            lockedDifIcon.SetActive(true);
        }
        else
        {
            difficultyButton.interactable = true;
            lockedDifIcon.SetActive(false);
        }

        mainPageDifButton.text = LocalizationManager.GetTranslation("difficulty") + ": " + LocalizationManager.GetTranslation(player.WM.difficultyManager.presets[player.WM.difficultyManager.currentPreset].difName);

        selectedMapNameTxt.text = currentLocationName;
        mapDescTxt.text = LocalizationManager.GetTranslation(player.WM.locations[player.WM.currentLocationIndex].locationDesc);

        // Check if police alert amount is true
        if (HasStateAuthority && player.WM.locations[player.WM.currentLocationIndex].securityPref != "" && ES3.Load<bool>(player.WM.locations[player.WM.currentLocationIndex].securityPref, false, new ES3Settings(ES3.Location.Cache)))
        {
            policeAlertObj.SetActive(true);
        }
        else
        {
            policeAlertObj.SetActive(false);
        }

        // When spawn points are selectable, locationImages are filled later from spawnPointImages,
        // so this loop only sets them for fixed-spawn locations. Summary images are always set.
        for (int i = 0; i < player.WM.locations[player.WM.currentLocationIndex].locationImages.Count; i++)
        {
            if (!player.WM.locations[player.WM.currentLocationIndex].canSelectSpawnPoint)
            {
                locationImages[i].sprite = player.WM.locations[player.WM.currentLocationIndex].locationImages[i];
                locationImages[i].rectTransform.sizeDelta = player.WM.locations[player.WM.currentLocationIndex].imageSize;
            }
            summaryImages[i].sprite = player.WM.locations[player.WM.currentLocationIndex].locationImages[i];
            summaryImages[i].rectTransform.sizeDelta = player.WM.locations[player.WM.currentLocationIndex].imageSize;
        }

        // Required items
        bool showConfirmButton = true;
        if (player.WM.locations[player.WM.currentLocationIndex].requireItems)
        {
            reqItemsTxt.gameObject.SetActive(true);

            string itemsTxt = LocalizationManager.GetTranslation("required") + ": ";

            for (int i = 0; i < player.WM.locations[player.WM.currentLocationIndex].requiredItems.Count; i++)
            {
                Item item = player.WM.locations[player.WM.currentLocationIndex].requiredItems[i];
                // An item counts as present if it is in any of the local player's inventory slots
                // or inside the truck. One missing item hides the confirm button.
                bool hasOnPlayer = player.inventory.CheckIfHasInAnySlot(item) || WM.truckItemsSaver.CheckIfItemInsideTruck(item);

                string colHex = "";
                if (hasOnPlayer)
                {
                    colHex = ColorUtility.ToHtmlStringRGBA(goodTxtColor);
                }
                else
                {
                    colHex = ColorUtility.ToHtmlStringRGBA(badTxtColor);
                    showConfirmButton = false;
                }
                itemsTxt += "<color=#" + colHex + ">" + item.GetItemName() + "</color>";
                
                if(i + 1 < player.WM.locations[player.WM.currentLocationIndex].requiredItems.Count)
                {
                    itemsTxt += ", ";
                }
            }

            reqItemsTxt.text = itemsTxt;
        }
        else
        {
            reqItemsTxt.gameObject.SetActive(false);
        }

        // A required item that goes missing while the host's start countdown is running cancels
        // the countdown and sends the host back to the confirm page. The day-cooldown check below
        // runs after this, so it only hides the button and does not cancel anything.
        if(!showConfirmButton && cooldownToStart && HasStateAuthority)
        {
            RPC_Countdown(false);
            ActivatePage("Location Info And Confirm");
        }

        if(player.WM.locations[player.WM.currentLocationIndex].dayCooldown && player.WM.locations[player.WM.currentLocationIndex].isOnCooldown)
        {
            dayCooldownTxt.gameObject.SetActive(true);
            string colHex = ColorUtility.ToHtmlStringRGBA(badTxtColor);
            dayCooldownTxt.text = "<color=#" + colHex + ">" + LocalizationManager.GetTranslation("available in") + ": ";
            // A count of 1 or less uses the singular "day" label.
            if (player.WM.locations[player.WM.currentLocationIndex].availableInDays > 1)
            {
                dayCooldownTxt.text += player.WM.locations[player.WM.currentLocationIndex].availableInDays + " " + LocalizationManager.GetTranslation("days") + "</color>";
            }
            else
            {
                dayCooldownTxt.text += player.WM.locations[player.WM.currentLocationIndex].availableInDays + " " + LocalizationManager.GetTranslation("day") + "</color>";
            }
           
            showConfirmButton = false;
        }
        else
        {
            dayCooldownTxt.gameObject.SetActive(false);
        }

        if (player.WM.locations[player.WM.currentLocationIndex].canSelectSpawnPoint)
        {
            arrivalPointTxt.gameObject.SetActive(true);
            // currentStartPoint must be a valid index into spawnPointNames. Each button stays
            // visible, but only the selected one's text component is enabled, which marks the
            // current choice.
            arrivalPointTxt.text = LocalizationManager.GetTranslation("arrival point") + ": " + LocalizationManager.GetTranslation(player.WM.locations[player.WM.currentLocationIndex].spawnPointNames[currentStartPoint]);
            for(int z = 0; z < startPointButtons.Count; z++)
            {
                startPointButtons[z].gameObject.SetActive(true);
                startPointButtons[z].enabled = currentStartPoint == z;
            }

            for (int i = 0; i < player.WM.locations[player.WM.currentLocationIndex].spawnPointImages.Count; i++)
            {
                locationImages[i].sprite = player.WM.locations[player.WM.currentLocationIndex].spawnPointImages[i];
                locationImages[i].rectTransform.sizeDelta = player.WM.locations[player.WM.currentLocationIndex].imageSize;
            }
        }
        else
        {
            arrivalPointTxt.gameObject.SetActive(false);
            // Resetting here stops a stale spawn index from carrying over to a location without
            // spawn selection.
            currentStartPoint = 0;

            foreach (TextMeshProUGUI tmp in startPointButtons)
            {
                tmp.gameObject.SetActive(false);
            }
        }

        confirmLocationButton.SetActive(showConfirmButton);

        Color32 col = player.WM.difficultyManager.presets[player.WM.difficultyManager.currentPreset].nameColor;
        Color32 quotaCol = badQuotaCol;
        Color32 daysCol = normalCol;
        Color32 moneyTxtCol = moneyCol;
        // The quota turns green once current reaches required, money turns red when negative, and
        // the days count turns red at 1 or fewer.
        if (player.WM.quotaManager.currentQuota >= player.WM.quotaManager.requiredQuota)
        {
            quotaCol = moneyCol;
        }
        if (player.WM.sharedMoney < 0)
        {
            moneyTxtCol = badQuotaCol;
        }
        if (player.WM.quotaManager.daysRemaining <= 1)
        {
            daysCol = badQuotaCol;
        }

        summaryTxt.text = LocalizationManager.GetTranslation("selected location") + ": " + currentLocationName + "\n" + 
                LocalizationManager.GetTranslation("difficulty") + ": <color=#" + ColorUtility.ToHtmlStringRGBA(col) + ">" + LocalizationManager.GetTranslation(player.WM.difficultyManager.presets[player.WM.difficultyManager.currentPreset].difName) +
                "</color>\n" + LocalizationManager.GetTranslation("players") + ": " + numPlayers + "\n-\n" +
                LocalizationManager.GetTranslation("team money") + ": <color=#" + ColorUtility.ToHtmlStringRGBA(moneyTxtCol) + ">₡" + player.WM.sharedMoney + "</color>\n";

        // Display quota
        summaryTxt.text += LocalizationManager.GetTranslation("quota") + " <color=#" + ColorUtility.ToHtmlStringRGBA(quotaCol) + ">$" + player.WM.quotaManager.currentQuota + "/" + player.WM.quotaManager.requiredQuota + "</color>\n";
        if (!player.WM.gameModes.GetGameMode().noTimeLimitAndDebt) summaryTxt.text += LocalizationManager.GetTranslation("days left") + " <color=#" + ColorUtility.ToHtmlStringRGBA(daysCol) + ">" + player.WM.quotaManager.daysRemaining + "</color>";

        // The room name is written even when hidden, which keeps CopyRoomName's source text
        // current.
        roomNameTxt.gameObject.SetActive(base.Runner.SessionInfo.IsOpen);
        roomNameTxt.text = base.Runner.SessionInfo.Name;

        playersInRoomTxt.gameObject.SetActive(true);
        playersInRoomTxt.text = LocalizationManager.GetTranslation("players in game") + ":\n";

        // Player names are only listed once the world is ready. Lookup failures are swallowed and
        // empty nicknames are skipped.
        if (WM.isReadyToPlay())
        {
            foreach (GameObject go in player.WM.allPlayers)
            {
                if (go != null)
                {
                    string nick = "";
                    try
                    {
                        nick = go.GetComponent<FPP_Player>().nickname;
                    } catch {

                    }
                    if (nick != "")
                    {
                        playersInRoomTxt.text += "- " + nick + "\n";
                    }
                }
            }
        }
    }

    public void ViewMap(bool view)
    {
        mapObj.SetActive(view);
        mainSummaryObj.SetActive(!view);
        PlayPaperSound();
    }

    public void CopyRoomName()
    {
        GUIUtility.systemCopyBuffer = roomNameTxt.text;
        PlayPaperSound();
        WM.localPlayer.ShowMessage(I2.Loc.LocalizationManager.GetTranslation("room name copied"), 3.5f, "normal");
    }

    /// <summary>
    /// Does a linear search by locationName and takes the first match. With no match,
    /// currentLocationIndex keeps its old value but the UI still refreshes.
    /// </summary>
    public void SelectLocation(string locName)
    {
        WorldManager WM = player.WM;
        Location currentLocation = new Location();
        for (int i = 0; i < WM.locations.Count; i++)
        {
            if (WM.locations[i].locationName == locName)
            {
                currentLocation = WM.locations[i];
                WM.currentLocationIndex = i;
                break;
            }
        }

        CheckStuff();
    }

    /// <summary>
    /// Copies the active preset into the preview index. Any exception, for example while player.WM
    /// is not yet set up, is swallowed and leaves the difficulty page unchanged.
    /// </summary>
    public void CheckSelectedDifficulty()
    {
        try { 
        DifficultyManager dif = player.WM.difficultyManager;
        selectedDifficulty = dif.currentPreset;
        CheckDifficulty();
        } catch {

        }

    }

    public void CheckDifficulty()
    {
        DifficultyManager dif = player.WM.difficultyManager;
        currentDifTxt.text = I2.Loc.LocalizationManager.GetTranslation(dif.presets[selectedDifficulty].difName);
        currentDifTxt.color = dif.presets[selectedDifficulty].nameColor;

        difDescTxt.text = "";

        // The next and previous buttons are hidden at the ends of the preset list. This is what
        // keeps ChangeDifficulty's plus or minus steps inside the valid index range.
        if (selectedDifficulty + 1 < dif.presets.Count)
        {
            nextDifButton.SetActive(true);
        }
        else
        {
            nextDifButton.SetActive(false);
        }

        if (selectedDifficulty == 0)
        {
            prevDifButton.SetActive(false);
        }
        else
        {
            prevDifButton.SetActive(true);
        }

        // A locked preset stays locked until the victory manager reports its required reward as
        // unlocked. Until then it shows "locked" and hides the confirm button.
        if (dif.presets[selectedDifficulty].isLocked && !WM.victoryManager.CheckIfRewardUnlocked(dif.presets[selectedDifficulty].requiredPrefToUnlock))
        {
            difDescTxt.text = I2.Loc.LocalizationManager.GetTranslation("locked");
            confirmDifButton.SetActive(false);
        }
        else
        {
            for (int i = 0; i < dif.presets[selectedDifficulty].descriptions.Count; i++)
            {

                difDescTxt.text += "- " + I2.Loc.LocalizationManager.GetTranslation(dif.presets[selectedDifficulty].descriptions[i]) + "\n";

            }
            confirmDifButton.SetActive(true);
        }

        fadeDifficultyGroup.SetAlpha();
        refreshLayoutDif.Refresh();
        
    }

    public void PlayPaperSound()
    {
        // A small random pitch between 0.9 and 1.05 keeps repeated page flips from sounding
        // identical.
        sfx.pitch = UnityEngine.Random.Range(0.9f, 1.05f);
        sfx.PlayOneShot(flipPaperClip, 0.25f);
    }


    /// <summary>
    /// Only moves the preview index. The real preset changes in ApplyDifficulty. The caller passes
    /// the step, such as +1 or -1.
    /// </summary>
    public void ChangeDifficulty(int nr)
    {
        DifficultyManager dif = player.WM.difficultyManager;
        selectedDifficulty += nr;

        PlayPaperSound();
        CheckDifficulty();
        player.WM.quotaManager.RefreshCut();

    }

    /// <summary>
    /// Commits the preview to the DifficultyManager, then refreshes the page texts and the player
    /// cut that depends on difficulty.
    /// </summary>
    public void ApplyDifficulty()
    {
        player.WM.difficultyManager.currentPreset = selectedDifficulty;
        CheckStuff();
        WM.quotaManager.RefreshCut();
    }

    /// <summary>
    /// Hands control from the player to the board. It enables clicks, hides the player's canvas,
    /// marks the board as used over the network and shows the UI cursor.
    /// </summary>
    public void ActivatePinboard()
    {

        foreach (GraphicRaycaster raycaster in canvasRaycasters)
        {
            raycaster.enabled = true;
        }


        player.DisablePlayer();
        player.DisableCanvas(true);

        RPC_SetUsed(true);
        UICursorManager.Instance.ActivateUICursor();
        controlsCanvas.SetActive(true);

        pinboardActive = true;

        // The board camera starts at the player camera's exact pose and field of view, so the Lerp
        // toward the screen targets in Update looks like a smooth move from the player's view.
        playerCam = player.cameraTransform.transform;
        cameraObj.fieldOfView = WM.gameSettings.gameSettingsData.fieldOfView;
        cameraObj.transform.position = playerCam.position;
        cameraObj.transform.rotation = playerCam.rotation;

        cameraObj.gameObject.SetActive(true);
    }

    public void ActivatePageNoSound(string page)
    {
        foreach (GameObject go in allPages)
        {
            if (go.transform.name != page)
            {
                go.SetActive(false);
            }
            else
            {
                go.SetActive(true);
            }
        }
    }

    public void ActivatePage(string name)
    {
        foreach (GameObject go in allPages)
        {
            if (go.transform.name != name)
            {
                go.SetActive(false);
            }
            else
            {
                go.SetActive(true);
            }
        }

        PlayPaperSound();
    }

    /// <summary>
    /// Starts the exit. Update then lerps the camera back to the player's view for 0.6 s before
    /// EndExit runs. With forceDisable, the player is restored at once and the lerp is skipped.
    /// </summary>
    public void Deactivate(bool forceDisable = false)
    {
        exitTimer = 0;
        exiting = true;

        pinboardActive = false;

        CursorLockManager.Instance.LockCursor(true);
        UICursorManager.Instance.DeactivateUICursor();

        if (forceDisable)
        {
            EndExit();
        }
        RPC_SetUsed(false);
        foreach (GraphicRaycaster raycaster in canvasRaycasters)
        {
            raycaster.enabled = false;
        }

        controlsCanvas.SetActive(false);
    }

    public void InviteFriendsOverlay()
    {
        SteamManager.Instance.ActivateLobbyInviteOverlay();


    }

    /// <summary>
    /// Restores the player with a 0.25 s interaction delay, which stops the input that closed the
    /// board from also triggering an interaction.
    /// </summary>
    public void EndExit()
    {
        exitTimer = 0;
        exiting = false;

        cameraObj.gameObject.SetActive(false);

        player.InteractDelay(0.25f);
       player.EnablePlayer(true);
        player.DisableCanvas(false);
    }

    float checkStuffTimer;

    bool exiting;
    float exitTimer;
    private bool displayedLastDay;
    private bool displayedItemLimit;

    private void Update()
    {

        // Until the local player exists, it retries every 0.5 s and skips the rest of Update. The
        // difficulty preview is synced once, when the player is found.
        if (player == null)
        {
            getPlayerTimer += Time.deltaTime;
            if (getPlayerTimer > 0.5f)
            {
                getPlayerTimer = 0;
                if (WM != null && WM.localPlayer != null)
                {
                    player = WM.localPlayer;
                    CheckSelectedDifficulty();
                }
            }
            return;
        }

        Optimization();

        if (WM == null || !WM.isReadyToPlay()) return;
        // Non-authority peers are forced onto a read-only page every second, and their summary
        // buttons are hidden, so only the host can start a job.
        if(HasStateAuthority == false)
        {
            checkStuffTimer += Time.deltaTime;
            if (checkStuffTimer >= 1f)
            {
                checkStuffTimer = 0f;
                if (displayOnlyRunInfo)
                {
                    ActivatePageNoSound("Run Info");
                }
                else
                {
                    if(player.WM.quotaManager.daysRemaining <= 0)
                    {
                        ActivatePageNoSound("Last Day");
                    }
                    else
                    {
                        ActivatePageNoSound("Summary");  
                    }
                }

                summaryButtons.SetActive(false);
                CheckStuff();
            }
        } else
        {
            checkStuffTimer += Time.deltaTime;
            if (checkStuffTimer >= 1f)
            {
                checkStuffTimer = 0f;
                if (displayOnlyRunInfo)
                {
                    ActivatePageNoSound("Run Info");
                }
                else
                {
                    // The host's page is only forced when the last-day state changes.
                    // displayedLastDay lets the host move between pages freely the rest of the
                    // time.
                    if (displayedItemLimit)
                    {
                        displayedLastDay = false;
                        displayedItemLimit = false;
                        ActivatePageNoSound("Main Page");                       
                    }
                    if (player.WM.quotaManager.daysRemaining <= 0 && !displayedLastDay)
                    {
                        displayedLastDay = true;
                        ActivatePageNoSound("Last Day");
                    }
                    else if(displayedLastDay && player.WM.quotaManager.daysRemaining > 0)
                    {
                        displayedLastDay = false;
                        ActivatePageNoSound("Main Page");
                    }
                }

                CheckStuff();
            }
        }

        if (pinboardActive)
        {
            // The Lerp factor of 5·deltaTime moves the camera a fixed share of the remaining
            // distance each frame, about 8% at 60 fps. It eases toward the target and never
            // overshoots.
            cameraObj.transform.position = Vector3.Lerp(cameraObj.transform.position, screenMoveTo[currentMoveTo].position, Time.deltaTime * 5f);
            cameraObj.transform.rotation = Quaternion.Lerp(cameraObj.transform.rotation, screenMoveTo[currentMoveTo].rotation, Time.deltaTime * 5f);

            CheckClickers();

            // Escape, the B button or Tab all leave the board, with the normal animated exit.
            if (player.rewiredPlayer.GetButtonDown("Escape") || player.rewiredPlayer.GetButtonDown("B Button") || Input.GetKeyDown(KeyCode.Tab))
            {
                Deactivate();
            }
            if (player.rewiredPlayer.GetButtonDown("Next camera"))
            {
                // Wraps to 0 past the last target. With two targets, Next from 1 goes to 0, and
                // Prev from 0 goes to 1.
                currentMoveTo = currentMoveTo + 1;
                if (currentMoveTo >= screenMoveTo.Count)
                {
                    currentMoveTo = 0;
                }
            }
            if (player.rewiredPlayer.GetButtonDown("Prev camera"))
            {
                currentMoveTo = currentMoveTo - 1;
                if (currentMoveTo < 0)
                {
                    currentMoveTo = screenMoveTo.Count - 1;
                }
            }

        }

        if (cooldownToReturn)
        {
            // Every peer displays and ticks its own timer while the networked flag is set. At zero
            // the timer resets to 10, but only the authority clears the flag and acts.
            returnCountdownTxt.text = Mathf.RoundToInt(cooldownTimer) + "";
            cooldownTimer -= Time.deltaTime;
            if (cooldownTimer <= 0)
            {
                cooldownTimer = 10f;
                if (HasStateAuthority)
                {
                    cooldownToReturn = false;

                    // The summary opens only if at least one player is alive and no victory screen
                    // is active.
                    bool allPlayersDead = true;
                    foreach (GameObject go in WM.allPlayers)
                    {
                        if (!go.GetComponent<FPP_Player>().isDead)
                        {
                            allPlayersDead = false;
                        }
                    }

                    if (!allPlayersDead && !WM.victoryManager.isActive)
                    {
                        SummaryManager.Instance.ActivateSummary();
                    }
                }
            }
        }

        if (cooldownToStart)
        {
            countdownTxt.text = Mathf.RoundToInt(cooldownTimer) + "";
            cooldownTimer -= Time.deltaTime;
            if (cooldownTimer <= 0)
            {
                cooldownTimer = 10f;
                if (HasStateAuthority)
                {
                    // Returning here leaves Update early for this frame, so the exit-camera step
                    // below is also skipped this frame.
                    if (WM.quotaFailed || WM.victoryManager.isActive)
                    {
                        cooldownToStart = false;
                        return;
                    }

                    GameObject deliveryObj = GameObject.FindGameObjectWithTag("DeliveryDrone");
                    // While a delivery drone is present and not leaving, the flag stays set and
                    // the reset timer tries again in 10 s. The same retry happens while players
                    // are still spawning or items are loading.
                    if (deliveryObj != null && !deliveryObj.GetComponent<DeliveryDrone>().leaving)
                    {
                        return;
                    }

                    if (!WM.allPlayersSpawned() || WM.loadingItemsCounter > 0)
                    {
                        return;
                    }

                    // Start game here :)
                    player.WM.difficultyManager.difficultyLocked = true;
                    player.WM.SetSpawnPoint(currentStartPoint);
                    if (player.WM.locations[player.WM.currentLocationIndex].dayCooldown)
                    {
                        ES3Settings settings = new ES3Settings(ES3.Location.Cache);
                        // Stores the day the location becomes available again, which is the
                        // current day plus its cooldown length, in the ES3 cache.
                        ES3.Save(player.WM.locations[player.WM.currentLocationIndex].dayCooldownPref, player.WM.currentDay + player.WM.locations[player.WM.currentLocationIndex].daysToCooldown, settings);
                    }

                    player.WM.RPC_TriggerLoad(player.WM.locations[player.WM.currentLocationIndex].sceneLoad, true);
                }
            }
        }

        // EXIT LENGTH STUFF
        if (exiting)
        {
            exitTimer += Time.deltaTime;
            // The exit lasts 0.6 s at a faster Lerp rate of 10·deltaTime. playerCam must be set,
            // which ActivatePinboard does before any exit.
            if (exitTimer >= 0.6f)
            {
                EndExit();
            }
            cameraObj.transform.position = Vector3.Lerp(cameraObj.transform.position, playerCam.position, Time.deltaTime * 10f);
            cameraObj.transform.rotation = Quaternion.Lerp(cameraObj.transform.rotation, playerCam.rotation, Time.deltaTime * 10f);
        }

    }
}
