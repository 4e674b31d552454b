/*
 * Shows the local keypad view for one ElectronicSafe and checks typed entries against its
 * networked code. BeginMinigame must run first, because Update reads the player and the safe it
 * sets. A right entry unlocks the safe and closes the view after 0.75 s. A wrong one lowers the
 * shared attempt count, clears the entry and pauses input for 0.75 s, closing the view if no
 * attempts remain. Each frame, Update sets the status lights from the same flags and handles
 * gamepad navigation and quitting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ElectronicSafeMinigame : MonoBehaviour
{
    [HideInInspector]
    public FPP_Player player;
    ElectronicSafe assignedSafe;

    public string currentCode;

    public Camera mainCam;

    public TextMeshProUGUI triesUntilAlarmTxt;

    public GameObject blueLight;
    public GameObject greenLight;
    public GameObject redLight;

    public AudioSource sfx;
    public AudioClip buttonSound;
    public AudioClip winSound;
    public AudioClip failSound;
    public AudioClip cancelSound;

    public Animation winUI;
    public Animation failUI;

    /// <summary>
    /// Treated as a grid three keys wide: left and right step by one, up and down by three.
    /// </summary>
    public List<ElectronicSafeKey> keypadButtonsInOrder;
    public int keypadButtonIndex;

    public GameObject keysObj;

    public bool resetting;
    float resetTimer;

    public bool quitDelay;
    float quitTimer;

    public void BeginMinigame(FPP_Player playerr, GameObject obj)
    {
        mainCam.fieldOfView = 65;
        player = playerr;
        assignedSafe = obj.GetComponent<ElectronicSafe>();
        CheckGamepadButtons();
        RefreshAlarmText();
    }

    /// <summary>
    /// Clears every key's highlight and then lights only the key at the cursor, so exactly one key
    /// shows as selected in controller mode.
    /// </summary>
    public void CheckGamepadButtons()
    {
        if (player.WM.gameSettings.usingController == true)
        {
            foreach (ElectronicSafeKey key in keypadButtonsInOrder)
            {
                key.highlight.highlighted = false;
            }
            keypadButtonsInOrder[keypadButtonIndex].highlight.highlighted = true;
        }
    }

    public void GamepadControls()
    {
        if(player.WM.gameSettings.usingController == true && quitDelay == false)
        {
            if (player.rewiredPlayer.GetButtonDown("dpad right") == true)
            {
                keypadButtonIndex = keypadButtonIndex + 1;
            }

            if (player.rewiredPlayer.GetButtonDown("dpad left") == true)
            {
                keypadButtonIndex = keypadButtonIndex - 1;
            }

            if (player.rewiredPlayer.GetButtonDown("dpad down") == true)
            {
                keypadButtonIndex = keypadButtonIndex + 3;
            }

            if (player.rewiredPlayer.GetButtonDown("dpad up") == true)
            {
                keypadButtonIndex = keypadButtonIndex - 3;
            }

            if (player.rewiredPlayer.GetButtonDown("A Button") == true)
            {
                keypadButtonsInOrder[keypadButtonIndex].Clicked();
            }

            //Limit the dpad button index
            if (keypadButtonIndex >= keypadButtonsInOrder.Count)
            {
                keypadButtonIndex = 0;
            }

            if (keypadButtonIndex < 0)
            {
                keypadButtonIndex = keypadButtonsInOrder.Count - 1;
            }

            CheckGamepadButtons();
        }
    }

    public void EnterCode()
    {
        // An ordinal string comparison: "0731" does not match "731", and an empty entry matches
        // only an empty code.
        if (currentCode == assignedSafe.code)
        {
            //RPC that you won
            sfx.PlayOneShot(winSound, 0.75f);
            assignedSafe.RPC_Unlocked();
            // Starts the green-light delay; Update closes the view after 0.75 s, and keys ignore
            // clicks meanwhile.
            quitDelay = true;
            winUI.Play();
        }
        else
        {
            //Play bad sound
            sfx.PlayOneShot(failSound, 0.75f);
            //Lower the attempts left
            assignedSafe.RPC_AttemptsLower();
            // Starts the red-light pause; Update returns early until it ends, so navigation and
            // quit input wait.
            resetting = true;
            resetTimer = 0;
            currentCode = "";
            failUI.Stop();
            failUI.Play();
        }
    }

    public void CancelCode()
    {
        //Play Cancel sound
        sfx.PlayOneShot(cancelSound, 0.75f);
        // Clears the typed entry only; no attempt is used.
        currentCode = "";
    }

    public void QuitMinigame()
    {
        // Hands control back to the player before this view destroys itself.
        player.BlockPlayerMinigame(false, false,0.2f);
        Destroy(this.gameObject);
    }

    public void RefreshAlarmText()
    {
        // Reads the counter only here, which runs at start and at the end of each reset pause.
        triesUntilAlarmTxt.text = assignedSafe.attemptsLeft.ToString();
    }

    private void Update()
    {
        // A dead player ends the minigame at once, before any timers or input are read.
        if (player.isDead == true)
        {
            Destroy(this.gameObject);
        }
        else
        {

            //lights
            if (currentCode == "" && quitDelay == false && resetting == false && assignedSafe.blockCodeMinigame == false)
            {
                blueLight.SetActive(true);
            }
            else
            {
                blueLight.SetActive(false);
            }

            if (quitDelay == true)
            {
                greenLight.SetActive(true);
            }
            else
            {
                greenLight.SetActive(false);
            }

            if(resetting == true || assignedSafe.blockCodeMinigame == true)
            {
                redLight.SetActive(true);
            }
            else
            {
                redLight.SetActive(false);
            }

            //Block allowing to press key buttons
            if(assignedSafe.blockCodeMinigame == true)
            {
                keysObj.SetActive(false);
            }
            else
            {
                keysObj.SetActive(true);
            }

            //delay stuff
            if (quitDelay == true)
            {
                quitTimer += Time.deltaTime;

                // 0.75 s after a win, the view closes; return stops the rest of this frame from
                // touching the destroyed view.
                if (quitTimer >= 0.75f)
                {
                    quitDelay = false;
                    quitTimer = 0;
                    QuitMinigame();
                    return;
                }
            }

            else if(resetting == true)
            {
                resetTimer += Time.deltaTime;

                if (resetTimer >= 0.75f)
                {
                    resetTimer = 0;
                    resetting = false;
                    RefreshAlarmText();

                    // The attempt count is checked after the pause, so the last wrong entry still
                    // shows its red feedback before the view closes.
                    if(assignedSafe.attemptsLeft <= 0)
                    {
                        QuitMinigame();
                    }
                }
                return;
            }

            //Gamepad
            GamepadControls();

            //Disable minigame if you leave the button or press quit key
            if (player.rewiredPlayer.GetButtonDown("Escape") || player.rewiredPlayer.GetButtonDown("B Button") || Input.GetKeyDown(KeyCode.Tab))
            {
                QuitMinigame();
            }
        }
    }
}
