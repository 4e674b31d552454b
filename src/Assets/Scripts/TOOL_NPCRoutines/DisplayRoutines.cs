/*
 * Shows an NPC's upcoming routine. DisplayRoutine plays a sound and outlines the NPC. Starting at
 * the current world hour, it groups consecutive hours of randomizedBehaviours that share one
 * behaviour into DisplayBehaviour spans and passes them to a newly spawned RoutineAI. Earlier
 * markers and the earlier spawned AI are destroyed first, and Update clears the outline and info
 * panel once the spawned AI is gone.
 */
using System.Collections.Generic;
using UnityEngine;
using HighlightPlus;

[System.Serializable]
public class DisplayBehaviour
{
    public int startHour;
    public int endHour;
    public int behaviourNumber;
    public NPC_Behaviour behaviourScript;
}

public class DisplayRoutines : MonoBehaviour
{
    public FPP_Player player;
    public AudioClip activateClip;
    private WorldManager WM;

    private NPC npcToDisplay;

    public Color32 npcColor;

    public RoutineAI routineAI;
    public List<RoutineMarker> spawnedMarkers;

    public List<DisplayBehaviour> behaviours;

    private GameObject spawnedAI;

    void Start()
    {
        WM = WorldManager.Instance;
    }

    public void DeleteSpawnedMarkers()
    {
        foreach (RoutineMarker marker in spawnedMarkers)
        {
            Destroy(marker.gameObject);
        }
        spawnedMarkers.Clear();
        if (spawnedAI != null)
        {
            Destroy(spawnedAI.gameObject);
        }
    }

    public void Display_Routines(NPC npc)
    {
        DisplayRoutine(npc);
    }

    public void DisplayRoutine(NPC npc)
    {
        player.sfxSource.PlayOneShot(activateClip, 0.75f);
        if (npcToDisplay != null)
        {
            DisableCurrentInfo();
        }

        npcToDisplay = npc;

        int currentHour = WM.enviro.Time.hours;
        int maxRoutines = player.skillManager.maxRoutineDisplay;
        DeleteSpawnedMarkers();

        behaviours.Clear();
        npcToDisplay.GetComponent<HighlightEffect>().outlineColor = npcColor;

        // Counts the hours already covered; each span is capped at the hours still left, so when
        // maxRoutines is positive the spans add up to exactly maxRoutines hours, and when it is
        // zero or below no span is made.
        int fillNoSpowns = 0;
        while (fillNoSpowns < maxRoutines)
        {
            DisplayBehaviour db = new DisplayBehaviour();
            NPC_Behaviour currentBehaviour = npc.randomizedBehaviours[currentHour];

            db.startHour = currentHour;
            db.behaviourScript = currentBehaviour;

            int endHour = (currentHour + 1) % 24;
            int duration = 1;

            // Extends the span while the next hour, wrapping from 23 to 0, keeps the same
            // behaviour, so endHour is exclusive; for example, if behaviour A is set for hours 22,
            // 23 and 0 and maxRoutines is 5, the span is startHour 22, endHour 1, with duration 3.
            while (duration < 24 && (fillNoSpowns + duration < maxRoutines) && npc.randomizedBehaviours[endHour] == currentBehaviour)
            {
                endHour = (endHour + 1) % 24;
                duration++;
            }

            db.endHour = endHour;
            behaviours.Add(db);

            fillNoSpowns += duration;
            currentHour = endHour;
        }

        GameObject spawnedAI = Instantiate(routineAI.gameObject, npc.transform.position, Quaternion.identity);
        spawnedAI.GetComponent<RoutineAI>().AssignInfo(behaviours);
        this.spawnedAI = spawnedAI;
    }

    public void DisableCurrentInfo()
    {
        npcToDisplay.GetComponent<HighlightEffect>().outlineColor = Color.white;
        npcToDisplay.canvas.nameAndInfoObj.SetActive(false);
    }

    /// <summary>
    /// Notices when the spawned AI has been destroyed elsewhere and resets the highlighted NPC.
    /// </summary>
    void Update()
    {
        if(spawnedAI == null && npcToDisplay != null)
        {
            DisableCurrentInfo();
            npcToDisplay = null;
        }
    }
}
