/*
 * Drives the pinboard map panel. Each time it is enabled it collects Posession components from
 * tagged scene objects, resets the info text to a prompt, and shows only the map whose name
 * matches the loaded map. When a location is clicked, ViewLocationInfo fills the name and progress
 * text from the matching Posession, plays a paper sound and forces a layout refresh so the panel
 * resizes to the new text.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PinboardMap : MonoBehaviour
{
    public Pinboard pinboard;
    public List<GameObject> allMaps;
    public TextMeshProUGUI hoverLocationNameTxt;
    public TextMeshProUGUI hoverLocationInfoTxt;
    public RefreshLayoutUI refreshInfoLayout;
    private List<Posession> allPosessions = new List<Posession>();

    private void OnEnable()
    {
        GetPosessions();
        HideLocationInfo();
        ActivateMap();
    }

    public void GetPosessions()
    {
        GameObject[] allPos = GameObject.FindGameObjectsWithTag("PosessionScript");
        // The cached list is rebuilt only when the scene holds more tagged objects than it already
        // has; for example, with 3 cached and 3 found it returns early and keeps the old entries.
        if (allPosessions.Count >= allPos.Length)
        {
            return;
        }

        allPosessions.Clear();
        foreach (GameObject posess in allPos)
        {
            allPosessions.Add(posess.GetComponent<Posession>());
        }
    }

    public void ViewLocationInfo(MapLocationClick button)
    {
        hoverLocationNameTxt.text = button.posessionNumber;
        Posession foundPosession = null;
        // The first Posession whose number equals the button's is used, and the lines below
        // require such a match to exist.
        foreach (Posession posess in allPosessions)
        {
            if (posess.posessionNumber == button.posessionNumber)
            {
                foundPosession = posess;
                break;
            }
        }
        string lootLine = LocalizationManager.GetTranslation("loot:") + " " + foundPosession.foundLootAmount.ToString() + "/" + foundPosession.lootPrefs.Count.ToString();
        string vipLootLine = "\nVIP " + LocalizationManager.GetTranslation("loot:") + " " + foundPosession.foundVIPLootAmount.ToString() + "/" + foundPosession.vipLootPrefs.Count.ToString();
        // VIP, car and job lines are dropped when their list is empty, and each starts with a
        // newline so the loot line stays first; e.g. 2 of 5 loot, no VIP, 1 of 3 cars gives two
        // lines.
        if (foundPosession.vipLootPrefs.Count <= 0)
        {
            vipLootLine = "";
        }

        string stolenCarsLine = "\n" + LocalizationManager.GetTranslation("stolen cars") + ": " + foundPosession.stolenCarsAmount.ToString() + "/" + foundPosession.carPrefs.Count.ToString();
        if (foundPosession.carPrefs.Count <= 0)
        {
            stolenCarsLine = "";
        }

        // Counts the jobs with isCompleted set, shown against the total job count.
        int foundJobsAmount = 0;
        foreach (JobInstance job in foundPosession.jobs)
        {
            if (job.isCompleted)
            {
                foundJobsAmount++;
            }
        }
        string jobsLine = "\n" + LocalizationManager.GetTranslation("completed jobs") + ": " + foundJobsAmount.ToString() + "/" + foundPosession.jobs.Count.ToString();
        if (foundPosession.jobs.Count <= 0)
        {
            jobsLine = "";
        }
        hoverLocationInfoTxt.text = lootLine + vipLootLine + stolenCarsLine + jobsLine;
        pinboard.PlayPaperSound();
        refreshInfoLayout.RefreshImmediately();
    }

    public void HideLocationInfo()
    {
        hoverLocationNameTxt.text = "";
        hoverLocationInfoTxt.text = LocalizationManager.GetTranslation("Click on location to view info");
    }

    public void ActivateMap()
    {
        foreach (GameObject map in allMaps)
        {
            // Matching is by GameObject name, so a map whose name differs from loadedMapName is
            // hidden, and if none match, all are hidden.
            map.SetActive(map.gameObject.name == pinboard.WM.loadedMapName);
        }
    }
}
