/*
 * Shows or hides the timed-job panel to match the networked state of TimedJobsManager, checking
 * once per second rather than every frame. When the panel's visibility flips, it toggles
 * layoutElement.ignoreLayout to match and forces an immediate layout rebuild. While a job runs, it
 * rewrites the text as the translated job description followed by the remaining time.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimedJobUI : MonoBehaviour
{

    public GameObject jobInfoUI;
    public TextMeshProUGUI jobDescTxt;

    public RefreshLayoutUI refreshLayout;
    public LayoutElement layoutElement;
    private TimedJobsManager timedJobsManager;
    private float checkTimer;


    void Start()
    {
        timedJobsManager= TimedJobsManager.Instance;
    }

    /// <summary>
    /// Splits seconds into zero-padded minutes and seconds; for example, 125.7 gives 2 minutes and
    /// 5 seconds, shown as 02:05.
    /// </summary>
    public string FormatTime(float timeInSeconds)
    {
        int minutes = Mathf.FloorToInt(timeInSeconds / 60);
        int seconds = Mathf.FloorToInt(timeInSeconds % 60);

        return string.Format("{0:00}:{1:00}", minutes, seconds);
    }


    private void Update()
    {
        checkTimer += Time.deltaTime;
        if (checkTimer>=1f)
        {
            checkTimer = 0;
            bool refresh = false;

            // The manager is read only once, in Start, so a null there leaves the panel unchanged
            // on every later check.
            if (timedJobsManager == null)
            {
                return;
            }

            if (timedJobsManager.timedJobActive && jobInfoUI.activeInHierarchy == false)
            {
                jobInfoUI.SetActive(true);
                layoutElement.ignoreLayout = false;
                refresh = true;
            }

            if (jobInfoUI.activeInHierarchy && timedJobsManager.timedJobActive == false)
            {
                jobInfoUI.SetActive(false);
                layoutElement.ignoreLayout = true;
                refresh = true;
            }

            if (timedJobsManager.timedJobActive)
            {
                jobDescTxt.text = LocalizationManager.GetTranslation(timedJobsManager.currentJobDesc, true, 0, true, false, null, null, true) + " (" + FormatTime(timedJobsManager.timeLeft)+")";
            }
            
            if (refresh)
            {
                refreshLayout.RefreshImmediately();
            }
        }
    }
}
