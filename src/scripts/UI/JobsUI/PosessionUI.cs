/*
 * Builds the panel for the possession the player is currently in: its name, NPC rows, security
 * level, unlocked intel and accepted jobs. RegisterNewPosession reads player.currentPosessionInfo
 * and destroys the rows it spawned last time. It then clones the template objects again under
 * their parents and refreshes the layout. ClearPosession drops the reference, which makes Update
 * fade the panel out and lets the next registration rebuild even for the same possession.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PosessionUI : MonoBehaviour
{
    public FPP_Player player;

    public Posession posession;

    public CanvasGroup mainInfoObj;
    public TextMeshProUGUI posessionNameTxt;

    public PersonInfoUI personInfo;
    public List<PersonInfoUI> spawnedPersonInfos;

    public GameObject posessionHintObj;
    public List<GameObject> posessionHints;


    public JobInfoUI jobInfo;
    public List<JobInfoUI> spawnedJobInfos;

    public GameObject completedObj;

    public RefreshLayoutUI refreshLayout;


    public void RegisterNewPosession(bool force = false)
    {
        // Registering the same possession again does nothing unless force is set.
        if (player.currentPosessionInfo == posession && !force)
        {
            return;
        }

        posession = player.currentPosessionInfo;

        if (posession.translateName)
        {
            // The name reads as the number, a dash, then the name, for example "010 - " followed
            // by the name. The name is translated only when translateName is set.
            posessionNameTxt.text = posession.posessionNumber + " - " + LocalizationManager.GetTranslation(posession.possesionName);
        }
        else
        {
            posessionNameTxt.text = posession.posessionNumber + " - " + posession.possesionName;
        }

        completedObj.SetActive(posession.rewardsClaimed);


        // Rows spawned earlier are destroyed before new ones are added, so rows do not pile up
        // across registrations.
        if (spawnedPersonInfos.Count > 0)
        {
            foreach (PersonInfoUI spi in spawnedPersonInfos)
            {
                Destroy(spi.gameObject);
            }

            spawnedPersonInfos.Clear();
        }

        if (spawnedJobInfos.Count > 0)
        {
            foreach (JobInfoUI spi in spawnedJobInfos)
            {
                Destroy(spi.gameObject);
            }

            spawnedJobInfos.Clear();
        }


        if (posessionHints.Count > 0)
        {
            foreach (GameObject ph in posessionHints)
            {
                Destroy(ph.gameObject);
            }

            posessionHints.Clear();
        }


        // An unavailable possession shows a single placeholder line and returns before NPCs,
        // security and jobs are built.
        if (posession.unavailable)
        {
            //spawn dumb info
            GameObject hintObj = Instantiate(posessionHintObj, posessionHintObj.transform.parent);
            hintObj.GetComponentInChildren<TextMeshProUGUI>(true).text = LocalizationManager.GetTranslation("area available soon");
            posessionHints.Add(hintObj);
            hintObj.SetActive(true);

            refreshLayout.Refresh();
            return;
        }

        foreach (NPC npc in posession.npcs)
        {
            PersonInfoUI spawn = Instantiate(personInfo, personInfo.transform.parent);
            spawn.AssignNPC(npc);
            spawn.gameObject.SetActive(true);            
            spawnedPersonInfos.Add(spawn);
        }

        string securityText = "";

        // Level 1 shows "increased" in the bad colour and level 0 shows "normal" in the neutral
        // colour. Any other level leaves the text after the label empty.
        if (posession.currentSecurityLevel == 1)
        {
            // ToHtmlStringRGBA gives eight hex digits for TextMeshPro's rich-text colour tag.
            securityText = "<color=#" + ColorUtility.ToHtmlStringRGBA(player.lastDayBadColor) + ">" + LocalizationManager.GetTranslation("increased") + "</color>";
        }
        else if (posession.currentSecurityLevel == 0)
        {
            securityText = "<color=#" + ColorUtility.ToHtmlStringRGBA(player.neutralUIColor) + ">" + LocalizationManager.GetTranslation("normal") + "</color>";
        }
        
        GameObject obj = Instantiate(posessionHintObj, posessionHintObj.transform.parent);
        obj.GetComponentInChildren<TextMeshProUGUI>(true).text = LocalizationManager.GetTranslation("security level") + ": " + securityText;
        obj.SetActive(true);
        posessionHints.Add(obj);

        if (posession.unlockedNPCBehaviours)
        {
            GameObject routine = Instantiate(posessionHintObj, posessionHintObj.transform.parent);
            routine.GetComponentInChildren<TextMeshProUGUI>(true).text = LocalizationManager.GetTranslation(posession.unlockedBehavioursInfo);
            routine.SetActive(true);
            posessionHints.Add(routine);
        }

        if (posession.unlockedHints)
        {
            foreach (PosessionHint hint in posession.hints)
            {
                GameObject spawn = Instantiate(posessionHintObj, posessionHintObj.transform.parent);
                spawn.GetComponentInChildren<TextMeshProUGUI>(true).text = LocalizationManager.GetTranslation(hint.hintInfo);
                spawn.SetActive(true);
                posessionHints.Add(spawn);

            }
        }

        if (posession.jobs.Count > 0)
        {
            for (int i = 0; i < posession.jobs.Count; i++)
            {
                // Only accepted jobs get a row. Completed, failed and unaccepted jobs are left
                // out.
                if (posession.jobs[i].isAccepted)
                {
                    JobInfoUI spawnJob = GameObject.Instantiate(jobInfo, jobInfo.transform.parent);
                    spawnJob.GetComponent<JobInfoUI>().AssignJob(posession.jobs[i]);
                    spawnJob.gameObject.SetActive(true);
                    spawnedJobInfos.Add(spawnJob);
                }
            }
        }

        // The layout is refreshed after all rows are added, so it measures the final set.
        refreshLayout.Refresh();
    }

    public void ClearPosession()
    {
        posession = null;
    }

    private void Update()
    {
        if(posession != null)
        {
            // Alpha moves at 10 per second, so a full fade in or out takes 0.1 seconds.
            mainInfoObj.alpha = Mathf.MoveTowards(mainInfoObj.alpha, 1f, Time.deltaTime * 10f);
        }
        else
        {
            mainInfoObj.alpha = Mathf.MoveTowards(mainInfoObj.alpha,0f, Time.deltaTime * 10f);
        }
    }
}
