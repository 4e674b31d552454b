/*
 * Shows one VictoryReward on a card as translated text and a sprite, and passes this card to the
 * VictoryManager when selected.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VictoryRewardUI : MonoBehaviour
{
    public VictoryManager victoryManager;

    public VictoryReward assignedReward;

    public TextMeshProUGUI rewardTxt;

    public Image rewardImage;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void SelectReward()
    {
        victoryManager.SelectReward(this);
    }

    public void AssignReward(VictoryReward reward)
    {
        assignedReward = reward;
        // rewardDesc is used as an I2 Localization term, not shown directly.
        rewardTxt.text = LocalizationManager.GetTranslation(assignedReward.rewardDesc);

        // With no reward sprite, the Image keeps whatever sprite it already had.
        if(assignedReward.rewardImage != null)
        {
            rewardImage.sprite = assignedReward.rewardImage;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
