/*
 * Shows one task of a tutorial step as a row that fades in, with a checkmark and outline colour
 * that follow the task's completion flag every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TutorialJobUI : MonoBehaviour
{
    public TutorialJob assignedTut;
    public int assignedTaskNr;
    public CanvasGroup group;
    public TextMeshProUGUI mainTxt;
    public CanvasGroup checkmark;
    public Image outline;
    public Color32 normalOutlineCol;
    public Color32 completedOutlineCol;

    void Start()
    {
        group.alpha = 0;
    }

    /// <summary>
    /// Must run before the first Update, which reads the task through assignedTut and
    /// assignedTaskNr.
    /// </summary>
    public void AssignTask(TutorialJob job, int nr)
    {
        assignedTut = job;
        assignedTaskNr = nr;
        mainTxt.text = I2.Loc.LocalizationManager.GetTranslation(job.tasks[assignedTaskNr].taskDesc);
    }
    void Update()
    {
        group.alpha = Mathf.Lerp(group.alpha, 1, Time.deltaTime * 5);

        if (assignedTut.tasks[assignedTaskNr].taskCompleted)
        {
            checkmark.alpha = Mathf.Lerp(checkmark.alpha, 1, Time.deltaTime * 6);
            outline.color = Color.Lerp(outline.color, completedOutlineCol, Time.deltaTime * 5);
        }
        else
        {
            outline.color = Color.Lerp(outline.color, normalOutlineCol, Time.deltaTime * 5);
            // On an incomplete task the checkmark hides instantly, while the outline eases back to
            // the normal colour.
            checkmark.alpha = 0;
        }
    }
}
