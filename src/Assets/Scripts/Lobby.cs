/*
 * Runs the pre-game lobby for a Fusion shared-mode session backed by a Steam lobby. On Spawned
 * each client spawns its own lobby player, and the master client applies the saved public or
 * private setting. Lobby players register through AddOrRemovePlayer, which only the state
 * authority applies. That keeps the players list, the networked spawnedPlayers count and the Steam
 * "playerCount" data in step, and it rebuilds the kick buttons. Starting a game goes through
 * RPC_TriggerLoad, the LoadGame coroutine, which waits for every player to be ready, and
 * RPC_FinishLoad on every client. OnDestroy shuts the connection down unless a scene load is in
 * progress.
 */
using Fusion;
using I2.Loc;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Lobby : NetworkBehaviour
{
    public List<NetworkObject> players;
    public NetworkObject lobbyPlayer;
    public List<Transform> playerSpawns;
    /// <summary>
    /// Also used by SpawnPlayer as the index of the next spawn point.
    /// </summary>
    [Networked] public int spawnedPlayers { get; set; }
    public AudioSource sfx;
    public AudioClip clickClip;
    public GameObject mainCanvas;
    public GameObject camera;
    public GameObject masterClientUI;
    public GameObject clientUI;
    public GameObject loadingUI;
    public GameObject infoUI;
    public GameObject startingGameUI;
    public RefreshLayoutUI refreshLayout;
    public TextMeshProUGUI roomNameTxt;
    public TextMeshProUGUI publicPrivateTxt;
    public Button publicPrivateButton;
    public TextMeshProUGUI publicPrivateButtonTxt;
    public Color32 publicColor;
    public Color32 privateColor;
    public LobbyKickButton kickButton;
    public List<LobbyKickButton> kickButtonsList;

    public AudioSource musicSource;
    public List<AudioClip> randomMusic;

    public LoadManager loadManager;

    public bool loadingScene;
    public bool publicSession;
    /// <summary>
    /// Set for one second after a visibility toggle; Update keeps the toggle button disabled while
    /// it is true.
    /// </summary>
    private bool delayChangePrivate = false;
    private float delayPrivateTimer = 0;
    public bool isMasterClient;

    /// <summary>
    /// Set in Awake, so a newer Lobby replaces the reference and nothing checks for an existing
    /// one.
    /// </summary>
    private static Lobby _instance;

    void Awake()
    {
        _instance = this;
    }

    public static Lobby Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Start()
    {
        CursorLockManager.Instance.LockCursor(false);
        // Volume starts at zero and Update raises it by one unit per second, giving roughly a
        // one-second fade-in.
        AudioListener.volume = 0;
        musicSource.clip = randomMusic[UnityEngine.Random.Range(0, randomMusic.Count)];
        musicSource.Play();
    }

    public override void Spawned()
    {
        if (Runner.IsSharedModeMasterClient)
        {
            // Any non-zero saved value means public; a missing key reads as 0, so the default is
            // friends-only.
            int publicVisibility = PlayerPrefs.GetInt("PublicRoom");
            bool visible = false;
            if(publicVisibility != 0)
            {
                visible = true;
            }

            SetRoomVisibility(visible);
            Runner.SessionInfo.IsOpen = true;
        }

        loadingUI.SetActive(false);
        infoUI.SetActive(true);

        SpawnPlayer();
        RefreshUI();

        // Cached so OnDestroy and later checks can tell whether this client hosted, without asking
        // the runner again.
        isMasterClient = Runner.IsSharedModeMasterClient;
    }

    public void InviteFriendsOverlay()
    {
        SteamManager.Instance.ActivateLobbyInviteOverlay();
    }

    public void CopySessionName()
    {
        GUIUtility.systemCopyBuffer = Runner.SessionInfo.Name;
    }

    public void PlayClick()
    {
        sfx.PlayOneShot(clickClip);
    }

    public void ToggleRoomVisibility()
    {
        // Flips the current state, saves it through SetRoomVisibility and redraws the labels; the
        // one-second lockout starts here.
        SetRoomVisibility(!publicSession);
        RefreshUI();

        delayChangePrivate = true;
        delayPrivateTimer = 1;
    }

    public void SetRoomVisibility(bool visible)
    {
        publicSession = visible;
        // The lobby is made joinable whichever way visibility goes; only the lobby type differs,
        // public or friends-only.
        SteamMatchmaking.SetLobbyJoinable(new Steamworks.CSteamID(SteamManager.Instance.current_lobbyID), true);

        if (visible)
        {
            if (SteamManager.Initialized)
            {
                SteamMatchmaking.SetLobbyType(new Steamworks.CSteamID(SteamManager.Instance.current_lobbyID), Steamworks.ELobbyType.k_ELobbyTypePublic);
            }

            PlayerPrefs.SetInt("PublicRoom", 1);
        }
        else
        {
            if (SteamManager.Initialized)
            {
                SteamMatchmaking.SetLobbyType(new Steamworks.CSteamID(SteamManager.Instance.current_lobbyID), Steamworks.ELobbyType.k_ELobbyTypeFriendsOnly);
            }

            PlayerPrefs.SetInt("PublicRoom", 0);
        }
    }

    /// <summary>
    /// Sent by the state authority to every client. Each client compares the nickname with its own
    /// Steam persona name, and only the matching client records a reason, hides the UI and shuts
    /// down. Without Steam no client matches, and any exception is ignored.
    /// </summary>
    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_KickPlayer(string nickname)
    {
        try
        {
            if (SteamManager.Initialized)
            {
                string playerNickname = SteamFriends.GetPersonaName();
                if (nickname == playerNickname)
                {
                    NetworkManager.Instance.overwriteReason = "Kicked out";
                    HideUI();
                    NetworkManager.Instance.Shutdown();
                }
            }
        }
        catch { }
    }

    void Update()
    {
        // The fade-in stops while a scene is loading, so the load can manage volume itself.
        if (AudioListener.volume < 1 && !loadingScene)
        {
            AudioListener.volume = Mathf.MoveTowards(AudioListener.volume, 1, Time.deltaTime);
        }

        if (!Object || !Object.IsValid)
            return;

        // Only the state authority runs the countdown that re-enables the public/private button.
        if (Object.HasStateAuthority)
        {
            if (delayChangePrivate)
            {
                delayPrivateTimer -= Time.deltaTime;

                if (delayPrivateTimer <= 0)
                {
                    delayChangePrivate = false;
                }
            }

            publicPrivateButton.interactable = !delayChangePrivate;
        }
    }

    public void RefreshUI()
    {
        // Master and client panels are mutually exclusive, chosen from the runner's current master
        // status.
        masterClientUI.SetActive(Runner.IsSharedModeMasterClient);
        clientUI.SetActive(!Runner.IsSharedModeMasterClient);

        roomNameTxt.text = Runner.SessionInfo.Name;

        publicPrivateTxt.gameObject.SetActive(Object.HasStateAuthority);
        if (Object.HasStateAuthority)
        {
            //Refresh kick buttons
            if (kickButtonsList.Count > 0)
            {
                foreach (LobbyKickButton button in kickButtonsList)
                {
                    if (button != null)
                    {
                        Destroy(button.gameObject);
                    }
                }
                kickButtonsList.Clear();
            }

            foreach (NetworkObject player in players)
            {
                // The local player's own LobbyPlayer has state authority here, so it gets no kick
                // button; every other player gets one.
                if (!player.HasStateAuthority)
                {
                    LobbyKickButton newKickButton = Instantiate(kickButton, kickButton.transform.parent);
                    newKickButton.transform.localScale = Vector3.one;
                    newKickButton.AssignPlayer(player.GetComponent<LobbyPlayer>().nickname);
                    newKickButton.gameObject.SetActive(true);
                    // Each new button goes to sibling index 1, so buttons made later sit above
                    // earlier ones.
                    newKickButton.transform.SetSiblingIndex(1);

                    kickButtonsList.Add(newKickButton);
                }
            }

            if (publicSession)
            {
                publicPrivateTxt.text = "[" + LocalizationManager.GetTranslation("public session") + "]";
                publicPrivateTxt.color = publicColor;
                publicPrivateButtonTxt.text = LocalizationManager.GetTranslation("set as private");
            }
            else
            {
                publicPrivateTxt.text = "[" + LocalizationManager.GetTranslation("private session") + "]";
                publicPrivateTxt.color = privateColor;
                publicPrivateButtonTxt.text = LocalizationManager.GetTranslation("set as public");
            }
        }

        refreshLayout.RefreshImmediately();
    }

    public void PlayGame()
    {
        RPC_TriggerLoad();
    }

    /// <summary>
    /// Runs on every client: hides the lobby panels and sets loadingScene, which LobbyPlayer.Update
    /// watches to set isReadyToLoad.
    /// </summary>
    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_TriggerLoad()
    {
        loadingUI.SetActive(false);
        infoUI.SetActive(false);
        startingGameUI.SetActive(true);
        clientUI.SetActive(false);
        masterClientUI.SetActive(false);

        loadingScene = true;
        CursorLockManager.Instance.LockCursor(true);

        if (Object.HasStateAuthority)
        {
            // Closes the session and turns the Steam lobby private and unjoinable so nobody joins
            // during loading.
            Runner.SessionInfo.IsOpen = false;

            if (SteamManager.Initialized)
            {
                SteamMatchmaking.SetLobbyType(new Steamworks.CSteamID(SteamManager.Instance.current_lobbyID), Steamworks.ELobbyType.k_ELobbyTypePrivate);
                SteamMatchmaking.SetLobbyJoinable(new Steamworks.CSteamID(SteamManager.Instance.current_lobbyID), false);
            }

            StartCoroutine(LoadGame());
        }
    }

    //Wait until all players are ready to play
    public IEnumerator LoadGame()
    {
        // The one-second wait gives clients time to receive the RPC and flag isReadyToLoad.
        yield return new WaitForSeconds(1);

        bool readyToLoad = false;
        while (!readyToLoad)
        {
            bool everyoneReady = true;
            foreach (NetworkObject playerObj in players)
            {
                LobbyPlayer player = playerObj.GetComponent<LobbyPlayer>();
                // A missing LobbyPlayer component counts as not ready, so one bad entry blocks
                // loading until it is removed.
                if (player == null || !player.isReady || !player.isReadyToLoad)
                {
                    everyoneReady = false;
                    break;
                }
            }

            // An empty players list never counts as ready, so the coroutine keeps polling every
            // frame.
            if (everyoneReady && players.Count > 0)
            {
                readyToLoad = true;
                break;
            }

            yield return null;
        }

        RPC_FinishLoad();
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_FinishLoad()
    {
        //Hide lobby
        mainCanvas.SetActive(false);
        camera.gameObject.SetActive(false);

        //Finally, start the game!
        LoadManager newLoadManager = Instantiate(loadManager);
        // Every client creates its own LoadManager and loads the "PlayerHideout" scene.
        newLoadManager.TriggerLoad("PlayerHideout", false);
    }

    private void OnDestroy()
    {
        //If leaving the actual session to go back to main menu, hide UI and shut down the connection
        if (NetworkManager.Instance && !loadingScene)
        {
            //If left by mistake, give a reason for the dissconection
            if (!isMasterClient)
            {
                NetworkManager.Instance.overwriteReason = "Host left";
            }

            HideUI();
            NetworkManager.Instance.Shutdown();
        }
    }

    public void HideUI()
    {
        // Enables the camera brightness filter and hides the lobby canvas before the connection
        // shuts down.
        camera.GetComponent<CameraFilterPack_Colors_Brightness>().enabled = true;
        mainCanvas.SetActive(false);
    }

    public void Quit()
    {
        //Close the lobby if master client
        if (Runner.IsSharedModeMasterClient)
        {
            if (SteamManager.Initialized)
            {
                SteamMatchmaking.SetLobbyJoinable(new Steamworks.CSteamID(SteamManager.Instance.current_lobbyID), false);
            }

            // Destroying the lobby runs OnDestroy, which hides the UI and shuts down;
            // isMasterClient is true here, so no "Host left" reason is set.
            Destroy(gameObject);
        }
        else
        {
            HideUI();
            NetworkManager.Instance.Shutdown();
        }
    }

    public void SpawnPlayer()
    {
        int playerIndex = spawnedPlayers;
        // The index is the current count, so with two players already registered the third uses
        // playerSpawns[2]; the list needs more entries than the session's player count.
        Runner.Spawn(lobbyPlayer, playerSpawns[playerIndex].transform.position, playerSpawns[playerIndex].transform.rotation);
    }

    public void AddOrRemovePlayer(NetworkObject playerObj, bool add)
    {
        //Only state authority can change this
        if (Object.HasStateAuthority)
        {
            if(add)
            {
                if (!players.Contains(playerObj))
                {
                    players.Add(playerObj);
                }
            }
            else
            {
                if (players.Contains(playerObj))
                {
                    players.Remove(playerObj);
                }
            }

            // Walks backwards so RemoveAt does not shift entries that are still to be checked;
            // destroyed objects compare as false and are purged.
            for (int i = players.Count - 1; i >= 0; i--)
            {
                if (!players[i])
                {
                    players.RemoveAt(i);
                }
            }

            RefreshUI();
            SetPlayerCount();
        }
    }

    public void SetPlayerCount()
    {
        spawnedPlayers = players.Count;

        if (SteamManager.Initialized)
        {
            // Written as "count/max", for example "3/4" with three players in a four-player
            // session.
            SteamMatchmaking.SetLobbyData(new Steamworks.CSteamID(SteamManager.Instance.current_lobbyID), "playerCount", players.Count + "/" + Runner.SessionInfo.MaxPlayers);
        }
    }
}
