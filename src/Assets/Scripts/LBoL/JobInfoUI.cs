using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JobInfoUI : MonoBehaviour
{
    public TextMeshProUGUI txt;

    public TextMeshProUGUI completedTxt;
    public TextMeshProUGUI failedTxt;
    public Color32 normalColor;
    public Color32 failedBGColor;
    public Image bgImage;

    public JobInstance assignedJob;
    public RefreshLayoutUI refreshLayout;

    private float refreshTimer;
    private bool refreshedCompleted;

    private void Start()
    {
        completedTxt.text = " [" + LocalizationManager.GetTranslation("completed") + "]";
        failedTxt.text = " [" + LocalizationManager.GetTranslation("failed") + "]";
    }

    public void AssignJob(JobInstance job)
    {
        assignedJob = job;
        RefreshInfo();
    }

    public void RefreshInfo()
    {
        txt.text = LocalizationManager.GetTranslation(assignedJob.jobDesc);
        if(assignedJob.numberToComplete > 1)
        {
            txt.text += " (" + assignedJob.currentCompletion + "/" + assignedJob.numberToComplete + ")";
        }

        completedTxt.gameObject.SetActive(assignedJob.isCompleted);
        failedTxt.gameObject.SetActive(assignedJob.isFailed);

        if (assignedJob.isFailed)
        {
            bgImage.color = failedBGColor;
        }
        else
        {
            bgImage.color = normalColor;
        }

        if (!refreshedCompleted)
        {
            if (assignedJob.isCompleted || assignedJob.isFailed)
            {
                refreshedCompleted = true;
                refreshLayout.RefreshImmediately();
            }
        }
    }

    void Update()
    {
        refreshTimer += Time.deltaTime;
        if(refreshTimer > 1)
        {
            refreshTimer = 0;
            RefreshInfo();
        }
    }
}
