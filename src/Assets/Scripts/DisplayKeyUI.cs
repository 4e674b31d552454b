/*
 * Builds a UI label's text from a key label in brackets, an optional " - ", and the translated
 * prompt, and rebuilds it each time the object is enabled. A key holding slashes is split, each
 * part is looked up through DisplayKeyManager, and the results are joined with " / ".
 */
using UnityEngine;
using TMPro;
using Rewired;


public class DisplayKeyUI : MonoBehaviour
{
    public TextMeshProUGUI txt;
    public string key;
    public bool noRewiredKey;
    public string prompt;
    public bool noBrackets;
    public bool displayPause;
    Player rewiredPlayer;

    private void OnEnable()
    {
        ShowPrompt();
    }

    public void ShowPrompt()
    {
        // The player at index 0 is fetched on first use and kept for later calls.
        if(rewiredPlayer == null)
            rewiredPlayer = ReInput.players.GetPlayer(0);

        string s = key;
        string[] keysToDisplay = null;

        // When noRewiredKey is set, the key string is shown exactly as written.
        if (!noRewiredKey)
        {
            if (s.Contains("/"))
            {
                keysToDisplay = s.Split('/');
            }

            if (keysToDisplay != null && keysToDisplay.Length > 0)
            {
                s = "";

                // For example, "Jump/Dash" becomes the lookup of "Jump", then " / ", then the
                // lookup of "Dash".
                for (int i = 0; i < keysToDisplay.Length; i++)
                {
                    s += DisplayKeyManager.GetAndReturnKey(keysToDisplay[i]);

                    if (keysToDisplay.Length > (i + 1))
                    {
                        s += " / ";
                    }
                }
            }

            else
                s = DisplayKeyManager.GetAndReturnKey(s);
        }

        string bracket = "[" + s + "] ";

        bracket = DisplayKeyManager.RemoveBrackets(bracket, noBrackets);

        string pause = "";

        if (displayPause)
            pause = " - ";

        txt.text = bracket + pause + I2.Loc.LocalizationManager.GetTranslation(prompt);

        if (gameObject.GetComponent<RefreshLayoutUI>())
            gameObject.GetComponent<RefreshLayoutUI>().Refresh();
    }
}
