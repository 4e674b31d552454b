/*
 * Handles the local player's view after death. Four seconds after Start, Update either resurrects
 * the player (tutorial job or respawn rules) or lists the living remote players and orbits the
 * camera around a random one. While spectating, it picks a new target when the current one
 * disappears or dies, and the change-camera button cycles through players. When nobody is left to
 * watch, it puts the lobby camera at the last recorded camera pose and calls GameOver.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SpectateManager : MonoBehaviour
{
    WorldManager worldManager;
    public RagdollBody myBody;
    public CameraOrbit camOrbit;
    public Camera cam;
    public List<FPP_Player> playersInGame;
    public int currentSpectatingIndex = 0;
    public GameObject spectateCanvas;
    public CanvasGroup canvasGroup;
    public GameObject mainSpectateInfo;
    public GameObject nicknameObjUI;
    public TextMeshProUGUI nicknameUI;
    /// <summary>
    /// Last camera pose, recorded each frame while the orbit has a target. It places the lobby
    /// camera on game over.
    /// </summary>
    Vector3 positionBeforeDeath;
    Quaternion rotationBeforeDeath;

    bool spectateDelay;
    float spectateDelayTimer;
    public bool spectating;
    float checkPlayersTimer;
    bool checkedListeners;
    Rewired.Player rewiredPlayer;

    void Start()
    {
        worldManager = WorldManager.Instance;
        spectateDelay = true;

        rewiredPlayer = Rewired.ReInput.players.GetPlayer(0);
    }

    /// <summary>
    /// An override body, if given, replaces myBody before the orbit targets its follow point. The
    /// spectate canvas is hidden.
    /// </summary>
    public void SpectateMyBody(RagdollBody bodyOverwrite = null)
    {
        if (bodyOverwrite != null)
        {
            myBody = bodyOverwrite;
        }

        if (myBody != null)
        {
            camOrbit.SetTarget(myBody.cameraFollow.gameObject);
        }

        spectateCanvas.SetActive(false);
    }

    public void ShowNickname()
    {
        nicknameUI.text = playersInGame[currentSpectatingIndex].nickname;
        nicknameObjUI.GetComponent<RefreshLayoutUI>().Refresh();
    }

    /// <summary>
    /// Rebuilds the list from the world's players, skipping null entries, the local player and
    /// anyone dead.
    /// </summary>
    public void GetPlayers()
    {
        if (playersInGame.Count > 0)
        {
            playersInGame.Clear();
        }

        foreach (var item in worldManager.allPlayers)
        {
            if (item != null)
            {
                if (item.GetComponent<FPP_Player>() != worldManager.localPlayer)
                {
                    if (!item.GetComponent<FPP_Player>().isDead)
                    {
                        playersInGame.Add(item.GetComponent<FPP_Player>());
                    }
                }
            }
        }
    }

    public void Refresh()
    {
        GetPlayers();
        SpectateRandomPlayer();
    }

    /// <summary>
    /// Wraps to 0 past the end; with three players, index 2 goes to 0.
    /// </summary>
    public void SpectateNextPlayer()
    {
        currentSpectatingIndex++;
        if (currentSpectatingIndex >= playersInGame.Count)
        {
            currentSpectatingIndex = 0;
        }
        Spectate();
    }

    /// <summary>
    /// The integer Random.Range excludes the maximum, so the index falls in 0..Count-1. With an
    /// empty list it is 0, and Spectate takes the game-over path.
    /// </summary>
    public void SpectateRandomPlayer()
    {
        currentSpectatingIndex = Random.Range(0, playersInGame.Count);
        Spectate();
    }

    /// <summary>
    /// With nobody to watch, spectating stops, this object is deactivated, and the lobby camera
    /// takes the last recorded pose before GameOver runs.
    /// </summary>
    public void Spectate()
    {
        spectateCanvas.SetActive(true);

        if (playersInGame.Count > 0)
        {
            camOrbit.SetTarget(playersInGame[currentSpectatingIndex].TPP_ToFollowByCam.gameObject);
            ShowNickname();
            spectating = true;
        }
        else
        {
            spectating = false;
            this.gameObject.SetActive(false);
            worldManager.lobbyCamera.transform.position = positionBeforeDeath;
            worldManager.lobbyCamera.transform.rotation = rotationBeforeDeath;
            worldManager.GameOver();
        }
    }

    private void Update()
    {
        // During scene loading or the summary, the spectate camera is off, and checkedListeners
        // makes the audio listener check run only once.
        if (worldManager.loadingScene || worldManager.summaryActive)
        {
            cam.gameObject.SetActive(false);
            if (!checkedListeners)
            {
                worldManager.CheckAudioListener(false);
                checkedListeners = true;
            }
            return;
        }

        // Canvas visibility is set before the allDeadFailure return, so hiding it during pause
        // still applies then.
        if (worldManager.localPlayer.pauseActive)
        {
            canvasGroup.alpha = 0f;
        }
        else
        {
            canvasGroup.alpha = 1f;
        }

        if (worldManager.allDeadFailure)
        {
            return;
        }

        if (worldManager.localPlayer.pauseActive || worldManager.localPlayer.chatActive)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        // Recording stops once the target is lost, so the saved pose stays the last valid view.
        if (camOrbit.target != null)
        {
            positionBeforeDeath = cam.transform.position;
            rotationBeforeDeath = cam.transform.rotation;
        }

        // After more than four seconds, a tutorial job with respawnOnDeath resurrects the player
        // with true. Otherwise the player respawns if allowed and the quota hasn't failed, and in
        // any other case spectating starts.
        if (spectateDelay)
        {
            spectateDelayTimer += Time.deltaTime;
            if (spectateDelayTimer > 4f)
            {
                spectateDelay = false;

                if (worldManager.tutorialJobs != null)
                {
                    if (worldManager.tutorialJobs.tutorialActive && worldManager.tutorialJobs.tutorialJobs[worldManager.tutorialJobs.currentActiveJob].respawnOnDeath)
                    {
                        worldManager.localPlayer.RPC_RessurectPlayer(true);
                        return;
                    }
                }

                if (worldManager.respawnPlayerAfterDeath && !worldManager.quotaFailed)
                {
                    worldManager.localPlayer.RPC_RessurectPlayer();
                }
                else
                {
                    GetPlayers();
                    SpectateRandomPlayer();
                }
            }
        }
        else if (spectating)
        {
            // A lost or dead target triggers a rebuild and a new pick, which ends in game over
            // when the list is empty.
            if (camOrbit.target == null || playersInGame[currentSpectatingIndex].gameObject == null || playersInGame[currentSpectatingIndex].isDead)
            {
                GetPlayers();
                SpectateRandomPlayer();
                return;
            }

            if (rewiredPlayer.GetButtonDown("change camera"))
            {
                // Cycling needs at least two players, because with one it would return to the same
                // index.
                if (playersInGame.Count > 1)
                {
                    SpectateNextPlayer();
                }
            }
        }
    }
}
