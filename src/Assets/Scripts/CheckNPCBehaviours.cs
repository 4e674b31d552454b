/*
 * Gathers the distinct hours listed across all of npcToCheck's behaviours, then logs a message for
 * each entry in hoursToContain that is missing from that set; for example, behaviours covering 8
 * and 9 checked against hoursToContain {8, 10} log only hour 10.
 */
using com.cyborgAssets.inspectorButtonPro;
using System.Collections.Generic;
using UnityEngine;

public class CheckNPCBehaviours : MonoBehaviour
{
    public List<int> hoursToContain = new List<int>();
    public NPC npcToCheck;
    [ProButton]
    public void CheckNPCBehaviour()
    {
        List<int> foundDates = new List<int>();
        for (int i = 0; i < npcToCheck.allBehaviours.Count; i++)
        {
            foreach(int hour in npcToCheck.allBehaviours[i].hours)
            {
                if (!foundDates.Contains(hour))
                {
                    foundDates.Add(hour);
                }
            }
        }

        foreach(int hour in hoursToContain)
        {
            if (!foundDates.Contains(hour))
            {
                Debug.Log("Missing behaviour for hour " + hour + ":00");
            }
        }
    }
}
