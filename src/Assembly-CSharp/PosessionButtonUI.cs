/*
 * Shows one possession in a list, filled from the tagged Posession component whose number matches
 * posessionNumber; the match is cached after the first enable. Each enable refreshes the name,
 * image and checkmark, and clicking hands the number to the tips routines.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PosessionButtonUI : MonoBehaviour
{
    public string posessionNumber;
    public TextMeshProUGUI posessionNameTxt;
    public Image posessionImg;
    public GameObject completedCheckmark;
    public TipsRoutines tips;

    Posession posession;

    private void OnEnable()
    {
        // The tag search runs only while nothing is cached; if several objects share the number,
        // the last match found is kept.
        if (posession == null)
        {
            foreach (GameObject ps in GameObject.FindGameObjectsWithTag("PosessionScript"))
            {
                if (ps.GetComponent<Posession>().posessionNumber == posessionNumber)
                {
                    posession = ps.GetComponent<Posession>();
                }
            }
        }

        if (posession.unavailable)
        {
            gameObject.SetActive(false);
        }

        if (posession.translateName)
        {
            posessionNameTxt.text = posession.posessionNumber + " - " + I2.Loc.LocalizationManager.GetTranslation(posession.possesionName);
        }
        else
        {
            posessionNameTxt.text = posession.posessionNumber + " - " + posession.possesionName;
        }

        completedCheckmark.SetActive(posession.rewardsClaimed);
        posessionImg.sprite = posession.posessionImage;
    }

    public void SelectPosession()
    {
        tips.SelectPosession(posessionNumber);
    }
}
