/*
 * Keeps the player's list of special abilities. It looks them up by ID, tracks their unlock and
 * used-up flags, and saves or loads those flags through ES3 at its cache location. ActivateAbility
 * runs guard checks (blocked area, no chase to call off, empty inventory) before it marks an
 * ability used, then applies each effect flag the ability has set and shows a translated message.
 * ResetCooldowns clears used-up flags per game or per quota. The state lives on the SpecialAbility
 * components, so the selector UI reads the same flags this class writes.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class AbilitiesManager : MonoBehaviour
{
    public FPP_Player player;
    public List<SpecialAbility> abilities;
    public AudioClip activateSound;

    /// <summary>
    /// Returns the name of the last matching ability, because the loop keeps scanning after a hit.
    /// An unknown ID yields an empty string.
    /// </summary>
    public string GetAbilityName(string abilityID)
    {
        string abilityName = "";
        foreach (var ability in abilities)
        {
            if (ability.abilityID == abilityID)
            {
                abilityName = ability.abilityName;
            }
        }
        return abilityName;
    }

    /// <summary>
    /// Returns the first match, or null when no ability has that ID, so callers must check for
    /// null.
    /// </summary>
    public SpecialAbility GetAbility (string abilityID)
    {
        SpecialAbility foundAbility = null;
        foreach (var ability in abilities)
        {
            if (abilityID == ability.abilityID)
            {
                return ability;
            }
        }
        return foundAbility;
    }

    /// <summary>
    /// Every entry with a matching ID is unlocked, and then the whole list is scanned again. For
    /// example, with three abilities of which two are already unlocked, unlocking the third leaves
    /// allUnlocked true and grants the achievement. An empty list also counts as all unlocked.
    /// </summary>
    public void UnlockAbility(string abilityID)
    {
        foreach (var ability in abilities)
        {
            if (ability.abilityID == abilityID)
            {
                ability.isUnlocked = true;
            }
        }

        bool allUnlocked = true;
        foreach (var ability in abilities)
        {
            if (!ability.isUnlocked)
            {
                allUnlocked = false;
            }
        }

        if (allUnlocked)
        {
            SteamAchievementManager.UnlockAchievement("ALL_ABILITIES");
        }
    }

    /// <summary>
    /// True only when some entry with that ID is unlocked. Unknown IDs give false.
    /// </summary>
    public bool CheckIfUnlocked(string abilityID)
    {
        bool unlocked = false;
        foreach (var ability in abilities)
        {
            if (ability.abilityID == abilityID && ability.isUnlocked)
            {
                unlocked = true;
            }
        }
        return unlocked;
    }

    /// <summary>
    /// Load and save both use ES3's cache location. Each ability reads and writes its own keys,
    /// which are derived from its ID.
    /// </summary>
    public void LoadAbilities()
    {
        ES3Settings settings = new ES3Settings(ES3.Location.Cache);
        foreach (var ability in abilities)
        {
            ability.LoadAbility(settings);
        }
    }

    /// <summary>
    /// Clears only the unlock flags; usedUp and blockFromUse keep their values.
    /// </summary>
    public void ResetAbilities()
    {
        foreach (var ability in abilities)
        {
            ability.isUnlocked = false;
        }
    }

    public void SaveAbilities()
    {
        ES3Settings settings = new ES3Settings(ES3.Location.Cache);
        foreach (var ability in abilities)
        {
            ability.SaveAbility(settings);
        }
    }

    /// <summary>
    /// Stops at the first matching ID, whereas UnlockAbility touches every match.
    /// </summary>
    public void ResetAbilityCooldown(string abilityID)
    {
        foreach (var ability in abilities)
        {
            if (ability.abilityID == abilityID)
            {
                ability.usedUp = false;
                return;
            }
        }
    }

    /// <summary>
    /// A per-game reset, or a game mode with noVictoryConditions, clears usedUp on every ability.
    /// Otherwise a per-quota call clears only abilities marked resetPerQuota, and a call with both
    /// flags false changes nothing. For example, with perQuota true in a normal mode, an ability
    /// whose resetPerQuota is false stays used up.
    /// </summary>
    public void ResetCooldowns(bool perQuota, bool perGame)
    {
        bool reset = false;
        if (perGame)
        {
            reset = true;
        }
        else if (WorldManager.Instance.gameModes.GetGameMode().noVictoryConditions)
        {
            reset = true;
        }

        foreach (var ability in abilities)
        {
            if (reset)
            {
                ability.usedUp = false;
            }
            else
            {
                if (perQuota)
                {
                    if (ability.resetPerQuota)
                    {
                        ability.usedUp = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets blockFromUse on every ability; nothing in this class clears it. The selector disables
    /// the buttons of blocked abilities.
    /// </summary>
    public void DeactivateAllAbilities()
    {
        foreach (var ability in abilities)
        {
            ability.blockFromUse = true;
        }
    }

    /// <summary>
    /// Takes the first ability with the ID, then runs guards that can return before anything is
    /// spent. The ability is marked used and its effects applied only after all the guards pass.
    /// </summary>
    public void ActivateAbility(string abilityID)
    {
        SpecialAbility myAbility = null;
        foreach (var ability in abilities)
        {
            if (ability.abilityID == abilityID)
            {
                myAbility = ability;
                break;
            }
        }

        // When the world blocks abilities, only abilities flagged canUseAnywhere get through. Any
        // other ability shows a message for 3.5 seconds and usedUp stays unchanged.
        if (player.WM.blockAbilities)
        {
            if (!myAbility.canUseAnywhere)
            {
                player.ShowMessage(LocalizationManager.GetTranslation("cant use abilities here"), 3.5f);
                return;
            }    
        }

        // Calling off the police is refused while the chase level is zero or lower, so the ability
        // is not spent with no chase under way.
        if (myAbility.callOffPolice)
        {
            if (player.WM.policeManager.currentChaseLevel <= 0)
            {
                return;
            }
        }

        // The repair ability is likewise refused unless at least one inventory slot holds an item.
        if (myAbility.repairAndUnlockItems)
        {
            bool hasItems = false;
            for (int i = 0; i < player.inventory.itemSlots.Count; i++)
            {
                if (player.inventory.itemSlots[i].assignedItem != null)
                {
                    hasItems = true;
                }
            }
            if (!hasItems)
            {
                return;
            }
        }

        // The ability is marked used before any effect runs. Effects are independent flags, so one
        // ability can apply several of them below.
        myAbility.usedUp = true;
        SteamAchievementManager.UnlockAchievement("USE_ABILITY");

        if (myAbility.onActivateDisableNoise)
        {
            player.blockAllNoise = true;
        }

        if (myAbility.sendOffAllLootInHand)
        {
            player.inventory.SendLootToTruck();
        }

        if (myAbility.blockOnceUsedByOtherPlayer)
        {
            player.WM.RPC_BlockAbilityForOthers(abilityID);
        }

        // Scans every object tagged Pickupable and gives a green, always-spawning marker to loot
        // worth 500 or more. An item worth 499 is skipped.
        if (myAbility.markLootOver500)
        {
            foreach (var pickUpable in GameObject.FindGameObjectsWithTag("Pickupable"))
            {
                if (pickUpable.GetComponent<Pickupable>())
                {
                    if (pickUpable.GetComponent<Pickupable>().assignedItem != null)
                    {
                        if (pickUpable.GetComponent<Pickupable>().assignedItem.isLoot)
                        {
                            if (pickUpable.GetComponent<Pickupable>().assignedItem.value >= 500)
                            {
                                pickUpable.GetComponent<Pickupable>().alwaysSpawnMarker = true;
                                pickUpable.GetComponent<Pickupable>().markerColor = Color.green;
                                pickUpable.GetComponent<Pickupable>().SpawnMarker();
                            }
                        }
                    }
                }
            }
        }

        // These two effects rely on the guards earlier in this method, which already confirmed an
        // active chase and a non-empty inventory.
        if (myAbility.callOffPolice)
        {
            player.WM.policeManager.RPC_CallOffCops();
        }

        if (myAbility.repairAndUnlockItems)
        {
            player.inventory.RepairAndUnlockAllItems();
        }

        // Sound, message and interact delay run for every activation that got past the guards,
        // whichever effects applied.
        player.sfxSource.PlayOneShot(activateSound, 0.3f);
        player.ShowMessage(LocalizationManager.GetTranslation("ability activated") + ": " + LocalizationManager.GetTranslation(myAbility.abilityName), 4f, "special");
        player.InteractDelay();
    }
}
