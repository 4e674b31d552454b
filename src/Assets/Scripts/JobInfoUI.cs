/*
 * Shows one job's description, progress, completed or failed markers and background colour, and
 * lets the player accept it. AssignJob stores the job and draws it at once. Update then redraws it
 * about once a second so progress made elsewhere shows up. AcceptJob checks the player's level,
 * charges a retry cost for a failed job, saves the change through the tips script and asks that
 * script to rebuild its job list.
 */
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

    [Header("Tips website")]
    public TipsRoutines mainScript;
    public TextMeshProUGUI rewardTxt;
    public TextMeshProUGUI levelReqTxt;
    public TextMeshProUGUI retryCostTxt;
    public GameObject acceptButton;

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
        // A count is appended only for multi-step jobs, so a job with numberToComplete 5 and
        // currentCompletion 2 reads "desc (2/5)", while a single-step job shows the bare
        // description.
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

        // Rebuilds the layout only once, the first time the job turns completed or failed, because
        // the extra marker text changes the row's size.
        if (!refreshedCompleted)
        {
            if (assignedJob.isCompleted || assignedJob.isFailed)
            {
                refreshedCompleted = true;
                refreshLayout.RefreshImmediately();
            }
        }
    }

    public void AcceptJob()
    {
        FPP_Player player = mainScript.player;

        if (player.skillManager.currentLevel < assignedJob.levelReq)
        {
            player.ShowMessage(LocalizationManager.GetTranslation("required level") + ": " + assignedJob.levelReq.ToString(), 3f, "bad");
            return;
        }

        // Retrying a failed job costs retryCost from the shared money and clears the failure
        // before it is accepted again; with too little money nothing changes.
        if (assignedJob.isFailed)
        {
            if (player.WM.sharedMoney < assignedJob.retryCost)
            {
                player.ShowMessage(LocalizationManager.GetTranslation("not enough credits"), 3f, "bad");
                return;
            }

            player.WM.RPC_AddMoney(-assignedJob.retryCost);
            player.sfxSource.PlayOneShot(mainScript.moneyClip, 0.6f);
            assignedJob.isFailed = false;
        }

        assignedJob.isAccepted = true;
        mainScript.currentPosession.SavePrefs();

        mainScript.SpawnJobs();
    }

    void Update()
    {
        refreshTimer += Time.deltaTime;
        // The timer resets to zero rather than subtracting, so it redraws roughly every second
        // whatever the frame rate.
        if(refreshTimer > 1)
        {
            refreshTimer = 0;
            RefreshInfo();
        }
    }
}
