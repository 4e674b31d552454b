/*
 * Runs a networked voucher machine that turns an inserted voucher ID into a reward and switches
 * its display between main, randomizing and win pages on timers. A "Gift" voucher shows the
 * randomizing page for 3 seconds. The state-authority instance then picks a random prefab in
 * Update, announces its item name through RPC_Reward and spawns it. An "Ability" voucher is
 * resolved on the state authority, which chooses an ability and calls RPC_LearnAbility. Both paths
 * end on the win page for 4 seconds, after which Update restores the main page and clears blocked.
 */
using UnityEngine;
using System.Collections.Generic;
using Fusion;
using TMPro;
using I2.Loc;

public class VoucherMachine : NetworkBehaviour
{
    public AudioSource sfx;
    public AudioClip insertVoucherClip;
    public AudioClip randomizingRewardClip;
    public AudioClip winClip;

    /// <summary>
    /// Countdown state for the Gift path: set by RPC_InsertVoucher and consumed in Update.
    /// </summary>
    bool randomizingReward;
    float randomizeRewardTimer;

    /// <summary>
    /// Win-page countdown, set by both reward RPCs and cleared in Update.
    /// </summary>
    bool wonPage;
    float wonPageTimer;

    /// <summary>
    /// Set when a voucher is inserted or an ability is learned; cleared only when the win page
    /// times out.
    /// </summary>
    public bool blocked;

    public GameObject mainPage;

    public GameObject randomizingPage;

    public GameObject winPage;
    public TextMeshProUGUI whatWonTxt;

    public List<NetworkObject> randomRewards;
    public Transform winSpawnPos;

    public GameObject confetti;
    public Transform confettiSpawn;

    WorldManager WM;
    /// <summary>
    /// When no object carries the WorldManager tag, WM stays unset.
    /// </summary>
    void Start()
    {
        if (!GameObject.FindGameObjectWithTag("WorldManager")) 
        {
            return;
        }
        WM = GameObject.FindGameObjectWithTag("WorldManager").GetComponent<WorldManager>();
    }

    [Rpc]
    public void RPC_InsertVoucher(string voucherID)
    {
        // Set for every voucher ID, including IDs that match neither branch below.
        blocked = true;
        if (voucherID == "Gift")
        {
            randomizingReward = true;
            randomizeRewardTimer = 3;
            mainPage.SetActive(false);
            randomizingPage.SetActive(true);
            sfx.PlayOneShot(insertVoucherClip);
            sfx.PlayOneShot(randomizingRewardClip);
            return;
        }
        // Only the state authority picks the ability, so the choice is made once and then
        // broadcast.
        if (voucherID == "Ability" && HasStateAuthority)
        {
            AbilitiesManager AM = WM.localPlayer.abilitiesManager;
            int abilityIndex = Random.Range(0, AM.abilities.Count);
            // The first draw plus up to 6 rerolls searches for a locked ability. For example, if
            // every draw lands on an unlocked ability, the seventh index is kept anyway, and
            // RPC_LearnAbility turns that into a cooldown reset or XP.
            int escape = 6;
            while (AM.abilities[abilityIndex].isUnlocked && escape > 0)
            {
                abilityIndex = Random.Range(0, AM.abilities.Count);
                escape--;
            }
            string abilityID = AM.abilities[abilityIndex].abilityID;
            RPC_LearnAbility(abilityID);
            
        }
    }
    [Rpc]
    public void RPC_LearnAbility(string abilityID)
    {
        // There are three outcomes: already unlocked and used up resets its cooldown, unlocked but
        // not used up gives 25 XP, and otherwise the ability is unlocked with a tip. Each instance
        // applies this to its own WM.localPlayer.
        if (WM.localPlayer.abilitiesManager.CheckIfUnlocked(abilityID))
        {
            if (WM.localPlayer.abilitiesManager.GetAbility(abilityID).usedUp)
            {
                WM.localPlayer.abilitiesManager.ResetAbilityCooldown(abilityID);
                WM.localPlayer.ShowMessage(LocalizationManager.GetTranslation("ability cooldown reset"), 4, "normal");
            }
            else 
            {
                //if the ability is already learned but not used up, give the player a little bit of xp
                WM.localPlayer.skillManager.ReceiveXP(25);
                WM.localPlayer.ShowMessage(LocalizationManager.GetTranslation("ability already learned you receive 25 xp"), 5, "normal");
            }
        }
        else
        {
            WM.localPlayer.ShowMessage(LocalizationManager.GetTranslation("new ability unlocked") + ": " + LocalizationManager.GetTranslation(WM.localPlayer.abilitiesManager.GetAbilityName(abilityID)), 6, "good");
            string key = WM.localPlayer.interactUI.GetAndReturnKey("abilityMenu");
            // The tip substitutes the key bound to "abilityMenu" for the "[x]" placeholder in the
            // translated text.
            string localizedTip = LocalizationManager.GetTranslation("hold button to show abilities").Replace("[x]", key);
            WM.localPlayer.ShowMessage(localizedTip, 5.5f, "special", false);
            WM.localPlayer.abilitiesManager.UnlockAbility(abilityID);
        }
        blocked = true;
        mainPage.SetActive(false);
        winPage.SetActive(true);
        whatWonTxt.text = WM.localPlayer.abilitiesManager.GetAbilityName(abilityID);
        Instantiate(confetti, confettiSpawn.transform.position, confettiSpawn.transform.rotation);
        sfx.PlayOneShot(insertVoucherClip);
        sfx.PlayOneShot(winClip, 0.35f);
        wonPage = true;
        wonPageTimer = 4;
        return;
    }

    public void RandomReward()
    {
        // The same index picks both the announced name and the spawned prefab, so the win text
        // matches the item that appears at winSpawnPos.
        int randomIndex = Random.Range(0, randomRewards.Count);
        RPC_Reward(randomRewards[randomIndex].GetComponent<Pickupable>().assignedItem.itemName);
        Runner.Spawn(randomRewards[randomIndex], winSpawnPos.position, Quaternion.identity);
    }

    [Rpc]
    public void RPC_Reward(string rewardName)
    {
        // Stopping the source cuts off the randomizing clip before the win clip plays.
        sfx.Stop();
        sfx.PlayOneShot(winClip, 0.35f);
        Instantiate(confetti, confettiSpawn.transform.position, confettiSpawn.transform.rotation);
        randomizingReward = false;
        randomizingPage.SetActive(false);
        winPage.SetActive(true);
        // The item name is used as a localization key.
        whatWonTxt.text = LocalizationManager.GetTranslation(rewardName);
        wonPage = true;
        wonPageTimer = 4;
    }
    void Update()
    {
        if (wonPage) 
        {
            wonPageTimer -= Time.deltaTime;      
            if (wonPageTimer <= 0)
            {
                wonPage = false;
                winPage.SetActive(false);
                mainPage.SetActive(true);
                blocked = false;  
            }
        }

        //rewards

        if (randomizingReward && HasStateAuthority)
        {
            randomizeRewardTimer -= Time.deltaTime;
            if (randomizeRewardTimer <= 0) 
            {
                randomizingReward = false;
                RandomReward();
            }
        }
    }

}
