/*
 * Shows or hides a set of scene objects, depending on whether the current tutorial job's ID is in
 * a required list, checked about once a second. Nothing runs until a local player exists and
 * master data has loaded. If no tutorial is active, the component disables its own game object,
 * which stops further updates.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialObject : MonoBehaviour
{
    private WorldManager WM;
    public List<string> requiredJobID;
    public List<GameObject> objects;
    public bool deactivateObjects;
    private float checkTimer;

    void Start()
    {
        WM = WorldManager.Instance;
    }

    void Update()
    {
        if(WM.localPlayer == null || !WM.masterLoaded)
        {
            return;
        }

        if (WM.tutorialJobs == null || !WM.tutorialJobs.tutorialActive)
        {
            gameObject.SetActive(false);
            return;
        }
        checkTimer += Time.deltaTime;
        if (checkTimer > 1)
        {
            checkTimer = 0;
            if (requiredJobID.Contains(WM.tutorialJobs.tutorialJobs[WM.tutorialJobs.currentActiveJob].jobID))
            {
                foreach (GameObject obj in objects)
                {
                    if (!deactivateObjects)
                    {
                        obj.SetActive(true);
                    }
                    else
                    {
                        obj.SetActive(false);
                    }
                }
            }
            else
            {
                // In hide mode, a job that doesn't match leaves the objects as they are.
                if (!deactivateObjects)
                {
                    foreach (GameObject obj in objects)
                    {
                        obj.SetActive(false);
                    }
                }
            }
        }
    }
}
