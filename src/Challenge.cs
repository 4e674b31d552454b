/*
 * Persists a challenge's progress flags through Easy Save 3, using one key per value built from
 * the GameObject's name. LoadChallenge reads the values back and falls back to inactive,
 * uncompleted, unfailed, unclaimed and zero progress when a key is missing. SaveChallenge writes
 * the current values, and ResetChallenge writes those defaults.
 */
using Fusion;

public partial class Challenge : NetworkBehaviour
{
    public string challengeAdvanceID;
    public bool alwaysActive;
    public bool autoAdvanceOnEndQuota;
    public bool completeIfItemRequestsCompleted;
    public bool completeIfJobsCompleted;
    public string challengeFailID;
    public string challengeDesc;
    public int requiredComplete = 1;
    public int creditsReward = 250;
    public int xpReward = 25;
    public Challenge requiredChallengeToUnlock;
    public string requiredPrefToUnlock;
    public int minChallengesReqToUnlock;
    public int minVictoriesReqToUnlock;
    public string oneOfType;
    public Item itemReward;

    public void LoadChallenge()
    {
        // Key example: a GameObject named Daily1 stores its progress under
        // Daily1_completionAmount, so two challenges with the same name share their saved state.
        ES3Settings settings = new ES3Settings(new System.Enum[1] { ES3.Location.Cache });
        isActive = ES3.Load<bool>(transform.name + "_isActive", false, settings);
        isCompleted = ES3.Load<bool>(transform.name + "_completed", false, settings);
        currentComplete = ES3.Load<int>(transform.name + "_completionAmount", 0, settings);
        isFailed = ES3.Load<bool>(transform.name + "_isFailed", false, settings);
        rewardClaimed = ES3.Load<bool>(transform.name + "_rewardClaimed", false, settings);
    }

    public void SaveChallenge()
    {
        ES3Settings settings = new ES3Settings(new System.Enum[1] { ES3.Location.Cache });
        ES3.Save<bool>(transform.name + "_isActive", isActive, settings);
        ES3.Save<bool>(transform.name + "_completed", isCompleted, settings);
        ES3.Save<int>(transform.name + "_completionAmount", currentComplete, settings);
        ES3.Save<bool>(transform.name + "_isFailed", isFailed, settings);
        ES3.Save<bool>(transform.name + "_rewardClaimed", rewardClaimed, settings);
    }

    public void ResetChallenge()
    {
        // Only the stored values are reset; the fields in memory keep their values until
        // LoadChallenge is called again.
        ES3Settings settings = new ES3Settings(new System.Enum[1] { ES3.Location.Cache });
        ES3.Save<bool>(transform.name + "_isActive", false, settings);
        ES3.Save<bool>(transform.name + "_completed", false, settings);
        ES3.Save<int>(transform.name + "_completionAmount", 0, settings);
        ES3.Save<bool>(transform.name + "_isFailed", false, settings);
        ES3.Save<bool>(transform.name + "_rewardClaimed", false, settings);
    }
}
