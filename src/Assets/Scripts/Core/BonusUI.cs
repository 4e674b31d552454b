/*
 * Fills a bonus or penalty card from a BonusPenalty. The name and description are used as keys for
 * LocalizationManager.GetTranslation, the picture is copied over, and the name colour and clock
 * icon follow the bonus flags.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using TMPro;

public class BonusUI : MonoBehaviour
{

    public TextMeshProUGUI bonusNameTxt;
    public TextMeshProUGUI bonusDescTxt;

    public Image bonusImage;
    public Image clockImage;

    public Color32 goodCol;
    public Color32 penaltyCol;

    public void AssignBonus(BonusPenalty bonus){

        bonusNameTxt.text =LocalizationManager.GetTranslation(bonus.bonusName); 

        // The TextMeshPro sprite tag puts sprite 0 of the text's sprite asset in front of the
        // translated description.
        bonusDescTxt.text = "<sprite=0> " + LocalizationManager.GetTranslation(bonus.bonusDesc); 

        bonusImage.sprite = bonus.bonusImage;

        if (bonus.resetAfterNextQuota){
            clockImage.enabled = true;
        }else{
            clockImage.enabled = false;
        }

        if(bonus.isPenalty){
            bonusNameTxt.color = penaltyCol;
        }else{
            bonusNameTxt.color = goodCol;
        }

    }

}
