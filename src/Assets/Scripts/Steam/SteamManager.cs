/*
 * Keeps a single persistent object that initializes the Steam API, pumps its callbacks every frame
 * and shuts it down when destroyed. It also manages the lobby used to invite friends into a
 * network session. A host's lobby is tagged with the host ID, version, game mode, room name and
 * region. Accepting an invite joins that lobby, stores its room name in joinSessionAfterLoadedMenu
 * and sets the join flag. Then it either reloads scene 1 or shuts the network down. Initialized is
 * the static check the other Steam code makes before calling Steam.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SteamManager : MonoBehaviour
{
    static SteamManager _instance;
    bool initialized;

    public ulong current_lobbyID;
    public bool joinSessionAfterLoadMenu;
    public string joinSessionAfterLoadedMenu = "";

    Callback<LobbyCreated_t> lobbyCreated;
    Callback<GameLobbyJoinRequested_t> lobbyJoinRequested;
    CallResult<LobbyEnter_t> lobbyEntered;

    public static SteamManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public static bool Initialized
    {
        get
        {
            return _instance != null && _instance.initialized;
        }
    }

    void Awake()
    {
        // Any later copy, such as one from a reloaded scene, destroys itself and keeps the first
        // instance.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);

        // If Init fails, no callbacks are registered and Update never pumps, so every Steam
        // feature stays off.
        initialized = SteamAPI.Init();
        if (!initialized)
        {
            Debug.LogError("SteamAPI.Init() failed. Steam must be running to play this game.");
            return;
        }

        lobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
        lobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnLobbyJoinRequested);
        lobbyEntered = CallResult<LobbyEnter_t>.Create(OnLobbyEntered);
    }

    void Update()
    {
        if (initialized)
        {
            // Callbacks and call results are delivered only from inside this call.
            SteamAPI.RunCallbacks();
        }
    }

    void OnDestroy()
    {
        // A destroyed duplicate must not clear the instance or shut Steam down.
        if (_instance != this) return;

        _instance = null;
        if (initialized)
        {
            SteamAPI.Shutdown();
        }
    }

    //Host: fill the lobby so friends and the lobby browser can find the session
    void OnLobbyCreated(LobbyCreated_t callback)
    {
        if (callback.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogError("Could not create steam lobby: " + callback.m_eResult);
            return;
        }

        current_lobbyID = callback.m_ulSteamIDLobby;
        CSteamID lobby = new CSteamID(current_lobbyID);

        SteamMatchmaking.SetLobbyData(lobby, "hostSteamID", SteamUser.GetSteamID().m_SteamID.ToString());
        SteamMatchmaking.SetLobbyData(lobby, "version", Application.version);
        // The game mode saved in ES3, or 0 if none is saved.
        SteamMatchmaking.SetLobbyData(lobby, "gameMode", ES3.Load<int>("GameMode", 0).ToString());

        if (NetworkManager.Instance != null && NetworkManager.Instance.runner != null)
        {
            string roomName = NetworkManager.Instance.runner.SessionInfo.Name;
            SteamMatchmaking.SetLobbyData(lobby, "roomName", roomName);
            // The region is the part after the first '-', so "abc-eu" gives "eu". A name without
            // '-' gives IndexOf -1 and the whole name.
            SteamMatchmaking.SetLobbyData(lobby, "region", roomName.Substring(roomName.IndexOf('-') + 1));
        }
    }

    //Invite accepted in the steam overlay
    void OnLobbyJoinRequested(GameLobbyJoinRequested_t callback)
    {
        lobbyEntered.Set(SteamMatchmaking.JoinLobby(callback.m_steamIDLobby));
    }

    //Joined a friend's lobby: go to the menu, which joins the session
    void OnLobbyEntered(LobbyEnter_t callback, bool bIOFailure)
    {
        // The response field is a uint, so the enum is cast before comparing.
        if (bIOFailure || callback.m_EChatRoomEnterResponse != (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess)
        {
            Debug.LogError("Could not join steam lobby");
            return;
        }

        current_lobbyID = callback.m_ulSteamIDLobby;
        joinSessionAfterLoadedMenu = SteamMatchmaking.GetLobbyData(new CSteamID(current_lobbyID), "roomName");
        joinSessionAfterLoadMenu = true;

        // Scene 1 is reloaded if it is already active. Elsewhere the network runner is shut down,
        // while the stored room name and flag stay set for the menu.
        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            SceneManager.LoadScene(1);
        }
        else if (NetworkManager.Instance)
        {
            NetworkManager.Instance.Shutdown();
        }
    }

    public void LeaveLobby()
    {
        joinSessionAfterLoadMenu = false;
        joinSessionAfterLoadedMenu = "";

        // A zero ID means no lobby is recorded, so there is nothing to leave.
        if (current_lobbyID != 0)
        {
            SteamMatchmaking.LeaveLobby(new CSteamID(current_lobbyID));
            current_lobbyID = 0;
        }
    }

    public void ActivateLobbyInviteOverlay()
    {
        if (!initialized) return;

        SteamFriends.ActivateGameOverlayInviteDialog(new CSteamID(current_lobbyID));
    }
}
