/*
 * Sets up a minigame's tutorial panel on start. The panel is shown or hidden through its alpha
 * according to the viewMinigameTutorials setting. Its text is translated, placeholders are then
 * swapped for key names using keysToReplace, and the layout is rebuilt.
 */
using I2.Loc;
using Rewired;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class MinigameTutorialUI : MonoBehaviour
{
    public TextMeshProUGUI minigameDescTxt;
    public string minigameDesc;
    public List<MinigameKey> keysToReplace;

    CanvasGroup myGroup;

    Player rewiredPlayer;
    void Start()
    {
        myGroup = gameObject.GetComponent<CanvasGroup>();
        rewiredPlayer = ReInput.players.GetPlayer(0);

        // Hiding works through alpha alone, so the panel stays active and its text and layout are
        // still set up below.
        if (GameSettings.Instance.gameSettingsData.viewMinigameTutorials)
            myGroup.alpha = 1f;
        else
            myGroup.alpha = 0f;

        minigameDescTxt.text = LocalizationManager.GetTranslation(minigameDesc);
        // Replacement runs on the translated text, so the placeholders must survive translation to
        // be swapped.
        minigameDescTxt.text = DisplayKeyManager.ReplacePromptsWithKeys(minigameDescTxt.text, keysToReplace);

        // Refresh size since we changed the size of the text.
        gameObject.GetComponent<RefreshLayoutUI>().RefreshImmediately();
    }
}
