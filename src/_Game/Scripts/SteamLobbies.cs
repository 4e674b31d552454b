/*
 * Lists Steam matchmaking lobbies for the main menu. RefreshLobbyList clears the cache and the
 * buttons, sets count, region, version and worldwide filters, and requests the list.
 * OnLobbyMatchList stores the returned IDs and asks for each lobby's data, and OnLobbyDataUpdated
 * builds or updates one button per lobby, with lobbies hosted by friends sorted first. Refresh is
 * disabled for one second after each request, and a positive refreshInterval enables polling.
 */
using System.Collections.Generic;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class SteamLobbies : MonoBehaviour
{
    public MainMenu menu;

    [Header("Search Settings")]
    public int maxResults = 50;
    public float refreshInterval = 0.0f; // 0 = no auto-refresh, set >0 for polling

    [Header("Filters (optional)")]
    public string requiredPhotonRegion = "";
    public string requiredGameVersion = "";

    // Cached lobby IDs
    public readonly List<CSteamID> Lobbies = new List<CSteamID>();

    private Callback<LobbyMatchList_t> lobbyMatchList;
    private Callback<LobbyDataUpdate_t> lobbyDataUpdate;

    public LobbyButton lobbyButton;
    /// <summary>
    /// Maps each lobby ID to its spawned button, so repeated data updates reuse the button instead
    /// of adding another.
    /// </summary>
    Dictionary<CSteamID, LobbyButton> lobbyUI = new Dictionary<CSteamID, LobbyButton>();
    public TextMeshProUGUI lobbiesTxt;
    public Button refreshButton;
    bool refreshDelay;
    float refreshDelayTimer;
    float refreshTimer;

    /// <summary>
    /// Nothing is set up unless Steam is initialized. The filters come from the menu's preferred
    /// region and the app version, so only lobbies with matching "region" and "version" data are
    /// listed.
    /// </summary>
    void OnEnable()
    {
        if (!SteamManager.Initialized) return;

        requiredPhotonRegion = menu.preferredRegion;
        requiredGameVersion = Application.version;

        // Setup callbacks for lobby results
        lobbyMatchList = Callback<LobbyMatchList_t>.Create(OnLobbyMatchList);
        lobbyDataUpdate = Callback<LobbyDataUpdate_t>.Create(OnLobbyDataUpdated);

        RefreshLobbyList();
    }

    private void OnDisable()
    {
        Lobbies.Clear();
    }

    /// <summary>
    /// The refresh button stays disabled until the one-second delay runs out. Polling then runs
    /// only when refreshInterval is positive, resetting refreshTimer after each request.
    /// </summary>
    void Update()
    {
        refreshButton.interactable = !refreshDelay;
        if (refreshDelay)
        {
            refreshDelayTimer -= Time.deltaTime;
            if (refreshDelayTimer <= 0f)
            {
                refreshDelay = false;
            }
        }

        if (refreshInterval <= 0f) return;

        refreshTimer -= Time.deltaTime;
        if (refreshTimer <= 0f)
        {
            RefreshLobbyList();
            refreshTimer = refreshInterval;
        }
    }

    /// <summary>
    /// Request the lobby list from Steam with optional filters
    /// </summary>
    public void RefreshLobbyList()
    {
        // The header shows the region in upper case, so "eu" becomes "[EU]".
        lobbiesTxt.text = LocalizationManager.GetTranslation("game lobbies") + " [" + requiredPhotonRegion.ToUpper() + "]";

        // Clear cached lobbies
        Lobbies.Clear();

        // destroy lobby buttons
        foreach (var item in lobbyUI)
        {
            Destroy(item.Value.gameObject);
        }
        lobbyUI.Clear();

        // Max results
        SteamMatchmaking.AddRequestLobbyListResultCountFilter(maxResults);

        // Optional custom filters
        if (!string.IsNullOrEmpty(requiredPhotonRegion))
            SteamMatchmaking.AddRequestLobbyListStringFilter("region", requiredPhotonRegion, ELobbyComparison.k_ELobbyComparisonEqual);

        if (!string.IsNullOrEmpty(requiredGameVersion))
            SteamMatchmaking.AddRequestLobbyListStringFilter("version", requiredGameVersion, ELobbyComparison.k_ELobbyComparisonEqual);

        // Filter by distance (world-wide)
        SteamMatchmaking.AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter.k_ELobbyDistanceFilterWorldwide);

        // Request lobby list
        SteamMatchmaking.RequestLobbyList();

        refreshDelay = true;
        refreshDelayTimer = 1f;
    }

    /// <summary>
    /// Callback when lobby list results arrive
    /// </summary>
    private void OnLobbyMatchList(LobbyMatchList_t callback)
    {
        // The cache and the buttons are cleared again, so the button set follows only this result.
        // The null check skips buttons that are already destroyed.
        Lobbies.Clear();
        foreach (KeyValuePair<CSteamID, LobbyButton> lobby in lobbyUI)
        {
            if (lobby.Value != null)
            {
                Destroy(lobby.Value.gameObject);
            }
        }
        lobbyUI.Clear();

        // GetLobbyByIndex is valid for indices below m_nLobbiesMatching of the latest result.
        for (int i = 0; i < callback.m_nLobbiesMatching; i++)
        {
            CSteamID lobbyId = SteamMatchmaking.GetLobbyByIndex(i);
            Lobbies.Add(lobbyId);

            // Request lobby data to get names, tags, etc.
            SteamMatchmaking.RequestLobbyData(lobbyId);
        }

        Debug.Log($"[SteamLobbyBrowser] Found {Lobbies.Count} lobbies");
    }

    /// <summary>
    /// Sorts lobbies so that friend-room buttons always appear first.
    /// </summary>
    public void SortLobbyUI()
    {
        // Sibling indices are set in two passes, friends first. With two friend lobbies and three
        // others, the friends take indices 0 and 1 and the rest take 2 to 4; dictionary order
        // decides the order within each group.
        int index = 0;

        // First pass: friend rooms
        foreach (KeyValuePair<CSteamID, LobbyButton> button in lobbyUI)
        {
            if (button.Value.friendRoom)
            {
                button.Value.transform.SetSiblingIndex(index++);
            }
        }

        // Second pass: non-friend rooms
        foreach (KeyValuePair<CSteamID, LobbyButton> button in lobbyUI)
        {
            if (!button.Value.friendRoom)
            {
                button.Value.transform.SetSiblingIndex(index++);
            }
        }
    }

    private void OnLobbyDataUpdated(LobbyDataUpdate_t callback)
    {
        CSteamID updatedLobby = new CSteamID(callback.m_ulSteamIDLobby);

        // Ignored when there is no template button or the lobby isn't in the current list.
        if (lobbyButton == null) return;
        if (!Lobbies.Contains(updatedLobby)) return;

        string roomName = SteamMatchmaking.GetLobbyData(updatedLobby, "roomName");
        string roomRegion = SteamMatchmaking.GetLobbyData(updatedLobby, "region");
        string gamemode = SteamMatchmaking.GetLobbyData(updatedLobby, "gameMode");
        string playerCount = SteamMatchmaking.GetLobbyData(updatedLobby, "playerCount");

        ulong hostSteamIDu;
        // A lobby whose hostSteamID doesn't parse as an unsigned number gets no button.
        if (!ulong.TryParse(SteamMatchmaking.GetLobbyData(updatedLobby, "hostSteamID"), out hostSteamIDu))
        {
            return;
        }

        // Friend status comes from the local user's relationship with the host.
        bool friendRoom = SteamFriends.GetFriendRelationship(new CSteamID(hostSteamIDu)) == EFriendRelationship.k_EFriendRelationshipFriend;

        if (lobbyUI.TryGetValue(updatedLobby, out LobbyButton button))
        {
            button.AssignData(roomName, roomRegion, playerCount, gamemode, friendRoom);
        }
        else
        {
            // A new button copies the template under the same parent, with its scale set to one.
            // It is then shown, and each addition triggers a re-sort.
            LobbyButton instance = Instantiate(lobbyButton, lobbyButton.transform.parent);
            instance.transform.localScale = Vector3.one;
            instance.AssignData(roomName, roomRegion, playerCount, gamemode, friendRoom);
            instance.gameObject.SetActive(true);

            lobbyUI.Add(updatedLobby, instance);
            SortLobbyUI();
        }
    }
}
