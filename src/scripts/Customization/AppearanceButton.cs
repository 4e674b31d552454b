/*
 * A customization button that labels and steps one appearance category on a shared
 * CustomizeAppearance script. Its bool flags pick the category; the increase and decrease clicks
 * pass this button and a step of +1 or -1 to ChangeLook, and RefreshText rebuilds the label from
 * that script's current index and list size.
 */
using TMPro;
using I2.Loc;
using UnityEngine;

public class AppearanceButton : MonoBehaviour
{
    public CustomizeAppearance mainScript;
    public TextMeshProUGUI text;
    public bool isHead;
    public bool isTorso;
    public bool isPants;
    public bool isBoots;
    public bool isBags;
    public bool isExtras;
    public bool isGloves;

    /// <summary>
    /// Each flag is checked on its own, so if several are set, the last matching one (gloves last)
    /// writes the label. The index is shown 1-based: currentHead 0 with 5 heads gives "(1/5)".
    /// </summary>
    public void RefreshText() {
        if (isHead)
            text.text = LocalizationManager.GetTranslation("head") + " (" + (mainScript.currentHead + 1).ToString() + "/" + mainScript.heads.Count.ToString() + ")";
        if (isTorso)
            text.text = LocalizationManager.GetTranslation("torso") + " (" + (mainScript.currentTorso + 1).ToString() + "/" + mainScript.torsos.Count.ToString() + ")";
        if (isPants)
            text.text = LocalizationManager.GetTranslation("pants") + " (" + (mainScript.currentPants + 1).ToString() + "/" + mainScript.pants.Count.ToString() + ")";
        if (isBoots)
            text.text = LocalizationManager.GetTranslation("boots") + " (" + (mainScript.currentBoots + 1).ToString() + "/" + mainScript.boots.Count.ToString() + ")";
        if (isBags)
            text.text = LocalizationManager.GetTranslation("bags") + " (" + (mainScript.currentBag + 1).ToString() + "/" + mainScript.bags.Count.ToString() + ")";
        if (isExtras)
            text.text = LocalizationManager.GetTranslation("extras") + " (" + (mainScript.currentExtras + 1).ToString() + "/" + mainScript.extras.Count.ToString() + ")";
        if (isGloves)
            text.text = LocalizationManager.GetTranslation("gloves") + " (" + (mainScript.currentGloves + 1).ToString() + "/" + mainScript.gloves.Count.ToString() + ")";
    }

    public void IncreaseClick() {
        // The step direction comes from the sign; ChangeLook gets this button to tell which
        // category to change.
        mainScript.ChangeLook(this, 1);
    }

    public void DecreaseClick() {
        mainScript.ChangeLook(this, -1);
    }
}
