/*
 * Keeps a list of challenges, picks which ones are active for a run, advances, completes or fails
 * them by string IDs, and saves or loads their state in the ES3 cache. LoadChallenges has to run
 * before anything that shows a completion message or activates challenges, because it is what sets
 * wm. On a new game it runs ActivateRandomChallenges once and sets a flag so later loads only
 * respawn the board. Progress and fail RPCs go to the state authority, and challenges advance by
 * matching IDs rather than by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fusion;

public class ChallengesManager : NetworkBehaviour
{
    public List<Challenge> challenges;
    public ChallengeBoard challengesBoard;

    /// <summary>
    /// In-memory flag that activation already happened. LoadChallenges sets it to true, but it
    /// reaches the cache only when SaveChallenges runs.
    /// </summary>
    private bool activatedChallengesNewGame;

    public void DisplayChallengeCompleteMessage() {
        wm.RPC_ChallengeCompletedMessage();
    }

    [Rpc(sources: RpcSources.All, targets: RpcTargets.StateAuthority)]
    public void RPC_AdvanceChallenge(string ID) {
        foreach (Challenge challenge in challenges) {
            if (challenge.challengeAdvanceID == ID && challenge.isActive && !challenge.isFailed) {
                challenge.currentComplete ++;
                if (challenge.currentComplete >= challenge.requiredComplete) {
                    challenge.isActive = false;
                    challenge.isCompleted = true;
                    DisplayChallengeCompleteMessage();
                }
            }
        }
    }

    [Rpc(sources: RpcSources.StateAuthority, targets: RpcTargets.StateAuthority)]
    public void RPC_AutoAdvanceQuota() {
        foreach (Challenge challenge in challenges) {
            if (challenge.autoAdvanceOnEndQuota && challenge.isActive && !challenge.isFailed) {
                challenge.isActive = false;
                challenge.isCompleted = true;
            }
        }
    }

    [Rpc(sources: RpcSources.StateAuthority, targets: RpcTargets.StateAuthority)]
    public void RPC_FailChallenge(string ID) {
        foreach (Challenge challenge in challenges) {
            if (challenge.challengeFailID == ID && challenge.isActive) {
                challenge.isFailed = true;
                challenge.isActive = false;
            }
        }
    }

    public void SaveChallenges() {
        var settings = new ES3Settings(ES3.Location.Cache);

        foreach(Challenge challenge in challenges) {
            challenge.SaveChallenge();
        }
        ES3.Save<bool>("ActivatedNewGameChallenges", activatedChallengesNewGame, settings);
    }

    public void ResetChallenges() {
        var settings = new ES3Settings(ES3.Location.Cache);

        foreach(Challenge challenge in challenges) {
            challenge.ResetChallenge();
        }
        // Writes false so the next LoadChallenges picks a fresh random set.
        ES3.Save<bool>("ActivatedNewGameChallenges", false, settings);
    }

    WorldManager wm;

    public void LoadChallenges() {
        wm = WorldManager.Instance;

        var settings = new ES3Settings(ES3.Location.Cache);

        foreach(Challenge challenge in challenges) {
            challenge.LoadChallenge();
        }

        // Defaults to false when the key is absent, so a fresh cache triggers random activation.
        activatedChallengesNewGame = ES3.Load<bool>("ActivatedNewGameChallenges", false, settings);

        if (!activatedChallengesNewGame) {
            ActivateRandomChallenges();
            activatedChallengesNewGame = true;
        }
        else
           challengesBoard.SpawnChallenges(); 
    }

    public void ActivateRandomChallenges() {
        // RESET THEM JUST IN CASE.
        foreach(Challenge challenge in challenges) {
            // isCompleted is kept on purpose, because the count below and the unlock checks depend
            // on earlier completions.
            challenge.isActive = false;
            challenge.isFailed = false;
            challenge.currentComplete = 0;
        }

        int totalChallengesCompleted = 0;
        foreach(Challenge challenge in challenges) {
            if (challenge.isCompleted) {
                totalChallengesCompleted ++;
            }
        }

        List<string> oneOfTypesUsed = new List<string>();

        List<Challenge> randomChallengePool = new List<Challenge>();
        foreach(Challenge challenge in challenges) {
            // Completed challenges drop out unless they are always active, so always-active ones
            // can return after completion.
            if(challenge.isCompleted && !challenge.alwaysActive) continue;

            if (totalChallengesCompleted < challenge.minChallengesReqToUnlock) continue;

            if (challenge.requiredPrefToUnlock != "" && !ES3.KeyExists(challenge.requiredPrefToUnlock, BackupManager.WORLD_REWARDS_FILE_NAME)) continue;

            if (challenge.requiredChallengeToUnlock != null && !challenge.requiredChallengeToUnlock.isCompleted) continue;

            // The victory count for the current mode's name must reach the challenge minimum, or
            // the mode has no victory conditions, for the challenge to enter the pool.
            if (ES3.Load<int>("Victories " + wm.gameModes.GetGameMode().modeName, BackupManager.WORLD_REWARDS_FILE_NAME, 0) >= challenge.minVictoriesReqToUnlock || wm.gameModes.GetGameMode().noVictoryConditions)
                randomChallengePool.Add(challenge);
        }
        // Sorting by fresh random Guids shuffles the pool.
        randomChallengePool = randomChallengePool.OrderBy(i => Guid.NewGuid()).ToList();    

        // MAKE SURE THERE ARE NO OTHER CHALLENGES OF THIS TYPE.
        List<Challenge> toRemove = new List<Challenge>();
        // Because the pool is already shuffled, the first challenge of each oneOfType wins at
        // random. Always-active challenges take part too, so they can remove others of their type
        // or be removed themselves.
        foreach(Challenge challenge in randomChallengePool) {
            if (challenge.oneOfType != "" && oneOfTypesUsed.Contains(challenge.oneOfType)) {
                toRemove.Add(challenge);
            }
            else if (challenge.oneOfType != "") oneOfTypesUsed.Add(challenge.oneOfType);
        }
        randomChallengePool.RemoveAll(c => toRemove.Contains(c));

        // ADD ALWAYS ACTIVE ONES.
        List<Challenge> alwaysActiveBakery = new List<Challenge>();
        // Always-active challenges are set aside so they don't count toward the cap of three.
        alwaysActiveBakery.AddRange(randomChallengePool.Where((challenge) => challenge.alwaysActive));
        alwaysActiveBakery = alwaysActiveBakery.OrderBy(i => Guid.NewGuid()).ToList();    
        randomChallengePool.RemoveAll((challenge) => challenge.alwaysActive);

        var amount = randomChallengePool.Count;
        // With 5 eligible challenges, the first 3 after the shuffle become active. With 2
        // eligible, both do.
        if (amount > 3) {
            amount = 3;
        }

        if (randomChallengePool.Count > 0) {
            for (int i = 0; i < amount; i++) 
            {
                // Needs an object tagged "Computer" in the scene. It is looked up again on each
                // loop pass.
                Computer computer = GameObject.FindGameObjectWithTag("Computer").GetComponent<Computer>();
                randomChallengePool[i].isActive = true;

                if (randomChallengePool[i].completeIfItemRequestsCompleted) {
                    var completed = 0;
                    var saveFile = new ES3Settings(ES3.Location.Cache);

                    foreach (var request in computer.requests.allRequests) {
                        // A request counts as done if its pref in the cache is 1 or its
                        // isCompleted flag is set.
                        if (ES3.Load<int>(request.pref, 0, saveFile) == 1 || request.isCompleted) completed ++;
                    }

                    // If every request is already done, the challenge is completed on the spot
                    // instead of staying active.
                    if (completed >= computer.requests.allRequests.Count) {
                        randomChallengePool[i].isActive = false;
                        randomChallengePool[i].isCompleted = true;
                    }
                }

                if (randomChallengePool[i].completeIfJobsCompleted) {
                    var completed = 0;
                    var total = 0;

                    foreach (GameObject emp in GameObject.FindGameObjectsWithTag("PosessionScript")) {
                        if (emp.GetComponent<Posession>().jobs.Count > 0)
                        {
                            foreach (JobInstance job in emp.GetComponent<Posession>().jobs)
                            {
                                total ++;
                                if (job.isCompleted) completed ++;
                            }
                        }
                    }

                    // With no jobs found, total and completed are both 0, so 0 >= 0 completes the
                    // challenge immediately.
                    if (completed >= total) {
                        randomChallengePool[i].isActive = false;
                        randomChallengePool[i].isCompleted = true;
                    }
                }
            }
        }

        // Always-active challenges are switched on after the capped random ones, whatever the
        // count.
        foreach (Challenge challenge in alwaysActiveBakery)
        {
            challenge.isActive = true;
        }

        challengesBoard.SpawnChallenges();
    }
}
