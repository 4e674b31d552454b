using EasyRoads3D;
using I2.Loc;
using Newtonsoft.Json;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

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
