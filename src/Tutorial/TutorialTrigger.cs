/*
 * Marks a task of the current tutorial step done when the player enters this trigger, and can show
 * a translated hint with key prompts filled in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    public string requiredJobID;
    public int taskIndex;
    public bool onPlayerEnter;
    public bool showMessage;
    public string messageToShow;
    public List<MinigameKey> keysToReplace;

    bool messageDelay;

    /// <summary>
    /// Blocks repeat hints for 10 seconds after one is shown.
    /// </summary>
    public IEnumerator MessageDelay()
    {
        messageDelay = true;
        yield return new WaitForSeconds(10);
        messageDelay = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<FPP_Player>())
        {
            if (onPlayerEnter)
            {
                if (WorldManager.Instance.tutorialJobs != null && WorldManager.Instance.tutorialJobs.tutorialActive)
                {
                    // The hint is skipped while the player is already showing a message or the 10
                    // s cooldown is running; a shown hint stays for 5 s.
                    if (showMessage && !messageDelay && !other.GetComponent<FPP_Player>().messageShow)
                    {
                        string message = I2.Loc.LocalizationManager.GetTranslation(messageToShow);
                        if (keysToReplace.Count > 0)
                        {
                            message = DisplayKeyManager.ReplacePromptsWithKeys(message, keysToReplace);
                        }
                        WorldManager.Instance.localPlayer.ShowMessage(message, 5);
                        StartCoroutine(MessageDelay());
                    }
                    // An empty requiredJobID never completes a task. Otherwise task taskIndex is
                    // set only when the current step's jobID matches, so entering during another
                    // step marks nothing.
                    if (requiredJobID != "" && WorldManager.Instance.tutorialJobs.tutorialJobs[WorldManager.Instance.tutorialJobs.currentActiveJob].jobID == requiredJobID)
                    {
                        WorldManager.Instance.tutorialJobs.tutorialJobs[WorldManager.Instance.tutorialJobs.currentActiveJob].tasks[taskIndex].taskCompleted = true;
                        enabled = false;
                    }
                }
            }
        }
    }
}
