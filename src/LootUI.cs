/*
 * Fills a loot label with the item's translated name, adds tags for locked or heavily damaged
 * loot, and shows a dollar price. After six seconds it removes the label and refreshes the layout.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using I2.Loc;

public class LootUI : MonoBehaviour
{
    public RefreshLayoutUI layout;

    public TextMeshProUGUI nameTxt;

    public TextMeshProUGUI priceTxt;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(6f);
        Destroy(base.gameObject);
        layout.Refresh();
    }

    public void AssignLoot(Pickupable item)
    {
        nameTxt.text = LocalizationManager.GetTranslation(item.assignedItem.itemName);
        if (item.assignedItem.isElectronicallyLocked)
        {
            nameTxt.text = nameTxt.text + " [" + LocalizationManager.GetTranslation("locked") + "]";
        }
        if (item.assignedItem.isLoot && item.currentDamage >= 75f)
        {
            nameTxt.text = nameTxt.text + " [" + LocalizationManager.GetTranslation("damaged") + "]";
        }
        // WorldManager computes the price, adjusting the base value for current damage and for
        // whether the item has to be carried.
        int num = WorldManager.Instance.ReturnItemValueDamaged((int)item.assignedItem.value, item.currentDamage, item.assignedItem.hasToBeCarried);
        priceTxt.text = "$" + num;
    }
}
