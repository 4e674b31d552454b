/*
 * Builds the on-screen challenge list from the world manager's challenge manager, with one
 * ChallengeUI row for each challenge that is active, failed, or completed with its reward
 * unclaimed. The networked spawnedCount records how many rows the latest build made. On the state
 * authority, each rebuild sends RPC_ForceCheckForClients to raise checkChallengesOnce. Other peers
 * poll every 2.5 seconds once the world is ready and rebuild when they hold fewer rows than
 * spawnedCount or the flag is set. Rows call SpawnChallenges again after a reward is claimed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using Fusion;

public class ChallengeBoard : NetworkBehaviour
{
    [Networked]
    public int spawnedCount { get; set; }
    [HideInInspector]
    public WorldManager WM;
    public ChallengeUI challengeUI;
    /// <summary>
    /// Rows made by the current build; ClearChallenges destroys them before each rebuild.
    /// </summary>
    public List<ChallengeUI> spawnedChallenges;
    /// <summary>
    /// Starts true so that a client's first poll after the world is ready always builds the list.
    /// </summary>
    bool checkChallengesOnce = true;
    public AudioSource sfx;
    public GameObject allCompletedObj;
    public AudioClip claimRewardClip;
    public TextMeshProUGUI titleTxt;
    /// <summary>
    /// Advances only on peers without state authority, and resets at each 2.5 second poll.
    /// </summary>
    float checkForClientTimer = 0;
    // Start is called before the first frame update
    void Start()
    {
        // Needs an object tagged WorldManager in the scene, or GetComponent is called on null.
        WM = GameObject.FindGameObjectWithTag("WorldManager").GetComponent<WorldManager>();
    }
    public void ClearChallenges()
    {
        // Reset here because SpawnChallenges increments it once per row it creates.
        spawnedCount = 0;
        if (spawnedChallenges.Count > 0)
        {
            foreach (ChallengeUI uiElement in spawnedChallenges)
            {
                Destroy(uiElement.gameObject);
            }
        }
        // Emptied after destroying so the list keeps no references to destroyed rows.
        spawnedChallenges.Clear();
    }
    public void RefreshTitle()
    {
        int completedCount = 0;
        foreach(Challenge chal in WM.challengesManager.challenges)
        {
            if (chal.isCompleted)
            {
                completedCount++;
            }
        }
        titleTxt.text = I2.Loc.LocalizationManager.GetTranslation("challenges");
    }
    [Rpc]
    public void RPC_ForceCheckForClients()
    {
        checkChallengesOnce = true;
    }
    public void SpawnChallenges()
    {
        ClearChallenges();
        for (int i = 0; i < WM.challengesManager.challenges.Count; i++)
        {
            // Example: a completed challenge whose reward was claimed matches no clause, so it
            // gets no row.
            if (WM.challengesManager.challenges[i].isActive || WM.challengesManager.challenges[i].isFailed || (WM.challengesManager.challenges[i].isCompleted && !WM.challengesManager.challenges[i].rewardClaimed))
            {
                // Clones the template row under the template's own parent, then activates the
                // clone.
                ChallengeUI chal = Instantiate(challengeUI, challengeUI.transform.parent);
                chal.AssignChallenge(WM.challengesManager.challenges[i]);
                chal.gameObject.SetActive(true);
                spawnedChallenges.Add(chal);
                spawnedCount++;
            }
        }
        int completedCount = 0;
        foreach (Challenge chal in WM.challengesManager.challenges)
        {
            if (chal.isCompleted)
            {
                completedCount++;
            }
        }
        // With no challenges at all, 0 >= 0 holds, so the all-completed object is shown.
        bool everythingCompleted = completedCount >= WM.challengesManager.challenges.Count;
        allCompletedObj.SetActive(everythingCompleted);
        if (HasStateAuthority)
        {
            RPC_ForceCheckForClients();
        }
        RefreshTitle();
    }
    // Update is called once per frame
    void Update()
    {
        if (!HasStateAuthority)
        {
            checkForClientTimer += Time.deltaTime;
            if(checkForClientTimer > 2.5f)
            {
                checkForClientTimer = 0;
                if (WM.isReadyToPlay())
                {
                    // Example: the authority built 3 rows, giving spawnedCount 3, while this
                    // client holds 2, so the client rebuilds.
                    if (spawnedChallenges.Count < spawnedCount || checkChallengesOnce)
                    {
                        checkChallengesOnce = false;
                        SpawnChallenges();
                    }
                }
            }
        }
    }
}
