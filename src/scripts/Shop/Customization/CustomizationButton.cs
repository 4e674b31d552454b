/*
 * Shop button that shows the localized name of its shop item and, on click, hands itself to the
 * customization website's ClickOnTool.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class CustomizationButton : MonoBehaviour
{
    public CustomizationWebsite customizationWebsite;
    public string toolPref;
    public Vector3 extraOffset;

    public ShopButton itemShopButton;

    public TextMeshProUGUI itemNameTxt;

    void Start()
    {
        itemNameTxt.text = LocalizationManager.GetTranslation(itemShopButton.assignedItem.itemName);
    }

    public void Click()
    {
        customizationWebsite.ClickOnTool(this);
    }
}
