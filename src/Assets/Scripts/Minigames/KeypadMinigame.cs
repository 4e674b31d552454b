/*
 * Runs the keypad code-entry minigame. BeginMinigame binds the player and the target Keypad, and
 * must come before the first Update, which reads both. Update eases the camera zoom, handles
 * quitting, runs gamepad navigation and advances two timers. RefreshCode redraws the display from
 * currentCode and, once four or more characters are held, compares them with the keypad's code and
 * calls Win or Failed. Failed starts a one-second reset before the next redraw, while Win and
 * running out of attempts start a 0.75 second delay before quitting.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class KeypadMinigame : MonoBehaviour
{
    FPP_Player player;
    Keypad assignedPad;
    public Camera mainCam;
    public TextMeshPro codeTxt;
    public string currentCode;
    //gamepad nav
    public List<KeypadButton> keypadButtonsInOrder;
    public int keypadButtonIndex;
    public AudioSource sfx;
    public AudioClip buttonSound, failClip, winClip;
    public Color32 badColor, goodColor;
    public bool resetting;
    float resetTimer;
    public bool quitDelay;
    float quitTimer;
    public bool blocked;
    // Start is called before the first frame update
    void Start()
    {
       
    }

    public void BeginMinigame(FPP_Player playerr, GameObject keypad)
    {
        // Starting at 65 lets Update ease the view back to 60, giving a short zoom-in on open.
        mainCam.fieldOfView = 65;
        player = playerr;
        assignedPad = keypad.GetComponent<Keypad>();
        RefreshCode();
        CheckGamepadButtons();
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame closes a 5 × deltaTime share of the gap to 60, so at 60 fps about 8% of what
        // is left.
        mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView, 60f, Time.deltaTime * 5f);
        if (player.isDead)
        {
            Destroy(gameObject);
            return;
        }
        if (player.rewiredPlayer.GetButtonDown("Escape") || player.rewiredPlayer.GetButtonDown("B Button") || Input.GetKeyDown(KeyCode.Tab))
        {
            QuitMinigame();
        }
        GamepadControls();
        // Set by Win or by running out of attempts; leaving 0.75 s later keeps the result on
        // screen briefly.
        if (quitDelay)
        {
            quitTimer += Time.deltaTime;
            if (quitTimer >= 0.75f)
            {
                quitDelay = false;
                quitTimer = 0;
                QuitMinigame();
                return;
            }
        }
        // Set by Failed; after one second the display is redrawn, showing the prompt again if
        // currentCode is still empty.
        if (resetting)
        {
            resetTimer += Time.deltaTime;
            if(resetTimer >= 1f)
            {
                resetTimer = 0;
                resetting = false;
                RefreshCode();
            }
        }
    }
    /// <summary>
    /// With a controller, clears every highlight and then lights only the button at
    /// keypadButtonIndex.
    /// </summary>
    public void CheckGamepadButtons()
    {
        if (player.WM.gameSettings.usingController)
        {
            foreach (var i in keypadButtonsInOrder)
            {
                i.highlight.highlighted = false;
            }
            keypadButtonsInOrder[keypadButtonIndex].highlight.highlighted = true;
        }
    }

    public void GamepadControls()
    {
        if (player.WM.gameSettings.usingController)
        {
            if (!quitDelay)
            {
                // Left and right step by one and up and down by three, treating the ordered list
                // as rows of three.
                if (player.rewiredPlayer.GetButtonDown("dpad right"))
                {
                    keypadButtonIndex += 1;
                }
                if (player.rewiredPlayer.GetButtonDown("dpad left"))
                {
                    keypadButtonIndex -= 1;
                }
                if (player.rewiredPlayer.GetButtonDown("dpad down"))
                {
                    keypadButtonIndex += 3;
                }
                if (player.rewiredPlayer.GetButtonDown("dpad up"))
                {
                    keypadButtonIndex -= 3;
                }
                if (player.rewiredPlayer.GetButtonDown("A Button"))
                {
                    keypadButtonsInOrder[keypadButtonIndex].Clicked();
                }
                // Wrapping happens after the move, so with 12 buttons, down from index 10 gives 13
                // and wraps to 0, not to the same column.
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
    }

    public void Win()
    {
        quitDelay = true;
        codeTxt.text = I2.Loc.LocalizationManager.GetTranslation("Unlocked");
        codeTxt.color = goodColor;
        sfx.PlayOneShot(winClip);
        assignedPad.RPC_Unlocked(true);
    }

    /// <summary>
    /// Reads attempts before lowering them, so with 3 left the text shows 2. If none remain,
    /// RefreshCode shows the locked text; currentCode was just cleared, so the length check there
    /// does not call Failed again.
    /// </summary>
    public void Failed()
    {
        int attempts = assignedPad.attemptsLeft;
        assignedPad.RPC_AttemptsLower();
        resetting = true;
        resetTimer = 0;
        currentCode = "";
        sfx.PlayOneShot(failClip, 0.75f);
        if (assignedPad.attemptsLeft > 0)
        {
            codeTxt.text = I2.Loc.LocalizationManager.GetTranslation("attempts left") + ": " + (attempts - 1).ToString();
            codeTxt.color = badColor;
        }
        else
        {
            quitDelay = true;
            RefreshCode();
        }
    }

    public void QuitMinigame()
    {
        player.BlockPlayerMinigame(false, false, 0.2f);
        Destroy(gameObject);
    }

    /// <summary>
    /// blocked mirrors whether the keypad has no attempts left.
    /// </summary>
    public void RefreshCode()
    {
        if(assignedPad.attemptsLeft <= 0)
        {
            blocked = true;
        }
        else
        {
            blocked = false;
        }
        if (assignedPad.attemptsLeft > 0)
        {
            if (currentCode == "")
            {
                codeTxt.color = Color.white;
                codeTxt.text = I2.Loc.LocalizationManager.GetTranslation("Enter code");
            }
            else
            {
                codeTxt.color = Color.white;
                codeTxt.text = currentCode;
            }
        }
        else
        {
            codeTxt.color = badColor;
            codeTxt.text = I2.Loc.LocalizationManager.GetTranslation("Locked");
        }

        // Only codes of four or more characters are checked.
        if (currentCode.Length >= 4)
        {
            if (currentCode == assignedPad.code)
            {
                Win();
            }
            else
            {
                Failed();
            }

        }
    }
}
