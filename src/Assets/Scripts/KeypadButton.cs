/*
 * One physical key of the keypad minigame: a click appends its key string to the minigame's entry,
 * plays the button sound and refreshes the display, and mouse hover toggles a highlight.
 */
using UnityEngine;

public class KeypadButton : MonoBehaviour
{
    public string key;
    public KeypadMinigame minigame;

    public HighlightPlus.HighlightEffect highlight;

    private void Awake()
    {
        highlight = GetComponent<HighlightPlus.HighlightEffect>();
    }

    public void Clicked()
    {
        // Input is refused once four characters have been entered, or while the minigame is
        // resetting, blocked or in its quit delay.
        if (minigame.currentCode.Length < 4 && !minigame.resetting && !minigame.blocked && !minigame.quitDelay)
        {
            minigame.currentCode = minigame.currentCode + key;
            minigame.sfx.PlayOneShot(minigame.buttonSound);
            minigame.RefreshCode();
        }
    }

    private void OnMouseEnter()
    {
        // The mouse handlers act only when no controller is in use.
        if (!GameSettings.Instance.usingController)
        {
            highlight.highlighted = true;
        }
    }

    private void OnMouseExit()
    {
        if (!GameSettings.Instance.usingController)
        {
            highlight.highlighted = false;
        }
    }

    private void OnMouseDown()
    {
        if (!GameSettings.Instance.usingController)
        {
            Clicked();
        }
    }
}
