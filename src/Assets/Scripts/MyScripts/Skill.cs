/*
 * Holds one skill's configured effects and its learned flag. SaveSkill and LoadSkill store that
 * flag through ES3 under skillID using the caller's settings. GenerateID makes a new random key,
 * so state saved under the old key is no longer found by LoadSkill.
 */
using System.Collections.Generic;
using UnityEngine;
using com.cyborgAssets.inspectorButtonPro;

public class Skill : MonoBehaviour
{
    private const string glyphs = "abcdefghijklmnopqrstuvwxyz0123456789!@#$%^&*";
    public string skillID;
    public string skillName;

    public bool defaultLearnedState;
    public List<string> skillPerks;
    public Sprite skillImage;
    public Skill otherSkillRequired;

    [Header("What Do")]
    public int extraItemSlots;
    public int increaseDistanceToSpotNPC;
    public int increaseNPCHighlightTime;
    public int increaseRoutineDisplay;
    public int increaseMaxStack;
    public bool decreaseLockpickDifficulty;
    public bool viewAlarmsOnDoors;
    public bool viewLootValue;
    public float increaseDistDetectCameras;
    public float increaseChanceToUnlockElectronic;
    public float increaseThrowForce;
    public float increaseXPGain;
    public float increaseSlowOpenSpeed;
    public float increaseAttackDamage;
    public List<Item> makeItemsStackable;

    public bool setLedgeSensorPosition;
    public Vector3 ledgeSensorPos;

    public float increaseRunSpeed;
    public float increaseCrouchSpeed;
    public float increaseJumpHeight;
    public float increaseStamina;
    public float decreaseNoiseRange;
    public float decreaseNoisePower;

    public float decreaseToolDamage;

    public float decreaseDetectRange;
    public float decreaseDetectSpeed;

    public bool unlockNPCRoutines;
    public bool dontDestroySkillBooks;

    public bool isLearned;

    public void SaveSkill(ES3Settings saveSettings)
    {
        // The key is skillID, so two skills with the same ID overwrite each other's saved flag.
        ES3.Save<bool>(skillID, isLearned, saveSettings);
    }
    public void LoadSkill(ES3Settings saveSettings)
    {
        // If nothing is stored under skillID yet, ES3 returns defaultLearnedState.
        isLearned = ES3.Load<bool>(skillID, defaultLearnedState, saveSettings);
    }

    [ProButton]
    public void GenerateID()
    {
        skillID = "";
        // Builds nine characters, each picked uniformly from the 44 glyphs; Random.Range's upper
        // bound is exclusive, so every index stays within range.
        for (int j = 0; j < 9; j++)
        {
            skillID += glyphs[Random.Range(0, glyphs.Length)];

        }
    }
}
