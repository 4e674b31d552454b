/*
 * Drives the abilities radial menu. While the menu is open, it refreshes button icons and enabled
 * states once per opening and rewrites the description whenever the highlighted button changes.
 * Buttons map to abilities by list position, so buttons needs at least as many entries as the
 * radial menu's button list. lockedDemo makes every button show as locked.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Pairs one radial button slot, matched by list position, with its ability and the icon size it
/// uses once unlocked.
/// </summary>
[System.Serializable]
public class AbilityButton
{
    public SpecialAbility assignedAbility;
    public float unlockedImageSize = 0.15f;
}

public class AbilitiesSelector : MonoBehaviour
{
    public UltimateRadialMenu radialMenu;
    public TextMeshProUGUI descTxt;
    public List<AbilityButton> buttons;
    public Sprite lockedSprite;
    public float lockedSpriteSize = 0.13f;
    public bool lockedDemo = false;
    bool checkedButtons = false;
    int currentDisplayed = 0;

    /// <summary>
    /// -2 matches neither a real index nor -1 (no highlight), so the first SelectedButtonCheck
    /// always writes the text.
    /// </summary>
    private void Start()
    {
        currentDisplayed = -2;
    }

    public void CheckAbilities()
    {
        // Unlocked abilities get their own icon and are enabled unless used up or blocked. Locked
        // abilities, and every ability in demo mode, get the locked sprite and are disabled.
        for (int i = 0; i < radialMenu.UltimateRadialButtonList.Count; i++)
        {
            if (buttons[i].assignedAbility.isUnlocked && !lockedDemo)
            {
                radialMenu.UltimateRadialButtonList[i].UpdateIcon(buttons[i].assignedAbility.abilityImage);
                radialMenu.UltimateRadialButtonList[i].iconSize = buttons[i].unlockedImageSize;
                if (buttons[i].assignedAbility.usedUp || buttons[i].assignedAbility.blockFromUse)
                {
                    radialMenu.UltimateRadialButtonList[i].OnDisable();
                }
                else
                {
                    radialMenu.UltimateRadialButtonList[i].OnEnable();
                }
            }
            else
            {
                radialMenu.UltimateRadialButtonList[i].UpdateIcon(lockedSprite);
                radialMenu.UltimateRadialButtonList[i].iconSize = lockedSpriteSize;
                radialMenu.UltimateRadialButtonList[i].OnDisable();
            }
        }

        // Repositioning runs after icon sizes may have changed.
        radialMenu.UpdatePositioning();
    }

    public void SelectedButtonCheck()
    {
        // The text is rewritten only when the highlighted index differs from the one last shown,
        // not on every frame.
        if (currentDisplayed != radialMenu.CurrentButtonIndex)
        {
            currentDisplayed = radialMenu.CurrentButtonIndex;

            // -1 means no button is highlighted, and the text is cleared.
            if (currentDisplayed != -1)
            {
                if (!lockedDemo)
                {
                    if (buttons[currentDisplayed].assignedAbility.isUnlocked)
                    {
                        descTxt.text = LocalizationManager.GetTranslation(buttons[currentDisplayed].assignedAbility.abilityDesc);
                    }
                    else
                    {
                        descTxt.text = LocalizationManager.GetTranslation("abilities locked desc");
                    }
                }
                else
                {
                    descTxt.text = LocalizationManager.GetTranslation("unavailable in demo");
                }
            }
            else
            {
                descTxt.text = "";
            }

        }
    }

    /// <summary>
    /// checkedButtons resets when the menu closes, so CheckAbilities runs once per opening. Ability
    /// changes made while the menu stays open show only after it reopens.
    /// </summary>
    private void Update()
    {
        if (radialMenu.IsEnabled)
        {
            SelectedButtonCheck();
            if (!checkedButtons)
            {
                CheckAbilities();
                checkedButtons = true;
            }
        }
        else
        {
            checkedButtons = false;
        }
    }
}
