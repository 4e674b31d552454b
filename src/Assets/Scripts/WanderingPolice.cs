/*
 * Once the world reports it is ready and all players have spawned, the state authority decides a
 * single time whether to show the wandering policeman. It activates him for all through
 * RPC_Activate if the current difficulty preset enables policeman wandering or a cached Easy Save
 * boolean under WM.setLocationSecurityPref is true.
 */
using UnityEngine;
using Fusion;

public class WanderingPolice : NetworkBehaviour
{
    WorldManager WM;
    public GameObject policeman;

    bool check;
    float checkTime;
    // Start is called before the first frame update
    void Start()
    {
        WM = WorldManager.Instance;
        check = true;
    }

    [Rpc(sources: RpcSources.StateAuthority, targets: RpcTargets.All)]
    public void RPC_Activate()
    {
        policeman.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (check)
        {
            checkTime += Time.deltaTime;
            // The world state is polled once per second rather than every frame.
            if (checkTime >= 1)
            {
                checkTime = 0;
                // Returning before check is cleared keeps polling until both conditions hold.
                if (!WM.isReadyToPlay() || !WM.allPlayersSpawned()) return;
                check = false;

                // Non-authority instances stop polling here and rely on the RPC to show the
                // policeman.
                if (!HasStateAuthority || policeman == null) { return; }

                ES3Settings eS3Settings = new ES3Settings(ES3.Location.Cache);
                bool securityLocPref = false;
                // An empty key skips the saved-preference lookup, so only the difficulty preset
                // decides.
                if (WM.setLocationSecurityPref != "")
                {
                    if (ES3.Load<bool>(WM.setLocationSecurityPref, false, eS3Settings))
                    {
                        securityLocPref = true;
                    }
                }

                if (WM.difficultyManager.presets[WM.difficultyManager.currentPreset].policemanWander ||
                    securityLocPref)
                {
                    RPC_Activate();
                }
            }
        }
    }
}
