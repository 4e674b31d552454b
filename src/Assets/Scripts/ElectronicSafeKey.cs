/*
 * Drives one keypad button of the safe minigame. A click, from the mouse or from the minigame's
 * gamepad cursor, is ignored during the win delay. Otherwise it cancels, submits, or appends this
 * key's text to the entry. Mouse hover highlighting applies only when no controller is in use;
 * with a controller, the minigame sets highlights itself.
 */
using UnityEngine;
using HighlightPlus;

public class ElectronicSafeKey : MonoBehaviour
{
    public string key;
    public ElectronicSafeMinigame minigame;

    public bool cancelKey;
    public bool enterKey;
    public HighlightEffect highlight;

    private void Awake()
    {
        highlight = GetComponent<HighlightEffect>();
    }

    public void Clicked()
    {
        if(minigame.quitDelay == false)
        {
            // Cancel takes priority over enter if both flags are set; any other key appends, so
            // pressing "7" then "3" gives "73".
            if (cancelKey == true)
            {
                minigame.CancelCode();
            }
            else if (enterKey == true)
            {
                minigame.EnterCode();
            }
            else
            {
                minigame.currentCode = minigame.currentCode + key;
                minigame.sfx.PlayOneShot(minigame.buttonSound);
            }
        }
    }

    private void OnMouseEnter()
    {
        if (GameSettings.Instance.usingController == false)
        {
            highlight.highlighted = true;
        }
    }

    private void OnMouseExit()
    {
        if (GameSettings.Instance.usingController == false)
        {
            highlight.highlighted = false;
        }
    }

    private void OnMouseDown()
    {
        if (GameSettings.Instance.usingController == false)
        {
            Clicked();
        }
    }
}
