/*
 * Grants a quarter of each cleared quota. Once the world is ready, it records the current tier and
 * required quota. When both later change, it adds 25% of the recorded amount to shared secured
 * money and records the new values.
 */
using Fusion;
using UnityEngine;

public class MoneyPrinter : NetworkBehaviour
{
    WorldManager WM;
    public int currentQuotaTier;
    public int currentQuotaValue;
    bool tryLoad;
    float loadTimer;
    bool loaded;
    // Start is called before the first frame update
    void Start()
    {
        WM = WorldManager.Instance;
        tryLoad = true;
    }

    public void SetQuotaAndGetReward(bool getReward)
    {
        if(getReward)
        {
            // For example, a recorded quota of 1003 gives 250.75, which rounds to 251.
            float reward = (float)currentQuotaValue;
            reward *= 0.25f;
            WM.sharedMoneySecured += Mathf.RoundToInt(reward);
            Debug.Log("Got credits: " + Mathf.RoundToInt(reward).ToString());
        }

        currentQuotaTier = WM.quotaManager.currentTier;
        currentQuotaValue = WM.quotaManager.requiredQuota;
    }

    // Update is called once per frame
    void Update()
    {
        if(tryLoad)
        {
            loadTimer += Time.deltaTime;
            if(loadTimer >= 1)
            {
                loadTimer = 0;
                // Polls once per second. A non-authority peer stops trying, so only the state
                // authority tracks quotas or grants rewards.
                if(!HasStateAuthority)
                {
                    tryLoad = false;
                    return;
                }
                if(WM.isReadyToPlay())
                {
                    tryLoad = false;
                    loaded = true;
                    SetQuotaAndGetReward(false);
                }
            }
        }
        if(loaded)
        {
            if (WM.quotaManager.currentTier != currentQuotaTier && WM.quotaManager.requiredQuota != currentQuotaValue)
            {
                SetQuotaAndGetReward(true);
            }
        }
    }
}
