/*
 * A list button bound to one hideout item: it shows the item's translated name and, when clicked
 * with an item assigned, hands itself to the terminal and opens page 6.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class HideoutItemButton : MonoBehaviour
{
    public TerminalMinigame terminal;
    public Pickupable item;

    public TextMeshProUGUI txt;

    public void AssignItem(Pickupable p)
    {
        item = p;
        txt.text = LocalizationManager.GetTranslation(item.assignedItem.itemName, true, 0, true, false, null, null, true);
    }

    public void Click()
    {
        if(item != null)
        {
            terminal.SelectHideoutItem(this);
            terminal.OpenPage(6);
        }
    }
}
