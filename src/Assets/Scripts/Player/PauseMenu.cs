/*
 * Drives the pause menu for the local player. RefreshSessionInfo fills in the session name,
 * region, player count, ping, quit wording and lobby button, then rebuilds one PausePlayerInfo row
 * per player by cloning playerInfoObj under its parent. While player.pauseActive is set, Update
 * polls every 2.5 unscaled seconds and rebuilds when the runner's active player count differs from
 * the number of spawned rows. Rows also call RefreshSessionInfo themselves when their player
 * disappears. ActivatePage shows one entry of pages at a time, and the quit and lobby actions hide
 * every page before acting.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using I2.Loc;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    public FPP_Player player;
    public List<GameObject> pages;
    public GameObject onlineObj, offlineObj, copyRoomNameButton;
    public TextMeshProUGUI pingTxt;
    public Image pingImg;
    public Color32 medPingColor, goodPingColor, badPingColor;
    public TextMeshProUGUI sessionNameTxt, regionTxt, limitTxt, gameModeTxt;

    public Button returnToLobbyButton;
    public Button quitGameButton;
    public PausePlayerInfo playerInfoObj;
    public List<PausePlayerInfo> spawnedPlayerInfos = new List<PausePlayerInfo>();
    public RefreshLayoutUI layoutRefresh;
    public TextMeshProUGUI quitDescTxt;
    public TextMeshProUGUI quitTxt;
    /// <summary>
    /// Accumulates unscaled seconds while paused; Update resets it each time it passes 2.5.
    /// </summary>
    float checkTimer;
    public AudioSource sfx;
    public AudioClip clickClip;
    public void GameModeText()
    {
        if (player.WM.gameModes.GetGameMode().showTextInMenu)
        {
            gameModeTxt.text = LocalizationManager.GetTranslation(player.WM.gameModes.GetGameMode().modeName);
            gameModeTxt.color = player.WM.gameModes.GetGameMode().modeTextColor;
        }
        else
            gameModeTxt.text = "";
    }
    public void ClearPlayerInfo()
    {
        // Destroys each spawned row and empties the list, so the next SpawnPlayerInfo starts from
        // zero and Update's count comparison stays meaningful.
        foreach (PausePlayerInfo ppi in spawnedPlayerInfos)
        {
            Destroy(ppi.gameObject);
        }
        spawnedPlayerInfos.Clear();
    }
    public void GetPingInfo()
    {
        // Single-player has no ping, so the ping label and color keep their previous values.
        if (player.Runner.IsSinglePlayer)
            return;
        float ping = NetworkManager.Instance.GetPing();
        pingTxt.text = ping.ToString("F0") + "ms";
        // 101 ms or more is bad, 51 to 100 is medium and below 51 is good. The text rounds with
        // F0, so 50.6 ms displays as "51ms" but still gets the good color.
        if (ping >= 101)
        {
            pingImg.color = badPingColor;
        }
        else if (ping >= 51)
        {
            pingImg.color = medPingColor;
        }
        else
        {
            pingImg.color = goodPingColor;
        }
    }

    public void OpenInviteOverlay()
    {
        SteamManager.Instance.ActivateLobbyInviteOverlay();
    }
    public void CopySessionName()
    {
        // RefreshSessionInfo shows the copy button only for open, non-single-player sessions, so
        // the label then holds the session name.
        GUIUtility.systemCopyBuffer = sessionNameTxt.text;
        PlayClick();
    }
    public void SpawnPlayerInfo()
    {
        if (player.Runner.IsSinglePlayer)
            return;

        // The local player comes first, then every object tagged OtherPlayer; rows are created in
        // this order.
        List<FPP_Player> thePlayers = new List<FPP_Player>();
        thePlayers.Add(player);
        GameObject[] otherPlayers =  GameObject.FindGameObjectsWithTag("OtherPlayer");
        foreach (var item in otherPlayers)
        {
            thePlayers.Add(item.GetComponent<FPP_Player>());
        }
        foreach (var item in thePlayers)
        {
            // Each row is a clone of the template under the same parent, with its scale copied,
            // then activated and tracked so ClearPlayerInfo can destroy it.
            PausePlayerInfo ppi = Instantiate(playerInfoObj, playerInfoObj.transform.parent);
            ppi.transform.localScale = playerInfoObj.transform.localScale;
            ppi.AssignPlayer(item);
            ppi.gameObject.SetActive(true);
            spawnedPlayerInfos.Add(ppi);
        }
    }
    public void CheckQuitButton()
    {
        // Quit is locked while a delivery drone exists in a save-on-quit world, or while items are
        // still loading. The first matching reason wins and sets the locked-state text.
        if (GameObject.FindGameObjectWithTag("DeliveryDrone") && WorldManager.Instance.saveOnQuit)
        {
            quitGameButton.interactable = false;
            quitGameButton.GetComponent<ButtonInformation>().textOnLocked = "cant quit during drone delivery";
            return;
        }
        if (WorldManager.Instance.loadingItemsCounter > 0)
        {
            quitGameButton.interactable = false;
            quitGameButton.GetComponent<ButtonInformation>().textOnLocked = "cant quit while items are loading";
            return;
        }
        quitGameButton.interactable = true;

    }
    public void RefreshSessionInfo()
    {
        // A closed session shows a translated label instead of its name.
        if (player.Runner.SessionInfo.IsOpen)
            sessionNameTxt.text = player.Runner.SessionInfo.Name;
        else
            sessionNameTxt.text = LocalizationManager.GetTranslation("closed session");
        onlineObj.SetActive(!player.Runner.IsSinglePlayer);
        offlineObj.SetActive(player.Runner.IsSinglePlayer);
        copyRoomNameButton.SetActive(player.Runner.SessionInfo.IsOpen && !player.Runner.IsSinglePlayer);
        // For example, 3 active players in a session of 4 shows the translated word followed by ":
        // 3/4".
        if(!player.Runner.IsSinglePlayer)
            limitTxt.text = LocalizationManager.GetTranslation("players") + ": " +player.Runner.ActivePlayers.Count().ToString() + "/" + player.Runner.SessionInfo.MaxPlayers.ToString();
        regionTxt.text = player.Runner.SessionInfo.Region;
        // The rows are cleared before spawning, so repeated refreshes never duplicate rows.
        ClearPlayerInfo();
        SpawnPlayerInfo();
        GetPingInfo();
        
        // A world without tutorialJobs counts as no tutorial.
        bool theTuto = player.WM.tutorialJobs != null && player.WM.tutorialJobs.tutorialActive;

        if (theTuto)
        {
            quitDescTxt.text = LocalizationManager.GetTranslation("are you sure quit tutorial");
        }
        else
        {
            if (player.WM.isMasterClient == false)
            {
                quitDescTxt.text = LocalizationManager.GetTranslation("are you sure to quit client");
            }
            else
            {
                quitDescTxt.text = LocalizationManager.GetTranslation("are you sure to quit");
            }
        }
        // A client always sees "save and quit", and the master client sees it only when saveOnQuit
        // is set. During a tutorial, plain "quit" is shown.
        if ((player.WM.saveOnQuit == true || !player.WM.isMasterClient) && !theTuto)
            quitTxt.text = LocalizationManager.GetTranslation("save and quit");
        else
            quitTxt.text = LocalizationManager.GetTranslation("quit");

        // The lobby button appears only for the shared-mode master client, online, in a
        // save-on-quit world.
        returnToLobbyButton.gameObject.SetActive(player.Runner.IsSharedModeMasterClient && !player.Runner.IsSinglePlayer && WorldManager.Instance.saveOnQuit);

        CheckQuitButton();
        GameModeText();
        // The layout is rebuilt last, once every text has its final length.
        layoutRefresh.RefreshImmediately();
    }
    public void ActivatePage(int nr)
    {
        foreach (var item in pages)
        {
            item.SetActive(false);
        }
        // A negative number hides every page; any other value must be a valid index into pages.
        if(nr >= 0)
            pages[nr].SetActive(true);
    }
    public void QuitClick()
    {
        // Saving is requested before the quit call.
        ActivatePage(-1);
        player.SaveOnQuit();
        player.QuitGame();
        PlayClick();
    }
    public void ReturnToLobby()
    {
        ActivatePage(-1);
        PlayClick();
        WorldManager.Instance.RPC_TriggerLoad("Lobby", true);
    }
    public void PlayClick()
    {
        sfx.PlayOneShot(clickClip);
    }
    /// <summary>
    /// From a subpage, this goes back to page 0. From page 0, or when forceClose is true, it closes
    /// the pause menu through the player.
    /// </summary>
    public void ReturnOrCloseMenu(bool forceClose = false)
    {
        if (forceClose)
        {
            player.DisablePauseMenu();
            return;
        }
        if (!pages[0].activeInHierarchy)
        {
            ActivatePage(0);
            return;
        }
        else
        {
            player.DisablePauseMenu();
        }
    }
    private void Update()
    {
        // Unscaled time keeps the poll ticking even if timeScale is zero while paused.
        if (player.pauseActive)
        {
            checkTimer += Time.unscaledDeltaTime;
            if(checkTimer > 2.5f)
            {
                checkTimer = 0;
                // For example, 3 rows with 4 active players triggers a full rebuild.
                if (player.Runner.ActivePlayers.Count() != spawnedPlayerInfos.Count)
                {
                    RefreshSessionInfo();
                }
            }
        }
    }
}
