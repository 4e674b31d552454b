/*
 * Shows one NPC's state as a portrait in the possession panel and rechecks that state every 2.5
 * seconds. The state shown depends on the parent panel's possession, whether routines are unlocked
 * and the NPC's behaviour for the current hour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PersonInfoUI : MonoBehaviour
{
    public PosessionUI mainScript;
    public NPC assignedNPC;
    public TextMeshProUGUI unknownTxt;
    public Image personImage;
    public Image deadImage;

    public Color32 disabledColor;
    public Color32 sleepingColor;
    public Color32 outsideColor;

    float refreshTimer;

    public void AssignNPC(NPC npc)
    {
        assignedNPC = npc;
        RefreshInfo();
    }

    public void RefreshInfo()
    {
        // Status is shown only when a possession is set, the NPC is ready and routines are
        // unlocked. Otherwise the portrait is greyed out and the unknown text is shown.
        if (mainScript.posession != null && assignedNPC.isReady)
        {
            if (mainScript.posession.unlockedNPCBehaviours)
            {
                unknownTxt.enabled = false;

                // The dead overlay replaces the portrait only when the NPC is knocked down and
                // cannot get up.
                deadImage.enabled = assignedNPC.knockedDown && !assignedNPC.canGetUp;
                personImage.enabled = !deadImage.enabled;

                NPC_Behaviour currentBehaviour = null;

                int currentHour = mainScript.player.WM.enviro.Time.hours;

                // Behaviours are indexed by the environment clock's hour, so at hour 14 the entry
                // at index 14 is used. The list therefore needs an entry for every hour that can
                // occur.
                currentBehaviour = assignedNPC.randomizedBehaviours[currentHour];
                

                // Colour priority runs from knocked down, to sleeping, to strolling outside. Any
                // other behaviour shows white.
                if (assignedNPC.knockedDown)
                {
                    personImage.color = disabledColor;
                }
                else if (currentBehaviour.sleep)
                {
                    personImage.color = sleepingColor;
                }
                else if (currentBehaviour.sidewalkStroll)
                {
                    personImage.color = outsideColor;                    
                }
                else
                {
                    personImage.color = Color.white;
                    
                }
            }
            else
            {
                personImage.color = disabledColor;
                unknownTxt.enabled = true;
            }
        }
        else
        {
            personImage.color = disabledColor;
            unknownTxt.enabled = true;
        }
    }

    private void Update()
    {
        // Nothing is refreshed until AssignNPC has run.
        if(assignedNPC != null)
        {
            refreshTimer += Time.deltaTime;

            if(refreshTimer > 2.5f)
            {
                refreshTimer = 0;
                RefreshInfo();              
            }

        }
    }
}
