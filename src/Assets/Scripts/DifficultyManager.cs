/*
 * Holds the list of difficulty presets and applies the selected one to police and NPCs, adjusted
 * by the active bonuses and penalties. currentPreset is a networked index into presets, so every
 * peer reads the same preset, and its position in the list also serves as the rank that NPC arming
 * is compared against. ApplyDifficultyToNPCs sets police timing on the calling peer and, on the
 * state authority, passes each NPC-tagged object to ApplyDifficultyToNPC, which changes a given
 * NPC only once. A timed extra awareness mode raises the sight and distance multipliers until a
 * set game-clock hour, checked each frame in Update, with messages sent to all players.
 */
using System.Collections.Generic;
using UnityEngine;
using Fusion;
using System.Linq;

#region Presets
[System.Serializable]
public class DifficultyPreset
{
    public string difName = "Casual";
    public Color32 nameColor = Color.white;
    public List<string> descriptions;
    public float baseCut = 25f;

    public bool isLocked = false;
    public string requiredPrefToUnlock;

    public string sendMessageOnComplete = "assignment_normal_completed";

    [Header("Police")]
    public int extraAwarenessHours = 2;
    public int baseChanceForVIPItems = 5;
    public int policeCheckAmount = 3;

    [Header("NPCs")]
    public float npcHealthMultiplier = 1;
    public float npcSpotMultiplier = 1;
    public float npcHearMultiplier = 1;
    public float npcDisturbanceToCallCops = 75f;
    public float dmgToPlayerMultiplier = 1;
    public float detectDistanceMultiplier = 1;
    public float hearDistanceMultiplier = 1;
    public float npcStaminaMultiplier = 1f;
    public float npcAttackSpeedMultiplier = 1f;
    public float npcShootDistanceMultiplier = 1f;
    public float npcSightAngle = 75;
    public float npcLosePlayerTime = 2f;
    public int minItemValueToNotice = 250;
    public float policeSpawnTime = 2;

    public bool policemanWander = false;

    public float dayCycleLength = 23f;

    public bool openedDoorsAlertNPCs = false;
    public bool stolenItemsAlertNPCs = false;

    public bool NPCsCanSeeAtGlimpse = false;
    public bool disableNPCAngerUI = false;
    public bool disableVisibilityHint = false;
    public bool hidePoliceSearchArea = false;
    public bool spawnPoliceDrones = false;
    public int minWantedLevel = 1;
    public int maxWantedLevel = 3;
    public int baseChanceForGoldenCards = 15;
    public int baseChanceForSkillMagazines = 8;
    public int baseChanceForUpgrades = 5;
}
#endregion
public class DifficultyManager : NetworkBehaviour
{
    public List<DifficultyPreset> presets;

    public bool difficultyLocked { get; set; }

    /// <summary>
    /// Index into presets; it must stay within the list, or every preset lookup in this class
    /// throws.
    /// </summary>
    [Networked] public int currentPreset { get; set; }

    public bool extraAwarenessActive;
    /// <summary>
    /// Game-clock hour, 0 to 23, at which extra awareness ends; it only matters while
    /// extraAwarenessActive is true.
    /// </summary>
    private int expireHour;

    public void ApplyDifficultyToNPCs()
    {
        PoliceManager manager = WorldManager.Instance.policeManager;

        if (manager == null)
            return;

        // Police values are set on whichever peer calls this method, while the NPC changes are
        // made only by the state authority.
        manager.timeToSpawnPolice = presets[currentPreset].policeSpawnTime;
        manager.maxChaseLevel = presets[currentPreset].maxWantedLevel;

        if (HasStateAuthority)
        {
            // Every object tagged NPC is expected to carry an NPC component, since
            // ApplyDifficultyToNPC reads it without a null check.
            GameObject[] npcs = GameObject.FindGameObjectsWithTag("NPC");

            foreach (GameObject npc in npcs)
            {
                ApplyDifficultyToNPC(npc);
            }
        }
    }



    /// <summary>
    /// Set to the awareness multiplier while extra awareness is on, and back to 1 when it ends.
    /// </summary>
    public float extraSightMulti = 1f;
    public float extraDistMulti = 1f;

    public int GetPoliceCheckAmount()
    {
        int amount = GetCurrentPreset().policeCheckAmount;

        foreach(BonusPenalty b in WorldManager.Instance.bonusManager.allBonuses)
        {
            if(b.isActive && b.reducePoliceSearchPointsBy > 0)
            {
                // Example: a preset value of 3 with two active bonuses that each reduce by 1
                // returns 1; nothing clamps the result, so it can reach zero or below.
                amount -= b.reducePoliceSearchPointsBy;
            }
        }

        return amount;
    }

    #region Extra Awareness Section
    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_ExtraAwarenessMessage(int untilTime)
    {
        if (WorldManager.Instance.localPlayer != null)
        {
            WorldManager.Instance.localPlayer.sfxSource.PlayOneShot(WorldManager.Instance.bonusManager.penaltyClip);
            WorldManager.Instance.localPlayer.ShowMessage(I2.Loc.LocalizationManager.GetTranslation("extra awareness desc") + " " + untilTime.ToString() + ":00", 5.5f, "bad");
        }
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_DisabledAwarenessMessage()
    {
        if (WorldManager.Instance.localPlayer != null)
        {
            WorldManager.Instance.localPlayer.ShowMessage(I2.Loc.LocalizationManager.GetTranslation("extra awareness off"), 3.5f, "normal");
        }
    }

    public void ActivateExtraAwareness(int expireInHours, float multi)
    {
        extraSightMulti = multi;
        extraDistMulti = multi;

        // The minute arithmetic reduces to the current hour plus expireInHours, and the modulo
        // wraps past midnight. Example: hour 22 plus 4 gives 26, which is stored as 2 and shown as
        // 2:00.
        int expHour = (int)Mathf.Round(((WorldManager.Instance.enviro.Time.hours * 60) + expireInHours * 60) / 60f);

        expHour %= 24;

        extraAwarenessActive = true;
        expireHour = expHour;

        // This RPC may only be sent from the state authority, so activation is expected there. The
        // multipliers and the expiry are plain fields, kept only on the calling peer.
        RPC_ExtraAwarenessMessage(expHour);
    }

    public void DeactivateExtraAwareness()
    {
        extraSightMulti = 1;
        extraDistMulti = 1;
        extraAwarenessActive = false;

        RPC_DisabledAwarenessMessage();
    }
    private void Update()
    {
        if(extraAwarenessActive)
        {
            // This needs an exact hour match, so an expiry equal to the current hour (for example,
            // expireInHours of 24) ends the mode on the next frame. Because the mode is then
            // cleared, it ends only once.
            if(WorldManager.Instance.enviro.Time.hours == expireHour)
            {
                DeactivateExtraAwareness();
            }
        }
    }
    #endregion
    public DifficultyPreset GetCurrentPreset()
    {
        return presets[currentPreset];
    }

    public void ApplyDifficultyToNPC(GameObject npc)
    {
        NPC _npc = npc.GetComponent<NPC>();

        // The flag stops a second call from compounding the multiplied fields below, such as
        // maxHealth and maxStamina.
        if (!_npc.difficultyApplied)
        {
            float extraSight = 0;
            float extraHear = 0;
            float extraAim = 1f;

            bool doorsDontAlert = !presets[currentPreset].openedDoorsAlertNPCs;
            bool stolenItemsDontAlert = !presets[currentPreset].stolenItemsAlertNPCs;

            _npc.attackSpeedMulti *= presets[currentPreset].npcAttackSpeedMultiplier;
            _npc.maxStamina *= presets[currentPreset].npcStaminaMultiplier;
            // Stamina is refilled to the scaled maximum, so the NPC starts at full stamina.
            _npc.currentStamina = _npc.maxStamina;
            _npc.disturbanceToCallCops = presets[currentPreset].npcDisturbanceToCallCops;

            foreach (BonusPenalty p in WorldManager.Instance.bonusManager.allBonuses)
            {
                if (p.isActive)
                {
                    // Aim multipliers from active bonuses multiply together, while sight and
                    // hearing reductions add up and are then subtracted from the preset
                    // multipliers.
                    extraAim *= p.NPCAimMultiplier;
                    extraSight += p.NPCSightReduce;
                    extraHear += p.NPCHearReduce;

                    // Once the preset or any active bonus makes a flag true, it stays true, so
                    // each flag ends up as an OR over all sources.
                    if (!doorsDontAlert)
                        doorsDontAlert = p.npcsDontNoticeOpenDoors;

                    if (!stolenItemsDontAlert)
                        stolenItemsDontAlert = p.npcsDontNoticeStolenItems;
                }
            }


            _npc.difficultyApplied = true;
            _npc.aimAccuracy *= extraAim;
            _npc.shootDistance *= presets[currentPreset].npcShootDistanceMultiplier;
            _npc.maxLookAngle = presets[currentPreset].npcSightAngle;
            _npc.losePlayerTime = presets[currentPreset].npcLosePlayerTime;
            _npc.dontNoticeOpenDoors = doorsDontAlert;
            _npc.dontNoticeStolenItems = stolenItemsDontAlert;

            // Both maximum and current health are scaled, which keeps the NPC's health ratio
            // unchanged.
            _npc.maxHealth *= presets[currentPreset].npcHealthMultiplier;
            _npc.health *= presets[currentPreset].npcHealthMultiplier;

            // Example: a spot multiplier of 1 with active sight reductions of 0.1 and 0.2 gives
            // 0.7.
            _npc.extraSightMultiplier = (presets[currentPreset].npcSpotMultiplier - extraSight);
            _npc.extraHearingMultiplier = (presets[currentPreset].npcHearMultiplier - extraHear);

            // This compares against the preset index, so presets must be ordered by rank. Example:
            // minDifficultyToBeArmed 2 at preset 1 disarms the NPC, while at preset 2 or above an
            // armed NPC is marked wasArmed.
            if (_npc.minDifficultyToBeArmed > currentPreset && _npc.hasWeapon)
                _npc.hasWeapon = false;
            else
            {
                if (_npc.hasWeapon)
                {
                    _npc.wasArmed = true;
                }
            }

            // Once this reward is unlocked, relockDoors is turned off for every NPC processed
            // here.
            if (WorldManager.Instance.victoryManager.CheckIfRewardUnlocked("npcDoorsReward"))
                _npc.relockDoors = false;
        }
    }
}
