/*
 * Builds the help page from its categories by cloning a header template and a button template into
 * their own parents. When a tutorial is selected, it shows that tutorial's title, description and
 * optional image. Generation runs once and then selects the first button.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TutorialsPageUI : MonoBehaviour
{
    public List<TutorialCategory> categories;
    public GameObject tutorialCategoryObj;

    public TutorialButtonUI tutorialButton;
    public List<TutorialButtonUI> tutorialButtons;

    public TextMeshProUGUI tutorialNameTxt;
    public GameObject tutorialWithImgObj;
    public List<TextMeshProUGUI> tutorialDescTxts;
    public Image tutorialImage;
    public GameObject tutorialNoImgObj;
    bool created;

    void Start()
    {
        CreateTutorials();
    }

    /// <summary>
    /// created keeps a second call from cloning the whole page again. tutorialButtons[0] is
    /// whatever entry the list holds first, including any entry assigned before generation.
    /// </summary>
    public void CreateTutorials()
    {
        if (!created)
        {
            created = true;
            foreach (TutorialCategory cat in categories)
            {
                GenerateCategory(cat);
            }
            tutorialButtons[0].Click();
        }
    }

    public void SelectTutorial(Tutorial tut)
    {
        tutorialNameTxt.text = I2.Loc.LocalizationManager.GetTranslation(tut.tutorialName);

        // Switches between the layout with an image and the one without, so only one of them is
        // visible.
        if (tut.tutorialImage != null)
        {
            tutorialWithImgObj.SetActive(true);
            tutorialNoImgObj.SetActive(false);
            tutorialImage.sprite = tut.tutorialImage;
        }
        else
        {
            tutorialWithImgObj.SetActive(false);
            tutorialNoImgObj.SetActive(true);
        }

        string desc = I2.Loc.LocalizationManager.GetTranslation(tut.tutorialDesc);
        // The same finished description is written to every text in tutorialDescTxts.
        if (tut.promptsToReplace.Count > 0)
        {
            desc = DisplayKeyManager.ReplacePromptsWithKeys(desc, tut.promptsToReplace);
        }
        foreach (TextMeshProUGUI txt in tutorialDescTxts)
        {
            txt.text = desc;
        }
    }

    public void GenerateCategory(TutorialCategory c)
    {
        GameObject catObj = Instantiate(tutorialCategoryObj, tutorialCategoryObj.transform.parent);
        catObj.GetComponentInChildren<TextMeshProUGUI>().text = I2.Loc.LocalizationManager.GetTranslation(c.categoryName);
        catObj.gameObject.SetActive(true);

        foreach (Tutorial tut in c.tutorials)
        {
            TutorialButtonUI ui = Instantiate(tutorialButton, tutorialButton.transform.parent);
            ui.AssignTutorial(tut);
            ui.gameObject.SetActive(true);
            tutorialButtons.Add(ui);
        }
    }

    void Update()
    {
        
    }
}
