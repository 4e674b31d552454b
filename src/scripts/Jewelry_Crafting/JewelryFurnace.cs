/*
 * Checks what lies inside a furnace about 0.75 s after its door closes. Exactly three jewelry
 * items that are all gold or all silver start a burn of about ten seconds, and any non-jewelry
 * item shows a warning instead. Update plays smoke and fire sound while the working flag is set,
 * and stops the burn if the door opens. When the progress circle fills, it destroys the detected
 * items and either shows ash, for fake jewelry, or spawns a bar on the state-authority peer.
 * createType carries the chosen result from the check to the end of the burn.
 */
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;
using UnityEngine.UI;

public class JewelryFurnace : NetworkBehaviour
{
    public Openable door; // Reference to the openable door script
    public TriggerSensor itemSensor; // Reference to the item sensor for detecting items
    public GameObject canvasObj;
    public GameObject circleUI;
    public Image circleImage;
    public GameObject badImageUI;
    public Transform spawnPos;

    public GameObject goldBar;
    public GameObject silverBar;
    public GameObject ashObj;
    public ParticleSystem smokeVfx;
    public AudioSource fireSfx;

    /// <summary>
    /// Result of the last check: 0 gold bar, 1 silver bar, 2 ash. It stays 0 when no burn starts.
    /// </summary>
    public int createType;
    public bool working = false;



    /// <summary>
    /// Set while the door is open, so a check runs only after a close.
    /// </summary>
    public bool checkItems;
    public float checkTimer;

    /// <summary>
    /// Resets every UI element and the burn state first, so any early return below leaves the
    /// furnace idle with nothing shown.
    /// </summary>
    public void CheckItems()
    {
        canvasObj.SetActive(false);
        circleUI.SetActive(false);
        badImageUI.SetActive(false);
        ashObj.SetActive(false);
        working = false;
        circleImage.fillAmount = 0;

        createType = 0;

        if (itemSensor.Detections.Count > 0)
        {
            int goldCount = 0;
            int silverCount = 0;
            bool containsFake = false;
            bool containsBad = false;

            foreach (GameObject detection in itemSensor.Detections)
            {
                Pickupable pickupable = detection.GetComponent<Pickupable>();
                if (pickupable != null && pickupable.assignedItem != null)
                {
                    if (pickupable.assignedItem.isJewelry)
                    {
                        // A single fake item is enough; it later overrides the metal type, so
                        // three gold items with one fake give ash.
                        if (pickupable.customProperty.Contains("fake"))
                        {
                            containsFake = true;
                        }

                        if (pickupable.assignedItem.itemName.Contains("gold"))
                        {
                            goldCount++;
                        }
                        if (pickupable.assignedItem.itemName.Contains("silver"))
                        {
                            silverCount++;
                        }
                    }
                    else
                        containsBad = true;
                }
            }


            // Counting happens before this test, but only exactly three detected objects go on;
            // with two or four the UI stays hidden from the reset above.
            if (itemSensor.Detections.Count != 3) return;

            if (containsBad)
            {
                canvasObj.SetActive(true);
                badImageUI.SetActive(true);
                return;
            }


            // Mixed metals start nothing and show no warning; for example, two gold and one silver
            // leave both counts below three.
            if (goldCount == 3 || silverCount == 3)
            {
                canvasObj.SetActive(true);

                if (containsFake)
                    createType = 2;
                else if (goldCount == 3)
                    createType = 0;
                else if (silverCount == 3)
                    createType = 1;

                working = true;
                circleUI.SetActive(true);
            }
        }
    }

    private void Update()
    {
        if(working && !smokeVfx.isPlaying)
        {
            smokeVfx.Play();
        }
        else  if(!working && smokeVfx.isPlaying)
        {
            smokeVfx.Stop();
        }

        if(working)
        {
            if (!fireSfx.isPlaying)
            {
                fireSfx.Play();
            }
            // Eases the volume toward 0.3 rather than jumping to it; at 60 fps each frame closes
            // about 0.8% of the remaining gap.
            fireSfx.volume = Mathf.Lerp(fireSfx.volume, 0.3f, Time.deltaTime /2);
        }
        else
        {
            // Fades by 1 per second, so from 0.3 the sound reaches zero in about 0.3 s and only
            // then stops.
            fireSfx.volume = Mathf.MoveTowards(fireSfx.volume, 0, Time.deltaTime);
            if (fireSfx.isPlaying && fireSfx.volume <= 0)
                fireSfx.Stop();
        }

        if (working)
        {
            // Opening the door cancels the burn but keeps the current fill; the next check sets
            // the fill back to zero.
            if (door.isOpen)
            {
                working = false;
                canvasObj.SetActive(false);
                return;
            }

            // Dividing by 10 makes the fill reach 1 after about ten seconds of burning with the
            // door closed.
            circleImage.fillAmount += Time.deltaTime / 10;

            if(circleImage.fillAmount >= 1)
            {
                circleImage.fillAmount = 0;
                working = false;
                canvasObj.SetActive(false);

                foreach(GameObject detection in itemSensor.Detections)
                {
                    Pickupable pble = detection.GetComponent<Pickupable>();
                    // Only the peer holding each item's state authority issues its destroy RPC.
                    if(pble != null && pble.HasStateAuthority)
                    {
                        pble.RPC_Destroy(false,false);
                    }
                }

                // The ash is shown on every peer that runs this. Bars are spawned only under state
                // authority, so a single networked bar results, and a gold bar also counts toward
                // the world total and an achievement.
                if(createType == 2)
                {
                    ashObj.SetActive(true);
                }
                else
                {
                    ashObj.SetActive(false);

                    if (HasStateAuthority)
                    {
                        if (createType == 0)
                        {
                            Runner.Spawn(goldBar, spawnPos.transform.position, spawnPos.transform.rotation);
                            WorldManager.Instance.smeltedGoldBars += 1;
                            WorldManager.Instance.RPC_UnlockAchievement("GOLD_BAR");
                        }
                        else if (createType == 1)
                        {
                            Runner.Spawn(silverBar, spawnPos.transform.position, spawnPos.transform.rotation);
                        }
                    }
                }
            }

        }


        if (door.isOpen == true)
        {
            checkItems = true;
        }

        // The timer runs only while armed and closed, and otherwise resets to zero. Reopening
        // within 0.75 s therefore restarts the wait.
        if (checkItems && door.isOpen == false)
        {
            checkTimer += Time.deltaTime;
            if (checkTimer > 0.75f)
            {
                checkTimer = 0;
                checkItems = false;
                CheckItems();
            }
        }
        else checkTimer = 0;
    }
}
