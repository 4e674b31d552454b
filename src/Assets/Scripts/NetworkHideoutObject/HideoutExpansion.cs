/*
 * Swaps the standard hideout for the expanded one once it is bought. A purchase charges 15000
 * shared money, saves a flag to the ES3 cache and broadcasts the swap. When the world is ready,
 * the state authority reloads that flag and rebroadcasts it. Other peers hide the purchase trigger
 * and apply the networked purchased state.
 */
using UnityEngine;
using Fusion;

public class HideoutExpansion : NetworkBehaviour
{
    public GameObject standardHideout;
    public GameObject expandedHideout;
    public AudioClip purchaseClip;
    public GameObject expandTrigger;

    [Networked]
    [UnityEngine.SerializeField] 
    bool _IsPurchased { get; set; } = false;

    bool tryLoad;
    float loadTimer;

    // Start is called before the first frame update
    void Start()
    {
        tryLoad = true;
    }

    public void PurchaseExpansion()
    {
        // The money check runs on the calling peer; the deduction and the achievement are sent as
        // WorldManager RPCs.
        if (WorldManager.Instance.sharedMoney >= 15000)
        {
            WorldManager.Instance.RPC_AddMoney(-15000);
            WorldManager.Instance.RPC_UnlockAchievement("HIDEOUT_EXPANSION");
            WorldManager.Instance.localPlayer.sfxSource.PlayOneShot(purchaseClip, 0.75f);
            RPC_EnableExpansion(true);

            ES3Settings saveSettings = new ES3Settings(ES3.Location.Cache);
            ES3.Save<bool>("HideoutExpansion", true, saveSettings);
            return;
        }

        WorldManager.Instance.localPlayer.ShowMessage(I2.Loc.LocalizationManager.GetTranslation("not enough credits"), 3.5f, "bad");
    }

    public void LoadExpansion()
    {
        ES3Settings saveSettings = new ES3Settings(ES3.Location.Cache);

        if (ES3.Load<bool>("HideoutExpansion", false, saveSettings))
        {
            RPC_EnableExpansion(false);
        }
    }

    public void Activate()
    {
        standardHideout.SetActive(false);
        expandedHideout.SetActive(true);

        // Includes inactive children, so network objects under disabled sub-objects are found and
        // switched on; objects already active are left alone.
        NetworkObject[] objs = expandedHideout.GetComponentsInChildren<NetworkObject>(true); //inactive

        foreach (var obj in objs)
        {
            if (obj.gameObject.activeInHierarchy == false)
            {
                obj.gameObject.SetActive(true);
            }
        }
    }

    [Rpc(sources: RpcSources.StateAuthority, targets: RpcTargets.All)]
    public void RPC_EnableExpansion(bool playFade)
    {
        Activate();
        _IsPurchased = true;
        // Loading passes false, so restoring a saved purchase skips the fade.
        if (playFade)
            WorldManager.Instance.localPlayer.fadeUI.Play();
    }
    
    void Update()
    {
        if (tryLoad == true)
        {
            loadTimer += Time.deltaTime;
            
            if (loadTimer >= 0.25f)
            {
                loadTimer = 0f;
                if (WorldManager.Instance.isReadyToPlay() && WorldManager.Instance.allPlayersSpawned())
                {
                    tryLoad = false;

                    // Non-authority peers read the replicated _IsPurchased value instead of the
                    // save, and the purchase trigger is hidden for them.
                    if (HasStateAuthority == false)
                    {
                        expandTrigger.gameObject.SetActive(false);

                        if (_IsPurchased == true)
                        {
                            Activate();
                        }
                    }
                    else
                    {
                        LoadExpansion();
                    }
                }
            }
        }
    }
}
