/*
 * Fills a shared card of name, description and image from a skill, a special ability or a world
 * reward. Each text is translated through I2 Localization, and each description line gets
 * TextMeshPro sprite 0 as a prefix. SetWorldReward only replaces the description.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkillUI : MonoBehaviour
{
    public TextMeshProUGUI skillName;
    public TextMeshProUGUI skillDesc;
    public Image skillImage;

    public void SetSkill(Skill skill)
    {
        skillName.text = I2.Loc.LocalizationManager.GetTranslation(skill.skillName);

        skillDesc.text = "";
        for (int i = 0; i < skill.skillPerks.Count; i++)
        {
            skillDesc.text += "<sprite=0> " + I2.Loc.LocalizationManager.GetTranslation(skill.skillPerks[i]);
            // Perks are joined by newlines, with none after the last one.
            if (i < skill.skillPerks.Count - 1)
            {
                skillDesc.text += "\n";
            }
        }

        skillImage.sprite = skill.skillImage;
    }

    public void SetAbility(SpecialAbility ability)
    {
        skillName.text = I2.Loc.LocalizationManager.GetTranslation(ability.abilityName);

        skillDesc.text = "<sprite=0> " + I2.Loc.LocalizationManager.GetTranslation(ability.abilityDesc);

        skillImage.sprite = ability.abilityImage;
    }

    public void SetWorldReward(VictoryReward reward)
    {
        skillDesc.text = "<sprite=0> " + I2.Loc.LocalizationManager.GetTranslation(reward.rewardDesc);
    }
}
