/*
 * Keeps a list of task rows in step with the world manager's active tutorial job, checked about
 * once a second. Update checks the tutorial state. CheckTasks rebuilds rows from the template only
 * when the active job index changes, and ClearTasks destroys them. The layout element drops out of
 * layout while no rows exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialJobsUI : MonoBehaviour
{
    public RefreshLayoutUI refreshLayout;
    public TutorialJobUI uiObj;
    private WorldManager WM;
    public LayoutElement layoutElement;
    public List<TutorialJobUI> spawnedTasks;

    /// <summary>
    /// Starts at -1, so the first check differs from any real job index and builds rows.
    /// </summary>
    private int currentTaskDisplayed = -1;

    private void Start()
    {
        WM = GameObject.FindGameObjectWithTag("WorldManager").GetComponent<WorldManager>();
    }

    private float checkTimer;

    public void CheckTasks()
    {
        if (currentTaskDisplayed != WM.tutorialJobs.currentActiveJob)
        {
            currentTaskDisplayed = WM.tutorialJobs.currentActiveJob;
            ClearTasks();

            // A job with three tasks yields three rows, given task indices 0, 1 and 2.
            for (int i = 0; i < WM.tutorialJobs.tutorialJobs[currentTaskDisplayed].tasks.Count; i++)
            {
                TutorialJobUI ui = Instantiate(uiObj, uiObj.transform.parent);
                ui.AssignTask(WM.tutorialJobs.tutorialJobs[currentTaskDisplayed], i);
                spawnedTasks.Add(ui);
                ui.gameObject.SetActive(true);
            }
            if (spawnedTasks.Count > 0)
            {
                layoutElement.ignoreLayout = false;

            }
            else
            {
                layoutElement.ignoreLayout = true;
            }
            refreshLayout.Refresh();
        }
    }

    public void ClearTasks()
    {
        if (spawnedTasks.Count > 0)
        {
            foreach (TutorialJobUI ui in spawnedTasks)
            {
                Destroy(ui.gameObject);
            }
            layoutElement.ignoreLayout = true;
            spawnedTasks.Clear();
        }
    }

    void Update()
    {
        checkTimer += Time.deltaTime;
        // Polls once per second rather than every frame. The timer resets to zero, so any time
        // past one second is dropped.
        if (checkTimer > 1.0f)
        {
            checkTimer = 0;
            if (WM.tutorialJobs != null && WM.tutorialJobs.tutorialActive)
            {
                CheckTasks();
            }
            else
            {
                if (spawnedTasks.Count > 0)
                {
                    ClearTasks();
                }
            }
        }
    }
}
