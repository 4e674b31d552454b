/*
 * Holds one networked scoreboard row: the assigned player, score and place are networked
 * properties. Refresh draws them as "place. nickname" with a localized score line, or hides the
 * row when there is nothing to show.
 */
using Fusion;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PVP_PlayerScore : NetworkBehaviour
{
    [Networked] public FPP_Player assignedPlayer { get; set; }
    [Networked] public int playerScore { get; set; }
    [Networked] public int placeInScoreboard { get; set; }
    public PVP_Scoreboard scoreboard;
    public TextMeshProUGUI nicknameTxt;
    public TextMeshProUGUI scoreTxt;
    private CanvasGroup group;
    private LayoutElement layoutElement;

    public void Refresh()
    {
        // Both components are fetched on the first Refresh and reused afterwards.
        if (group == null)
        {
            group = GetComponent<CanvasGroup>();
        }

        if (layoutElement == null)
        {
            layoutElement = GetComponent<LayoutElement>();
        }

        // A row counts as filled only with a player whose nickname is not empty.
        if (assignedPlayer && assignedPlayer.nickname != "")
        {
            layoutElement.ignoreLayout = false;
            group.alpha = 1;
            nicknameTxt.text = placeInScoreboard.ToString() + ". " + assignedPlayer.nickname;
            scoreTxt.text = LocalizationManager.GetTranslation("score") + ": " + playerScore.ToString();
        }
        else
        {
            // ignoreLayout together with zero alpha both hides the row and removes its space, so
            // the layout closes the gap.
            layoutElement.ignoreLayout = true;
            group.alpha = 0;
        }
    }
}
