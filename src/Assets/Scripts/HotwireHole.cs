/*
 * One clickable socket in the hotwire minigame. Mouse hover, or gamepad selection set by the
 * minigame, drives the mouseOver flag, and Update mirrors that flag into the highlight only while
 * the hole is usable. Clicks are forwarded to the minigame's ClickOnHole, and the four neighbour
 * links are used for gamepad navigation.
 */
using UnityEngine;
using HighlightPlus;
using TMPro;

public class HotwireHole : MonoBehaviour
{
    public HotwireMinigame minigame;
    public HighlightEffect highlight;
    public TextMeshPro indexTxt;
    public Transform cableMovePos;

    public HotwireHole holeToLeft;
    public HotwireHole holeToRight;
    public HotwireHole holeUp;
    public HotwireHole holeDown;

    public bool transparentCable;

    public bool usedUp;
    public bool shownCorrectNumber;

    public bool mouseOver;

    private void OnMouseEnter()
    {
        if (GameSettings.Instance.usingController == false)
            mouseOver = true;
    }

    private void OnMouseExit()
    {
        if (GameSettings.Instance.usingController == false)
            mouseOver = false;
    }

    public bool canUse()
    {
        // A hole is unusable once clicked in the current attempt, and while the minigame is
        // checking a result, resetting, or waiting to quit after a win.
        return !usedUp && !minigame.checkVictory && !minigame.quitDelay && !minigame.resetting;
    }

    void Update()
    {
        if (canUse() == true)
        {
            if (mouseOver == true)
                highlight.highlighted = true;
            else
                highlight.highlighted = false;
        }
        else
            highlight.highlighted = false;
    }

    public void ClickOnHole()
    {
        if (canUse() == true)
        {
            minigame.ClickOnHole(this);
        }
    }

    private void OnMouseDown()
    {
        if (GameSettings.Instance.usingController == false)
            ClickOnHole();
    }
}
