/*
 * Labels a button with a tutorial's localized name and, on click, hands that tutorial to the page
 * script.
 */
using UnityEngine;
using TMPro;

public class TutorialButtonUI : MonoBehaviour
{
    public TutorialsPageUI pageScript;
    public TextMeshProUGUI tutorialNameTxt;

    public Tutorial assignedTutorial;

    void Start()
    {
        
    }

    public void Click()
    {
        pageScript.SelectTutorial(assignedTutorial);
    }

    /// <summary>
    /// Call this before Click, so the click forwards this tutorial.
    /// </summary>
    public void AssignTutorial(Tutorial tut)
    {
        assignedTutorial = tut;
        tutorialNameTxt.text = I2.Loc.LocalizationManager.GetTranslation(tut.tutorialName);
    }

    void Update()
    {
        
    }
}
