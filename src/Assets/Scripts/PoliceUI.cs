/*
 * Shows the police wanted-level HUD. Every frame it fades the whole UI group toward hidden while
 * the player has a message, a return-home warning or a map exit warning showing, and toward
 * visible otherwise. Every half second it compares the police manager's chase level with its
 * cached level, and on a change it fades the star strip in or out and lights one star per level.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoliceUI : MonoBehaviour
{
    private PoliceManager PM;
    public FPP_Player player;
    public CanvasGroup UIGroup;
    public Animation starsAnim;
    public CanvasGroup starsGroup;
    public List<GameObject> starsFilled;
    public Animation minimapFlash;
    private float checkTimer;
    /// <summary>
    /// Starting at -1 makes the first check treat any level, including 0, as a change.
    /// </summary>
    private int currentLevel = -1;

    void Start()
    {
        PM = WorldManager.Instance.policeManager;
    }

    private void Update()
    {
        // PM is read once in Start, so if it was missing then, this component does nothing for its
        // lifetime.
        if (!PM)
        {
            return;
        }

        if (player.messageShow || player.WM.returnHomeInTime || player.showMapExitWarning)
        {
            if(UIGroup.alpha != 0)
            {
                // At 5 alpha units per second, a full fade from 1 to 0 takes 0.2 seconds.
                UIGroup.alpha = Mathf.MoveTowards(UIGroup.alpha, 0, Time.deltaTime * 5);
            }
        }
        else
        {
            if (UIGroup.alpha != 1)
            {
                UIGroup.alpha = Mathf.MoveTowards(UIGroup.alpha, 1, Time.deltaTime * 5);
            }
        }

        checkTimer += Time.deltaTime;
        if (checkTimer > 0.5f)
        {
            checkTimer = 0;
            if (currentLevel != PM.currentChaseLevel)
            {
                currentLevel = PM.currentChaseLevel;
                if (currentLevel == 0)
                {
                    // At level 0 the filled stars are left as they are, and only the fade-out clip
                    // plays if the strip is visible.
                    if (starsAnim.GetComponent<CanvasGroup>().alpha > 0)
                    {
                        starsAnim.Play("policeStarsFadeOut");
                        return;
                    }
                }
                else
                {
                    if (starsAnim.GetComponent<CanvasGroup>().alpha < 1)
                    {
                        starsAnim.Play("policeStarsFadeIn");
                    }
                    foreach (GameObject star in starsFilled)
                    {
                        star.SetActive(false);
                    }
                    // Lights the first currentLevel stars, e.g. level 3 turns on entries 0, 1 and
                    // 2, so the level must not exceed the list's count.
                    for (int i = 0; i < currentLevel; i++)
                    {
                        starsFilled[i].gameObject.SetActive(true);
                    }
                }
            }
        }
    }
}
