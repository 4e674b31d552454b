using System;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Computer : NetworkBehaviour
{
    /// <summary>
    /// Set in Start; Update does nothing until this is non-null.
    /// </summary>
    private WorldManager WM;
    public Camera cameraObj;
    private Transform playerCam;
    private FPP_Player player;
    private GameObject activeCamera;
    private PlayerStats playerStats;
    public bool computerActive;
    /// <summary>
    /// exiting and exitTimer drive the return animation between DeactivateComputer and EndExit.
    /// </summary>
    private bool exiting;
    private float exitTimer;
    public GraphicRaycaster canvasRaycaster;
    public GameObject controlsCanvas;
    /// <summary>
    /// Requested items are sent over the network as indexes into this list, so every peer must hold
    /// the same items in the same order.
    /// </summary>
    public List<Item> itemScripts;
    public List<Canvas> allCanvases;
    public GameObject fakeScreenObj;
    private float checkDistTimer;
    public TextMeshProUGUI timeTxt;

    public List<GameObject> pages;
    public List<Transform> screenMoveTo;
    /// <summary>
    /// Index into screenMoveTo. Value 0 or 2 shows the main clicker, value 1 shows the stats and
    /// radar clickers.
    /// </summary>
    public int currentMoveTo;

    /// <summary>
    /// Written only through RPC_SetUsed, which runs on the state authority.
    /// </summary>
    [Networked] public bool beingUsed { get; set; }
    /// <summary>
    /// Stays true from Start until the first successful request and shop check.
    /// </summary>
    private bool tryLoad;
    private float checkTimer;

    public RequestPage requests;
    public GameObject statsClicker;
    public GameObject mainClicker;
    public GameObject radarClicker;
    
    [Header("Audio")] public AudioSource soundSource;
    public List<AudioClip> buttonClips;
    public AudioClip mouseClickClip;
    public AudioClip spacebarClip;
    
    private UIControllerButton[] uiButtons;
    
    #region Singleton
    
    /// <summary>
    /// Each Awake overwrites this, so the most recently awoken computer becomes Instance.
    /// </summary>
    static protected Computer _instance;
    
 
    void Awake()
    {
        _instance = this;
    }
	
    static public Computer Instance
    {
        get { return _instance; }
    }
    #endregion
    

    private void Start()
    {
        WM = WorldManager.Instance;
        playerStats = GetComponentInChildren<PlayerStats>();
        canvasRaycaster.enabled = false;
        tryLoad = true;
        // Inactive children are included so buttons on hidden pages are also switched on and off;
        // they stay disabled until the computer is activated.
        uiButtons = GetComponentsInChildren<UIControllerButton>(true);
        ActivateGamepadButtons(false);
    }

    public void ActivateGamepadButtons(bool on)
    {
        foreach (UIControllerButton uiButton in uiButtons)
        {
            uiButton.enabled = on;
        }
    }


    public void CheckClickers()
    {
        // All three clickers are cleared first. Any currentMoveTo outside 0 to 2 therefore leaves
        // all of them hidden.
        mainClicker.SetActive(false);
        statsClicker.SetActive(false);
        radarClicker.SetActive(false);
        mainClicker.SetActive(currentMoveTo == 0 || currentMoveTo == 2);
        statsClicker.SetActive(currentMoveTo == 1);
        radarClicker.SetActive(currentMoveTo == 1);
    }
    
    public void CheckRequestedItems()
    {
        // Only the state authority computes the list; the other peers receive it through
        // RPC_SetRequestedItems.
        if (!HasStateAuthority) return;
        var req = GetComponentInChildren<RequestPage>(true);
        var settings = new ES3Settings(ES3.Location.Cache);
        List<ushort> toSyncList = new List<ushort>();
        foreach (var itemRequestUI in req.allRequests)
        {
            // A cached value of 0, which is also the default when the key is missing, means the
            // request is still open, so its items are collected. Any other value marks the request
            // completed. Items that are not in itemScripts give index -1 and are skipped.
            if (ES3.Load(itemRequestUI.pref, 0, settings) == 0)
            {
                foreach (var itemRequest in itemRequestUI.requests)
                {
                    var index = itemScripts.IndexOf(itemRequest.requestedItem);
                    if (index>=0)toSyncList.Add((ushort)index);
                }
            }
            else
            {
                itemRequestUI.isCompleted = true;
            }
        }

        // Removes duplicates, so an item that appears in several open requests is sent only once.
        toSyncList = toSyncList.Distinct().ToList();
        RPC_SetRequestedItems(toSyncList.ToArray());
    }

    public void CheckShopItems()
    {
        if (!HasStateAuthority) return;

        var shop = GetComponentInChildren<ComputerStore>(true);
        foreach (var shopItem in shop.shopButtons)
        {
            // An empty required pref means the item is always unlocked.
            if (shopItem.requiredPrefToAppear != "" &&
                !WM.victoryManager.CheckIfRewardUnlocked(shopItem.requiredPrefToAppear))
            {
                shopItem.isLocked = true;
            }
            else
            {
                shopItem.isLocked = false;
            }
        }

        // Stock is loaded after the lock states have been set.
        shop.LoadAmountOfStock();
    }

    public void RestockItems()
    {
        var shop = GetComponentInChildren<ComputerStore>(true);
        shop.RestockItems();
    }

    /// <summary>
    /// Updates only the first button whose item name matches. The stock is saved even when no name
    /// matches.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_SetAmountOfStock(string itemName, int amount)
    {
        var shop = GetComponentInChildren<ComputerStore>(true);
        foreach (var shopItem in shop.shopButtons)
        {
            if (shopItem.assignedItem.itemName == itemName)
            {
                shopItem.amountInStock = amount;
                break;
            }
        }
        
        shop.SaveAmountOfStock();
    }
    
    [Rpc]
    public void RPC_SetRequestedItems(ushort[] list)
    {
        // Each item's scanner label is rebuilt from scratch. The category is picked by priority:
        // VIP, then upgrade, then golden card, then a name containing "money". A requested item
        // has "requested item" added to the end. For example, a requested golden card reads
        // "golden card requested item".
        HashSet<int> requestedIndexes =list.Select(x => (int)x).ToHashSet();

        for (int i = 0; i < itemScripts.Count; i++)
        {
            itemScripts[i].itemTypeForScanner = "";
            
            if (itemScripts[i].isVIPItem)
            {
                itemScripts[i].itemTypeForScanner = "vip item ";
            }
            else if (itemScripts[i].isItemUpgrade)
            {
                itemScripts[i].itemTypeForScanner = "upgrade item ";
            }
            else if (itemScripts[i].isGoldenCard)
            {
                itemScripts[i].itemTypeForScanner = "golden card ";
            }
            else if (itemScripts[i].itemName.ToLower().Contains("money"))
            {
                itemScripts[i].itemTypeForScanner = "money ";
            }
            
            if (requestedIndexes.Contains(i))
            {
                itemScripts[i].isRequested = true;
                itemScripts[i].itemTypeForScanner += "requested item";
            }
            else
            {
                itemScripts[i].isRequested = false;
            }
        }
        
        // This second pass must follow the first, because it reads the isRequested flags the first
        // pass sets. An electronically locked item counts as requested when the item it unlocks is
        // requested.
        for (int i = 0; i < itemScripts.Count; i++)
        {
            if (itemScripts[i].isElectronicallyLocked && itemScripts[i].unlockedItem !=null && itemScripts[i].unlockedItem.isRequested)
            {
                itemScripts[i].isRequested = true;
                itemScripts[i].itemTypeForScanner += "requested item";
            }
        }
    }
    
    [Rpc(sources: RpcSources.All, targets:RpcTargets.StateAuthority)]
    public void RPC_SetUsed(bool tru)
    {
        beingUsed = tru;
    }

    public void ActivatePage(int nr)
    {
        foreach (var o in pages)
        {
            o.SetActive(false);
        }

        // Every page is hidden first, so only one is ever active. An nr outside the list throws.
        pages[nr].SetActive(true);
    }

    public void PlayButtonSound()
    {
        // The integer Range excludes its upper bound, so r is always a valid clip index. The pitch
        // varies by up to 5% either way so repeated clicks sound different.
        int r = UnityEngine.Random.Range(0, buttonClips.Count);
        soundSource.pitch = UnityEngine.Random.Range(0.95f, 1.05f);
        soundSource.PlayOneShot(buttonClips[r]);
    }

    public void PlayMouseClick()
    {
        soundSource.pitch = UnityEngine.Random.Range(0.95f, 1.05f);
        soundSource.PlayOneShot(mouseClickClip, 0.75f);
    }

    public void PlaySpacebar()
    {
        soundSource.pitch = UnityEngine.Random.Range(0.95f, 1.05f);
        soundSource.PlayOneShot(spacebarClip);
    }
    
    
    
    /// <summary>
    /// Begins the exit. Update eases the camera back and calls EndExit after 0.6 seconds.
    /// forceDeactivate calls EndExit at once and skips the animation. Page 0 is restored for the
    /// next use.
    /// </summary>
    public void DeactivateComputer(bool forceDeactivate = false)
    {
        exitTimer = 0;
        exiting = true;
        computerActive = false;
        CursorLockManager.Instance.LockCursor(true);
        canvasRaycaster.enabled = false;
        controlsCanvas.SetActive(false);
        RPC_SetUsed(false);
        ActivatePage(0);
        UICursorManager.Instance.DeactivateUICursor();
        ActivateGamepadButtons(false);
        if (forceDeactivate) EndExit();
    }

    public void ActivateComputer()
    {
        // The local player is fetched once and cached; EndExit and Update rely on it being set
        // here.
        if (player == null)
        {
            player = WorldManager.Instance.localPlayer;
        }

        RPC_SetUsed(true);
        // Each session opens at anchor 1, which shows the stats and radar clickers.
        currentMoveTo = 1;
        player.DisablePlayer();
        player.DisableCanvas(true);
        ActivateGamepadButtons(true);
        UICursorManager.Instance.ActivateUICursor();
        canvasRaycaster.enabled = true;
        controlsCanvas.SetActive(true);

        if (requests.gameObject.activeInHierarchy)
        {
            requests.RefreshActiveCategory();
        }

        computerActive = true;
        playerCam = player.cameraTransform.transform;
        
        cameraObj.fieldOfView = WM.gameSettings.gameSettingsData.fieldOfView;
        // The camera starts from the player's own view so the easing in Update begins smoothly
        // from there.
        cameraObj.transform.position = playerCam.position;
        cameraObj.transform.rotation = playerCam.rotation;
        cameraObj.gameObject.SetActive(true);
        CheckClickers();
        playerStats.DisplayStats();
    }

    public void ChangeCurrentMoveTo(int nr)
    {
        currentMoveTo = nr;
        CheckClickers();
    }

    /// <summary>
    /// Needs player to have been set by an earlier ActivateComputer.
    /// </summary>
    public void EndExit()
    {
        exitTimer = 0;
        exiting = false;
        cameraObj.gameObject.SetActive(false);
        player.InteractDelay(.25f);
        player.EnablePlayer(true);
        player.DisableCanvas(false);
    }

    public void Optimization()
    {
        checkDistTimer += Time.deltaTime;
        // Runs roughly once per second. The main camera is searched for again whenever the cached
        // one is lost or inactive.
        if (checkDistTimer>1)
        {
            checkDistTimer = 0;
            if (activeCamera == null || !activeCamera.gameObject.activeInHierarchy)
            {
                activeCamera = GameObject.FindGameObjectWithTag("MainCamera");
            }

            if (activeCamera != null)
            {
                // More than 10 units away, the canvases are turned off and the fake screen is
                // shown; within range the reverse happens.
                if (Vector3.Distance(transform.position , activeCamera.transform.position) > 10)
                {
                    foreach (var canvas in allCanvases)
                    {
                        canvas.enabled = false;
                    }
                    fakeScreenObj.SetActive(true);
                }
                else
                {
                    foreach (var canvas in allCanvases)
                    {
                        canvas.enabled = true;
                    }
                    fakeScreenObj.SetActive(false);
                }
            }
            
        }
    }
    
    void Update()
    {
        if (WM == null) return;
        Optimization();
        
        // Retries once per second until the world is ready and all players have spawned, then runs
        // both checks a single time.
        if (tryLoad)
        {
            checkTimer += Time.deltaTime;
            if (checkTimer > 1f)
            {
                checkTimer = 0;
                if (WM.isReadyToPlay() && WM.allPlayersSpawned())
                {
                    CheckRequestedItems();
                    CheckShopItems();
                    tryLoad = false;
                }
            }
        }

        if (WM.fakeHour)
        {
            timeTxt.text = WM.hourToDisplay + ":00";
        }
        else
        {
            timeTxt.text = WM.enviro.Time.GetTimeString();
        }

        if (computerActive)
        {
            // Moves a fixed share of the remaining distance each frame. At 60 fps that is about
            // 0.083, so the camera approaches the anchor quickly and then slows as it gets close.
            cameraObj.transform.position = Vector3.Lerp(cameraObj.transform.position,
                screenMoveTo[currentMoveTo].position, Time.deltaTime * 5);
            cameraObj.transform.rotation = Quaternion.Lerp(cameraObj.transform.rotation,
                screenMoveTo[currentMoveTo].rotation, Time.deltaTime * 5);

            if (player.rewiredPlayer.GetButtonDown("Escape") || Input.GetKeyDown(KeyCode.Tab))
            {
                DeactivateComputer();
            }

            if (player.rewiredPlayer.GetButtonDown("Next camera"))
            {
                // Wraps around. With three anchors, Next goes from 2 to 0 and Prev goes from 0 to
                // 2.
                currentMoveTo++;
                if (currentMoveTo >= screenMoveTo.Count)
                {
                    currentMoveTo = 0;
                }
                CheckClickers();
            }
            
            if (player.rewiredPlayer.GetButtonDown("Prev camera"))
            {
                currentMoveTo--;
                if (currentMoveTo<0)
                {
                    currentMoveTo = screenMoveTo.Count-1;
                }
                CheckClickers();
            }

            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || player.rewiredPlayer.GetButtonDown("A Button"))
            {
                PlayMouseClick();
            }
        }

        if (exiting)
        {
            exitTimer += Time.deltaTime;
            // EndExit turns exiting off, but the easing below still runs for that last frame. The
            // factor of 10 makes the return twice as fast as the approach.
            if (exitTimer >= 0.6f)
            {
                EndExit();
            }
            cameraObj.transform.position = Vector3.Lerp(cameraObj.transform.position, playerCam.position, Time.deltaTime * 10);
            cameraObj.transform.rotation = Quaternion.Lerp(cameraObj.transform.rotation, playerCam.rotation, Time.deltaTime * 10);
        }
    }
}
