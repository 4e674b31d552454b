/*
 * Tracks the player's level, experience and skill points, and turns the learned skills into a flat
 * set of public perk values. ReceiveXP scales incoming experience by furniture, skill and
 * active-bonus multipliers. Update then converts surplus experience into a level and a skill
 * point, at most one level per frame. LearnSkill marks a skill learned and spends a point, then
 * calls CheckSkills to rebuild every perk total before the player bonuses and inventory slots are
 * recomputed. SaveSkills and LoadSkills persist progress with Easy Save and let each Skill store
 * its own state; LoadSkills does not call CheckSkills itself.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class PlayerSkills : MonoBehaviour
{
    [Header("Player experience")]
    public int currentLevel = 1;
    public int currentExperience { get; set; }
    public int nextLevelExperience = 25;
    public int skillPoints;

    /// <summary>
    /// CheckSkills overwrites every perk value below from a fixed baseline, so these inspector
    /// defaults only hold until it first runs. Some of those baselines differ from the defaults:
    /// distanceToSpotNPCs becomes 2, maxStack 1 and the ledge sensor height 1.
    /// </summary>
    [Header("Skill perks")]
    public int extraItemSlots;
    public int distanceToSpotNPCs;
    public int highlightTimeNPC = 15;
    public int maxRoutineDisplay = 2;
    public int criticalHitChance = 5;
    public int maxStack = 2;
    public float distanceToDetectCamera = 0;
    public float chanceToUnlockElectronic = 0;
    public float increasedRunSpeed;
    public float increasedCrouchSpeed;
    public float increasedJumpHeight;
    public float increasedStamina;
    public float increaseAttackDamage;
    public float decreaseNoiseRange;
    public float decreaseNoisePower;
    public float decreaseDetectRange;
    public float decreaseDetectSpeed;
    public float toolDamageMulti = 1;
    public float increaseXPGain = 0;


    public float throwWeaponForce;
    public float slowOpeningSpeed;
    /// <summary>
    /// CheckSkills copies this onto the player's high ledge sensor as its local position.
    /// </summary>
    public Vector3 setLedgeSensorPos = new Vector3(0,1.3f,0);

    public bool canViewNPCRoutines;
    public bool decreasedLockpickDifficulty { get; set; }

    public bool dontDestroySkillBooks;
    public bool viewAlarmsOnDoors;
    public bool viewLootValue;
    public bool toolRepairLimitIncreased;

    [Header("Skill list")]
    public List<Skill> skills;

    [Header("Refs")]
    public FPP_Player player;
    public PlayerInventory inventory;
    public AudioClip learnBookSound;
    public AudioClip learnSkillClip;

    public void SaveSkills()
    {
        // These keys must match the ones read back in LoadSkills.
        ES3Settings saveSettings = new ES3Settings(ES3.Location.File);

        ES3.Save<int>("Level", currentLevel, saveSettings);
        ES3.Save<int>("XP", currentExperience, saveSettings);
        ES3.Save<int>("NextXP", nextLevelExperience, saveSettings);

        ES3.Save<int>("SkillPoints", skillPoints, saveSettings);

        for (int i = 0; i < skills.Count; i++)
        {
            skills[i].SaveSkill(saveSettings);
        }
    }

    public void LoadSkills()
    {
        ES3Settings saveSettings = new ES3Settings(ES3.Location.File);

        // The fallback values (level 1, 0 XP, 25 needed) match the field defaults, so a missing
        // save yields a fresh character.
        currentLevel = ES3.Load<int>("Level", 1, saveSettings);

        currentExperience = ES3.Load<int>("XP", 0, saveSettings);
        nextLevelExperience = ES3.Load<int>("NextXP", 25, saveSettings);

        skillPoints = ES3.Load<int>("SkillPoints", 0, saveSettings);

        // Negative stored experience is clamped to zero.
        if (currentExperience < 0)
        {
            currentExperience = 0;
        }

        for (int i = 0; i < skills.Count; i++)
        {
            skills[i].LoadSkill(saveSettings);
        }
    }

    /// <summary>
    /// The loop stops at the first matching ID. If nothing matches, the sounds, point spend and
    /// rebuild still run, and the message shows an empty name.
    /// </summary>
    public void LearnSkill(string skillID)
    {
        string name = "";
        for (int i = 0; i < skills.Count; i++)
        {
            if(skills[i].skillID == skillID)
            {
                skills[i].isLearned = true;
                name = skills[i].skillName;
                break;
            }
        }

        player.sfxSource.PlayOneShot(learnBookSound, 0.75f);
        player.sfxSource.PlayOneShot(learnSkillClip, 0.5f);

        skillPoints--;
        player.WM.skillsLearned++;
        player.WM.CheckAchievements();
        // CheckSkills runs before CalculateBonusesToPlayer and CheckSlots so that both are called
        // after the perk totals have been rebuilt.
        CheckSkills();
        player.CalculateBonusesToPlayer();
        inventory.CheckSlots(false);
        TryRefreshComputerSkills();

        player.ShowMessage(LocalizationManager.GetTranslation("new skill learned") + ": " + LocalizationManager.GetTranslation(name), 5, "good", false);
    }

    /// <summary>
    /// Returns false only when the matching skill has a prerequisite that is not learned yet, and
    /// shows a message in that case. Unknown IDs and skills with no prerequisite return true. Skill
    /// points and whether the skill is already learned are not checked.
    /// </summary>
    public bool CheckIfCanLearnSkill(string skillID)
    {
        bool can = true;

        for (int i = 0; i < skills.Count; i++)
        {
            if (skills[i].skillID == skillID)
            {
                if (skills[i].otherSkillRequired != null && !CheckIfSkillLearned(skills[i].otherSkillRequired.skillID))
                {
                    player.ShowMessage(LocalizationManager.GetTranslation("required skill") + ": " + LocalizationManager.GetTranslation(skills[i].otherSkillRequired.skillName), 3.5f, "bad", true);
                    can = false;
                }
            }
        }

        return can;
    }

    /// <summary>
    /// Respawns the skill and ability lists on the object tagged PlayerStats. Every exception is
    /// swallowed, including the one raised when no such object exists.
    /// </summary>
    public void TryRefreshComputerSkills()
    {
        try
        {
            PlayerStats stats = GameObject.FindGameObjectWithTag("PlayerStats").GetComponent<PlayerStats>();

            stats.SpawnSkills();
            stats.SpawnAbilities();
        }
        catch
        {

        }
    }

    /// <summary>
    /// Scans the whole list without breaking, so with duplicate IDs the result is true if any copy
    /// is learned.
    /// </summary>
    public bool CheckIfSkillLearned(string skillID)
    {
        bool isLearned = false;

        for (int i = 0; i < skills.Count; i++)
        {
            if (skills[i].skillID == skillID)
            {
                if(skills[i].isLearned)
                {
                    isLearned = true;
                }
            }
        }
        return isLearned;
    }

    /// <summary>
    /// An empty skill list counts as all learned.
    /// </summary>
    public bool CheckIfAllSkillsLearned()
    {
        bool isLearned = true;

        for (int i = 0; i < skills.Count; i++)
        {
            if (!skills[i].isLearned)
            {
               isLearned = false;
            }
        }
        return isLearned;
    }

    /// <summary>
    /// Returns the name of the last matching skill, or an empty string if none matches.
    /// </summary>
    public string ReturnSkillName(string skillID)
    {
        string name = "";
        for (int i = 0; i < skills.Count; i++)
        {
            if (skills[i].skillID == skillID)
            {
                name = skills[i].skillName;
            }
        }
        return name;
    }

    /// <summary>
    /// Rebuilds every perk from its baseline by summing the fields of each learned skill. For
    /// example, two learned skills giving 1 extra slot each produce extraItemSlots 2.
    /// toolDamageMulti is the exception: it is reduced instead, so decreaseToolDamage values of 0.2
    /// and 0.1 give 0.7. Attack damage starts from the furniture manager's bonus rather than zero.
    /// </summary>
    public void CheckSkills()
    {
        extraItemSlots = 0;
        distanceToSpotNPCs = 2;
        highlightTimeNPC = 15;
        maxRoutineDisplay = 2;
        increasedJumpHeight = 0;
        increasedRunSpeed = 0;
        increasedStamina = 0;
        increasedCrouchSpeed = 0;
        distanceToDetectCamera = 0;
        chanceToUnlockElectronic = 0;
        slowOpeningSpeed = 1.2f;
        throwWeaponForce = 13.5f;
        increaseAttackDamage = player.WM.furnitureManager.attackPowerBonus;
        increaseXPGain = 0;
        maxStack = 1;
        decreaseNoiseRange = 0;
        decreaseNoisePower = 0;
        decreaseDetectRange = 0;
        decreaseDetectSpeed = 0;
        toolDamageMulti = 1f;
        setLedgeSensorPos = new Vector3(0, 1f, 0);

        dontDestroySkillBooks = false;
        canViewNPCRoutines = false;
        viewAlarmsOnDoors = false;
        viewLootValue = false;
        toolRepairLimitIncreased = false;
        decreasedLockpickDifficulty = false;

        for (int i = 0; i < skills.Count; i++)
        {
            if(skills[i].isLearned)
            {
                extraItemSlots += skills[i].extraItemSlots;
                highlightTimeNPC += skills[i].increaseNPCHighlightTime;
                distanceToSpotNPCs += skills[i].increaseDistanceToSpotNPC;
                maxRoutineDisplay += skills[i].increaseRoutineDisplay;
                increasedStamina += skills[i].increaseStamina;
                increasedRunSpeed += skills[i].increaseRunSpeed;
                increasedJumpHeight += skills[i].increaseJumpHeight;
                increasedCrouchSpeed += skills[i].increaseCrouchSpeed;
                distanceToDetectCamera += skills[i].increaseDistDetectCameras;
                chanceToUnlockElectronic += skills[i].increaseChanceToUnlockElectronic;
                slowOpeningSpeed += skills[i].increaseSlowOpenSpeed;
                throwWeaponForce += skills[i].increaseThrowForce;
                decreaseNoiseRange += skills[i].decreaseNoiseRange;
                decreaseNoisePower += skills[i].decreaseNoisePower;
                decreaseDetectRange += skills[i].decreaseDetectRange;
                decreaseDetectSpeed += skills[i].decreaseDetectSpeed;
                increaseAttackDamage += skills[i].increaseAttackDamage;
                increaseXPGain += skills[i].increaseXPGain;
                toolDamageMulti -= skills[i].decreaseToolDamage;
                maxStack += skills[i].increaseMaxStack;

                if(skills[i].viewAlarmsOnDoors)
                {
                    viewAlarmsOnDoors = true;
                }
                if(skills[i].viewLootValue)
                {
                    viewLootValue = true;
                }
                if(skills[i].dontDestroySkillBooks)
                {
                    dontDestroySkillBooks = true;
                }
                if(skills[i].decreaseLockpickDifficulty)
                {
                    decreasedLockpickDifficulty = true;
                }
                // Item objects are shared, so a learned skill sets canStack true and an unlearned
                // one sets it false. If one item sits in both kinds of list, the later skill in
                // the list decides.
                if(skills[i].makeItemsStackable.Count > 0)
                {
                    foreach(Item item in skills[i].makeItemsStackable)
                    {
                        item.canStack = true;
                    }
                }
                // When several learned skills set a ledge position, the last one in the list wins.
                if(skills[i].setLedgeSensorPosition)
                {
                    setLedgeSensorPos = skills[i].ledgeSensorPos;
                }
                if(skills[i].unlockNPCRoutines)
                {
                    canViewNPCRoutines = true;
                }
            }
            else
            {
                if (skills[i].makeItemsStackable.Count > 0)
                {
                    foreach (Item item in skills[i].makeItemsStackable)
                    {
                        item.canStack = false;
                    }
                }
            }
        }
        player.highLedgeSensor.transform.localPosition = setLedgeSensorPos;
    }

    /// <summary>
    /// The multiplier is 1 plus the furniture XP bonus, the skills' increaseXPGain and each active
    /// bonus's increaseXPGain. For example, 10 XP with bonuses of 0.1, 0.2 and 0.2 gives a
    /// multiplier of 1.5, which adds 15 XP after rounding.
    /// </summary>
    public void ReceiveXP(int amount)
    {
        float exp = amount;
        float multi = 1 + WorldManager.Instance.furnitureManager.bonusXPGain + increaseXPGain;

        foreach (BonusPenalty bonus in WorldManager.Instance.bonusManager.allBonuses)
        {
            if (bonus.isActive)
            {
                multi += bonus.increaseXPGain;
            }
        }
        exp *= multi;
        currentExperience += Mathf.RoundToInt(exp);
    }

    /// <summary>
    /// Only one level is granted per frame, so a large XP gain levels up over several consecutive
    /// frames.
    /// </summary>
    private void Update()
    {
        if (currentExperience >= nextLevelExperience)
        {
            currentLevel++;
            skillPoints++;

            // The surplus carries over. The new requirement adds 25 times the new level: at level
            // 1 with 25 needed, 30 XP gives level 2 with 5 XP and 75 needed, and level 3 then
            // needs 150.
            currentExperience -= nextLevelExperience;

            float total = nextLevelExperience + (currentLevel * 25);

            nextLevelExperience = Mathf.RoundToInt(total);

            player.ShowMessage(LocalizationManager.GetTranslation("leveled up"), 4.5f, "good", false);
        }
    }
}
