/*
 * Sets the lock on this object's Openable from the security level of a matching Posession. Update
 * polls once a second until the world is ready and all players have spawned. It then scans objects
 * tagged PosessionScript for a loaded Posession whose posessionNumber equals posessionNr. Once one
 * is found, AssignSecurity copies the normal or increased lock settings onto the door and polling
 * stops.
 */
using UnityEngine;

public class IncreaseLockSecurity : MonoBehaviour
{
    Openable assignedDoor;
    public string posessionNr = "010";
    /// <summary>
    /// The tag search result is cached after the first ready check, so Posession objects created
    /// later are not found.
    /// </summary>
    GameObject[] posessions;
    Posession posession;
    public bool normalSecurityIsLocked;
    public Item normalSecurityItem;
    public string normalSecuritySkill;
    public int normalSecurityDifficulty;
    public bool increasedSecurityIsLocked;
    public Item increasedSecurityItem;
    public string increasedSecuritySkill;
    public int increasedSecurityDifficulty;

    bool tryLoad;
    float checkTimer;

    void Start()
    {
        tryLoad = true;
    }

    public void AssignSecurity()
    {
        assignedDoor = gameObject.GetComponent<Openable>();

        // Level 0 uses the normal settings and level 1 the increased ones; any other level leaves
        // the door untouched. An unlocked tier only clears isLocked, so earlier item, skill and
        // difficulty values stay on the door.
        if (posession != null && assignedDoor != null)
        {
            if (posession.currentSecurityLevel == 0)
            {
                if (normalSecurityIsLocked == true)
                {
                    assignedDoor.isLocked = true;
                    assignedDoor.requiredLockpickItem = normalSecurityItem;
                    assignedDoor.lockpickSkillID = normalSecuritySkill;
                    assignedDoor.lockDifficulty = normalSecurityDifficulty;
                }
                else
                    assignedDoor.isLocked = false;
            }                
            else if (posession.currentSecurityLevel == 1)
            {
                if (increasedSecurityIsLocked == true)
                {
                    assignedDoor.isLocked = true;
                    assignedDoor.requiredLockpickItem = increasedSecurityItem;
                    assignedDoor.lockpickSkillID = increasedSecuritySkill;
                    assignedDoor.lockDifficulty = increasedSecurityDifficulty;
                }
                else
                    assignedDoor.isLocked = false;
            }
        }            
    }

    void Update()
    {
        if (tryLoad == true)
        {
            checkTimer += Time.deltaTime;
            if (checkTimer >= 1f)
            {
                checkTimer = 0f;

                if (WorldManager.Instance.isReadyToPlay() && WorldManager.Instance.allPlayersSpawned())
                {
                    if (posessions == null)
                        posessions = GameObject.FindGameObjectsWithTag("PosessionScript");

                    foreach (var item in posessions)
                    {
                        // Tagged objects without a Posession component throw here and are skipped
                        // by the empty catch. If nothing matches, polling continues every second.
                        try
                        {
                            if (item.GetComponent<Posession>().posessionNumber == posessionNr && item.GetComponent<Posession>().isLoaded == true)
                            {
                                posession = item.GetComponent<Posession>();
                                AssignSecurity();
                                tryLoad = false;
                                break;
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }
    }
}
