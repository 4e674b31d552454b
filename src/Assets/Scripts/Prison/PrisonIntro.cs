/*
 * Plays a scripted intro in which the player signs or refuses a form, run as boolean phases polled
 * in Update. firstSequence eases the camera to the head view and starts the first voice lines,
 * then hands over to secondSequence, which moves to the clipboard and reads the Interact and
 * Escape inputs. Holding Interact writes the name via SignContinously and leads to endingSequence,
 * which loads the next scene; holding Escape leads to gameOverSequence, which fades audio, deletes
 * the save file and shuts the session down.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired;
using System.Globalization;
using Steamworks;

public class PrisonIntro : MonoBehaviour
{
    public Subtitles subtitles;
    public string playerName;

    public bool firstSequence;
    public float firstSequenceTime = 5;
    public Camera mainCam;
    public Transform cameraPosHead;
    public bool secondSequence;
    public Transform cameraPosClipboard;
    public float secondSequenceTime;

    public List<VA_Sequence> policemanVoices1 = new List<VA_Sequence>();
    bool firstSequenceVoicePlayed;

    public Animator policemanAnimator;

    public GameObject holdToSignObj;
    public Image holdFillImg;
    public Image refuseFillImg;

    public AudioSource writingSource;

    public TextMeshProUGUI firstPageTxt;
    public TextMeshProUGUI signedTxt;
    int signIndex;
    float signTimer;

    public GameModes gameModes;

    //signed
    public Animation outroAnimUI;
    public bool endingSequence;
    public List<VA_Sequence> policemanVoiceSigned = new List<VA_Sequence>();

    //refused
    public bool gameOverSequence;
    public Animation gameOverAnim;
    public List<VA_Sequence> policemanVoiceRefused = new List<VA_Sequence>();

    public Player rewiredPlayer;

    void Start()
    {
        // Audio starts muted so firstSequence can fade it up; timeScale is set to 1 because every
        // timer here uses scaled deltaTime.
        AudioListener.volume = 0;
        Time.timeScale = 1;

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        rewiredPlayer = ReInput.players.GetPlayer(0);

        GetPlayerNameAndDebt();
    }

    public void GetPlayerNameAndDebt()
    {
        if (SteamManager.Initialized)
        {
            // With Steam initialized the signature is the Steam persona name, otherwise the fixed
            // "Player".
            playerName = SteamFriends.GetPersonaName();
        }
        else
        {
            playerName = "Player";

        }

        // The saved GameMode index, 0 when none is stored, selects the debt shown on the form.
        int mode = ES3.Load("GameMode", 0);

        int debt = gameModes.GetDebt(mode);

        // French formatting groups thousands with a space-like separator, so 1234567 becomes "1
        // 234 567" before "$" is prefixed.
        string format = debt.ToString("#,0", new CultureInfo("fr-FR"));

        string baseTranslation = I2.Loc.LocalizationManager.GetTranslation("prisoner form 1");
        baseTranslation = baseTranslation.Replace("[x]", playerName);
        baseTranslation = baseTranslation.Replace("[$]", "$" + format);

        firstPageTxt.text = baseTranslation;
    }

    void Update()
    {
        //endsequence
        if (endingSequence)
        {
            // The scene loads as soon as the outro UI animation stops, whatever volume this slower
            // fade has reached.
            AudioListener.volume = Mathf.Lerp(AudioListener.volume, 0, Time.deltaTime / 1.5f);

            if (!outroAnimUI.isPlaying)
            {
                endingSequence = false;

                if (NetworkManager.Instance.runner.IsSinglePlayer)
                {
                    NetworkManager.Instance.runner.LoadScene("PlayerHideout", LoadSceneMode.Single);
                }
                else
                {
                    NetworkManager.Instance.runner.LoadScene("Lobby", LoadSceneMode.Single);
                }
            }
        }

        if (firstSequence)
        {
            AudioListener.volume = Mathf.Lerp(AudioListener.volume, 1, Time.deltaTime);

            mainCam.transform.position = Vector3.Lerp(mainCam.transform.position, cameraPosHead.transform.position, Time.deltaTime * 10);
            mainCam.transform.rotation = Quaternion.Lerp(mainCam.transform.rotation, cameraPosHead.transform.rotation, Time.deltaTime * 10);

            firstSequenceTime -= Time.deltaTime;

            // With the default firstSequenceTime of 5 this fires on the first frame; a larger
            // value delays the voice until 5 seconds remain.
            if (firstSequenceTime <= 5 && !firstSequenceVoicePlayed)
            {
                firstSequenceVoicePlayed = true;
                subtitles.ActivateSequence(policemanVoices1);
            }

            if (firstSequenceTime <= 0)
            {
                firstSequence = false;
                secondSequence = true;

                policemanAnimator.SetTrigger("MoveHand");
            }
        }

        if (gameOverSequence)
        {
            if (!gameOverAnim.isPlaying)
            {
                // Each frame lowers volume by deltaTime / 2 and returns, so the save deletion and
                // shutdown run only on a frame that starts at zero volume, about two seconds from
                // full.
                while (AudioListener.volume > 0)
                {
                    AudioListener.volume = Mathf.MoveTowards(AudioListener.volume, 0, Time.deltaTime / 2);

                    return;
                }

                if (ES3.FileExists())
                {
                    ES3.DeleteFile();
                }

                NetworkManager.Instance.overwriteReason = "";
                NetworkManager.Instance.Shutdown();
            }
        }

        if (secondSequence)
        {
            secondSequenceTime += Time.deltaTime;

            // Input is ignored for the phase's first 3 seconds, while the camera starts heading to
            // the clipboard after 1 second.
            if (secondSequenceTime > 3)
            {
                holdToSignObj.SetActive(true);

                if (rewiredPlayer.GetButton("Interact"))
                {
                    SignContinously();

                    if (!writingSource.isPlaying)
                    {
                        writingSource.Play();
                    }
                }
                else
                {
                    if (writingSource.isPlaying)
                    {
                        writingSource.Stop();
                    }
                }

                if (rewiredPlayer.GetButton("Escape"))
                {
                    // Holding Escape fills the refuse bar at 0.5 per second, about 1.96 seconds to
                    // reach 0.98; releasing drains it at 1 per second.
                    refuseFillImg.fillAmount = Mathf.MoveTowards(refuseFillImg.fillAmount, 1, Time.deltaTime / 2);
                }
                else
                {
                    refuseFillImg.fillAmount = Mathf.MoveTowards(refuseFillImg.fillAmount, 0, Time.deltaTime * 1);
                }

                if (refuseFillImg.fillAmount >= 0.98f)
                {
                    holdToSignObj.SetActive(false);

                    secondSequence = false;
                    gameOverSequence = true;

                    gameOverAnim.Play();

                    subtitles.ActivateSequence(policemanVoiceRefused);
                }
            }

            if (secondSequenceTime > 1)
            {
                mainCam.transform.position = Vector3.Lerp(mainCam.transform.position, cameraPosClipboard.transform.position, Time.deltaTime * 3);
                mainCam.transform.rotation = Quaternion.Lerp(mainCam.transform.rotation, cameraPosClipboard.transform.rotation, Time.deltaTime * 3);

                mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView, 60, Time.deltaTime * 5);
            }
            else
            {
                mainCam.transform.position = Vector3.Lerp(mainCam.transform.position, cameraPosHead.transform.position, Time.deltaTime * 10);
                mainCam.transform.rotation = Quaternion.Lerp(mainCam.transform.rotation, cameraPosHead.transform.rotation, Time.deltaTime * 10);
            }
        }
    }

    public void SignContinously()
    {
        signTimer += Time.deltaTime;

        if (signTimer > 0.15f)
        {
            signTimer = 0;
            // One character is added per 0.15 seconds of held input, so a 10-letter name takes
            // about 1.5 seconds; signTimer and signIndex persist on release, so signing resumes
            // where it stopped.
            signedTxt.text += playerName[signIndex];
            signIndex++;

            if (signIndex >= playerName.Length)
            {
                outroAnimUI.Play();

                writingSource.enabled = false;

                secondSequence = false;
                endingSequence = true;

                holdToSignObj.SetActive(false);

                subtitles.ActivateSequence(policemanVoiceSigned);
            }
        }
    }
}
