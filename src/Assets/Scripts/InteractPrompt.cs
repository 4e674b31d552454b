/*
 * Builds the text of an on-screen interaction prompt. DisplayPrompt puts the bound button in
 * square brackets before the prompt, adds sprite 0 for hold actions, and strips the brackets when
 * the button is itself a sprite. GetAndReturnKey finds the element bound to a Rewired action and
 * turns mouse buttons into sprite tags. With customPrompt set, Start shows a fixed localized
 * prompt.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using I2.Loc;

public class InteractPrompt : MonoBehaviour
{
    public FPP_Player player;
    public TextMeshProUGUI text;
    public Image promptImage;
    public bool customPrompt;
    public string key;
    public string prompt;

    void Start()
    {
        if (customPrompt == true)
        {
            DisplayPrompt(GetAndReturnKey(key), LocalizationManager.GetTranslation(prompt), false);
        }
    }

    public void DisplayPrompt(string button, string prompt, bool hold = false, Sprite optionalSprite = null)
    {
        string combinedText = "";
        if (button != "")
        {
            if (hold == true)
                combinedText = "[" + button + "<sprite=0>] " + prompt;
            else
                combinedText = "[" + button + "] " + prompt;
        }
        else
            combinedText = prompt;

        combinedText = RemoveBrackets(combinedText);

        text.text = combinedText;

        if (optionalSprite != null)
        {
            promptImage.sprite = optionalSprite;
            promptImage.gameObject.SetActive(true);
        }
    }

    public string GetAndReturnKey(string key)
    {
        string keyString = "";

        try
        {
            keyString = player.rewiredPlayer.controllers.maps.GetFirstElementMapWithAction(key, true).elementIdentifierName;

            if (keyString == "Left Mouse Button")
                keyString = "<sprite=1>";

            else if (keyString == "Right Mouse Button")
                keyString = "<sprite=2>";

            else if (keyString == "Mouse Button 3")
                keyString = "<sprite=3>";
        }
        catch
        {
            
        }

        return keyString;
    }

    public string RemoveBrackets(string s)
    {
        string sString = s;

        // Example: button <sprite=1> with prompt Open gives [<sprite=1>] Open, which becomes
        // <sprite=1>Open. Hold prompts contain <sprite=0> and keep their brackets.
        if (sString.Length > 0 && sString.Contains("sprite") && sString.Contains("<sprite=0>") == false)
        {
            sString = sString.Replace("[", "");
            sString = sString.Replace("] ", "");
            sString = sString.Replace("]", "");
        }

        return sString;
    }

    void Update()
    {
        
    }
}
