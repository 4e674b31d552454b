/*
 * Plays the one-time hideout intro cutscene for a host alone in the session. Start is a coroutine
 * that waits until the world and local player are ready. If the intro is not saved as complete, no
 * tutorial is active and settings allow it, Start records completion, hides and moves the player
 * and starts the camera animation; otherwise it disables this component. Update keeps the player
 * paused and raises audio volume until the animation ends or a skip key is pressed, then restores
 * the player at the first spawn point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HideoutIntro : MonoBehaviour
{
    public GameObject lobbyCamera;
    public Animation introCamera;
    public GameObject introPlayer;

    WorldManager WM;

    bool introActive;

    IEnumerator Start()
    {
        WM = WorldManager.Instance;

        while (WM.isReadyToPlay() == false || WM.allPlayersSpawned() == false || WM.localPlayer == null || WM.localPlayer.spawnedAndReady == false)
            yield return null;

        yield return new WaitForSeconds(0.1f);

        ES3Settings saveSettings = new ES3Settings(ES3.Location.Cache);

        // The second clause also treats a networked session with at most one player as solo.
        if (WM.Runner.IsSinglePlayer || (WM.Runner.IsSinglePlayer == false && WM.Runner.SessionInfo.PlayerCount <= 1))
        {
            if (ES3.KeyExists("HideoutIntroComplete") == false && WM.tutorialJobs.tutorialActive == false && GameSettings.Instance.gameSettingsData.skipHideoutIntro == false)
            {
                if (WM.HasStateAuthority == false)
                    yield break; //DISABLE INTRO FOR NON-HOST IN PRIVATE GAMES
                
                // Completion is saved before the intro plays, so skipping it still stops it
                // showing again.
                ES3.Save<bool>("HideoutIntroComplete", true, saveSettings);
                WM.localPlayer.DisablePlayer();
                WM.localPlayer.DisableCanvas(true);
                WM.localPlayer.transform.position = new Vector3(0f, -10f, 0f);
                introCamera.gameObject.SetActive(true);
                introCamera.Play();
                introPlayer.SetActive(true);

                introActive = true;
                CursorLockManager.Instance.LockCursor(true);
                yield break;
            }
        }
        
        enabled = false;
    }

    void Update()
    {
        if (introActive == true)
        {
            // Lerping by deltaTime moves the volume a share of the way to full each frame, so the
            // audio eases in.
            AudioListener.volume = Mathf.Lerp(AudioListener.volume, 1f, Time.deltaTime);
            WM.localPlayer.characterController.pause = true;

            if (introCamera.isPlaying == false || Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
            {
                introActive = false;

                WM.localPlayer.EnablePlayer();
                WM.localPlayer.DisableCanvas(false);
                WM.localPlayer.chatCanvas.SetActive(true);
                WM.localPlayer.SetPlayerPosition(WM.spawnPoints[WM.spawnPointIndex].playerSpawns[0].position, WM.spawnPoints[WM.spawnPointIndex].playerSpawns[0].eulerAngles);
                introCamera.gameObject.SetActive(false);
                introPlayer.gameObject.SetActive(false);
                WM.localPlayer.fadeUI.Play();

                enabled = false;
            }
        }
    }
}
