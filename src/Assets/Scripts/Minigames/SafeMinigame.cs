/*
 * Runs the dial-cracking minigame for one Safe. BeginMinigame binds the player and safe and
 * decides whether the stethoscope is in use. Update then reads input each frame and calls Turn,
 * which moves the dial and a number wrapping between 0 and 99.5 and plays louder, higher clicks
 * near the current target. Holding the floored number on the target for 0.25 s calls Next, which
 * records the value, advances the index, flips the required direction and calls Victory after the
 * last value. Turning the wrong way or leaving the target early triggers a reset, which spins the
 * dial back to 35° before input resumes.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SafeMinigame : MonoBehaviour
{
    public Camera mainCam;
    private Safe assignedSafe;
    private FPP_Player player;
    /// <summary>
    /// Base rate: with every other multiplier at 1, the number moves by turnMultiplier per second.
    /// </summary>
    public float turnMultiplier = 5;
    private float turnMultiTimed;
    /// <summary>
    /// Seconds the current turn input has been held. Update clears it when no turn key is pressed.
    /// </summary>
    private float turnMultiTimer;
    /// <summary>
    /// Eased toward 4 while fast rotation is held and back toward 1 otherwise. It scales both the
    /// dial angle and the number.
    /// </summary>
    private float shiftMulti;
    public float numberMultiplier;
    private int prevNr;
    public Item stethoItem;
    public GameObject stethoObj;
    public bool usingStetho;
    public GameObject dbObj;
    public TextMeshProUGUI dbTxt;
    /// <summary>
    /// currentDb is the click volume times 60. displayDb eases toward it for the on-screen text.
    /// </summary>
    private float currentDb, displayDb, turnClickVolume;
    /// <summary>
    /// Index into assignedSafe.values of the number currently being sought.
    /// </summary>
    public int currentValueIndex;
    /// <summary>
    /// 1 turns right and raises the number; 0 turns left and lowers it. Next alternates it.
    /// </summary>
    public int currentDirection;
    public Image arrowRight, arrowLeft;
    public Animation failAnim;
    private bool won = false;
    private float wonTimer = 0f;
    public Animation victoryAnim;
    public TextMeshProUGUI firstValueTxt, secondValueTxt;
    public Image firstCheckmark, secondCheckmark;
    public AudioSource sfx;
    public AudioClip turnClick, unlockClick, failSound;
    public TextMeshProUGUI numberTxt;
    /// <summary>
    /// The dial's X rotation in degrees. It rests at 35 and moves 3.5 degrees per unit of number.
    /// </summary>
    private float eulerAnglesX;
    public Transform turnable;
    public float currentNumber;
    private bool isAtRightNumber;
    private float rightNumberTimer;
    private bool controlDelay;
    private float controlDelayTimer;

    public void TriggerReset(bool discoverValue = true)
    {
        // While resetting, Update blocks input, hides the arrows and rotates the dial home.
        // discoverValue true records the current target as seen before the index returns to 0.
        resetting = true;

        if (discoverValue)
        {
            DiscoverValue();
        }

        currentNumber = 0;
        currentDirection = 1;
        currentValueIndex = 0;

        sfx.PlayOneShot(failSound);
        failAnim.Play();
    }

    public void ControlDelay(float time = 0.25f)
    {
        controlDelay = true;
        controlDelayTimer = time;
    }

    public void BeginMinigame(FPP_Player playerr, GameObject safeObj, Item item)
    {
        if (item == stethoItem)
        {
            stethoObj.SetActive(true);
            usingStetho = true;
            dbObj.SetActive(true);
        }
        else
        {
            stethoObj.SetActive(false);
            usingStetho = false;
            dbObj.SetActive(false);
        }

        // Update eases this back to 60, giving a short zoom effect on entry.
        mainCam.fieldOfView = 62;

        player = playerr;
        eulerAnglesX = 35f;
        currentNumber = 0f;
        currentDirection = 1;
        assignedSafe = safeObj.GetComponent<Safe>();
    }
    public void CheckDirection()
    {
        if (resetting)
        {
            arrowLeft.enabled = false;
            arrowRight.enabled = false;
            return;
        }

        if (currentDirection == 0)
        {
            arrowLeft.enabled = true;
            arrowRight.enabled = false;
        }
        else
        {
            arrowLeft.enabled = false;
            arrowRight.enabled = true;
        }
    }

    public void Turn(int direction)
    {
        // Slightly slows the number at higher values. At 20 the multiplier is 0.98, and from 40
        // upward it is 0.96.
        numberMultiplier = 1f - Mathf.Clamp(currentNumber, 0, 40)/1000;

        turnMultiTimer += Time.deltaTime;

        // For the first 0.5 s of a hold, or while on the target, speed is halved for fine control.
        if(turnMultiTimer < 0.5f || isAtRightNumber)
        {
            turnMultiTimed = 0.5f;
        }
        else
        {
            turnMultiTimed = 1f;
        }
        
        // Turning against the required direction resets without revealing the target. The turn
        // still applies for this frame.
        if (currentDirection != direction)
        { 
            TriggerReset(false);
        }

        if (direction == 1)
        {
            eulerAnglesX -= Time.deltaTime * 3.5f * turnMultiplier * shiftMulti * turnMultiTimed;
            // With deltaTime 0.02, turnMultiplier 5 and every other factor 1, the number rises by
            // 0.1 and the angle falls by 0.35 degrees.
            currentNumber += Time.deltaTime * turnMultiplier * numberMultiplier * shiftMulti * turnMultiTimed;
        }

        if (direction == 0)
        {
            eulerAnglesX += Time.deltaTime * 3.5f * turnMultiplier * shiftMulti * turnMultiTimed;
            currentNumber -= Time.deltaTime * turnMultiplier * numberMultiplier * shiftMulti * turnMultiTimed;
        }

        // A click plays only when the integer part of the number changes.
        if (prevNr != Mathf.FloorToInt(currentNumber))
        {
            if (usingStetho)
            {
                // This uses the volume of the previous click, since turnClickVolume is updated
                // below. A prior 0.6 shows as 36 dB.
                currentDb = turnClickVolume * 60;
                // With the stethoscope there are three bands: within ±3 (exclusive) the pitch is
                // 1.25 and volume 0.6, within ±6 it is 1.1 and 0.4, otherwise 1 and 0.3. Without
                // it, only a ±2 band stands out.
                if (currentNumber > assignedSafe.values[currentValueIndex] - 3 && currentNumber < assignedSafe.values[currentValueIndex] + 3)
                {
                    sfx.pitch = 1.25f;
                    turnClickVolume = 0.6f;
                }
                else if (currentNumber > assignedSafe.values[currentValueIndex] - 6 && currentNumber < assignedSafe.values[currentValueIndex] + 6)
                {
                    sfx.pitch = 1.1f;
                    turnClickVolume = 0.4f;
                }
                else
                {
                    sfx.pitch = 1f;
                    turnClickVolume = 0.3f;
                }
            }
            else
            {
                if (currentNumber > assignedSafe.values[currentValueIndex] - 2 && currentNumber < assignedSafe.values[currentValueIndex] + 2)
                {
                    turnClickVolume = 0.3f;
                    sfx.pitch = 1.1f;
                }
                else
                {
                    turnClickVolume = 0.15f;
                    sfx.pitch = 1f;
                }
            }
            sfx.PlayOneShot(turnClick, turnClickVolume);
        }
        prevNr = Mathf.FloorToInt(currentNumber);

        

        // Wraps the dial: rising past 99.5 goes to 0, and going below 0 goes to 99.5. Update
        // clamps the displayed value to 99.
        if(currentNumber >= 99.5f)
        {
            currentNumber = 0;
        }
        if(currentNumber < 0f)
        {
            currentNumber = 99.5f;
        }
        
    }

    public void DiscoverValue()
    {
        // Guards against the index stepping past the last value after the final Next.
        if (currentValueIndex >= assignedSafe.values.Count)
        {
            return;
        }

        discoverValueDelay = true;
        discoverDelayTimer = 0.5f;
        
        // Each value is stored in discoveredValues at most once.
        if (!assignedSafe.discoveredValues.Contains(assignedSafe.values[currentValueIndex]))
        {
            assignedSafe.discoveredValues.Add(assignedSafe.values[currentValueIndex]);
        }
    }

    public void Next()
    {
        if (resetting)
        {
            return;
        }

        DiscoverValue();

        // The index can reach values.Count here. Victory sets won, and Update returns early in
        // later frames before looking up a target with it.
        currentValueIndex++;

        if(currentValueIndex >= assignedSafe.values.Count)
        {
            Victory();
        }

        sfx.PlayOneShot(unlockClick, 1f);

        if (currentDirection == 0)
        {
            currentDirection = 1;
        }
        else
        {
            currentDirection = 0;
        }
        
    }

    public void QuitMinigame()
    {
        // Releases the player's minigame block before destroying this object.
        player.BlockPlayerMinigame(false, false, 0.2f);
        Destroy(gameObject);
    }

    public void CheckValueTexts()
    {
        // Checkmarks show how many values have been passed. Only the first two values get text:
        // the number once discovered, "?" otherwise.
        if (currentValueIndex >= 1)
        {
            firstCheckmark.enabled = true;
        }
        else
        {
            firstCheckmark.enabled = false;
        }
        if (currentValueIndex >= 2)
        {
            secondCheckmark.enabled = true;
        }
        else
        {
            secondCheckmark.enabled = false;
        }
        
        if (assignedSafe.discoveredValues.Contains(assignedSafe.values[0]))
        {
            firstValueTxt.text = "" + assignedSafe.values[0];
        }
        else
        {
            firstValueTxt.text = "?";
        }
        
        if (assignedSafe.discoveredValues.Contains(assignedSafe.values[1]))
        {
            secondValueTxt.text = "" + assignedSafe.values[1];
        }
        else
        {
            secondValueTxt.text = "?";
        }
        
    }

    public void Victory()
    {
        won = true;
        wonTimer = 0f;
        // Tells the safe it is unlocked. Update then waits one second before quitting.
        assignedSafe.RPC_SetUnlocked();
        victoryAnim.Play();
    }
    
    bool resetting;
    float resetTimer;

    /// <summary>
    /// DiscoverValue sets this for 0.5 s, and Update counts it down.
    /// </summary>
    bool discoverValueDelay;
    float discoverDelayTimer;
    
    void Update()
    {
        mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView, 60, Time.deltaTime * 5);
        // If the player dies, the object is destroyed without calling QuitMinigame.
        if (player.isDead)
        {
            Destroy(gameObject);
            return;
        }

        if (won)
        {
            arrowLeft.enabled = false;
            arrowRight.enabled = false;
            
            wonTimer += Time.deltaTime;
            if(wonTimer >= 1f)
            {
                wonTimer = 0f;
                QuitMinigame();
            }
            return;
        }
        
        if (discoverValueDelay)
        {
            discoverDelayTimer -= Time.deltaTime;
            if(discoverDelayTimer <= 0f)
            {
                discoverValueDelay = false;
            }
        }
        // Destroy takes effect at the end of the frame, so the rest of this Update still runs
        // after quitting.
        if (player.rewiredPlayer.GetButtonDown("Escape") || Input.GetKeyDown(KeyCode.Escape))
        {
            QuitMinigame();
        }
        
        turnable.transform.localRotation = Quaternion.Euler(eulerAnglesX, 0f, 0f);

        displayDb = Mathf.Lerp(displayDb, currentDb, Time.deltaTime * 15f);
        dbTxt.text = Mathf.RoundToInt(displayDb) + "dB";

        // Clamped because currentNumber can be 99.5 after wrapping below zero.
        int currentNumberInt = Mathf.FloorToInt(currentNumber);
        if(currentNumberInt > 99)
        {
            currentNumberInt = 99;
        }
        if (currentNumberInt == assignedSafe.values[currentValueIndex] && !resetting)
        {
            isAtRightNumber = true;
        }

        // The target must be held. Moving off it calls TriggerReset with discovery, which reveals
        // the missed value and restarts from the first value.
        if (!resetting && isAtRightNumber)
        {
            rightNumberTimer += Time.deltaTime;
            if (currentNumberInt != assignedSafe.values[currentValueIndex])
            {
                isAtRightNumber = false;
                rightNumberTimer = 0f;
                TriggerReset();
            }
            
            // After 0.25 s on the target, the value counts as entered.
            if (rightNumberTimer >= 0.25f)
            {
                rightNumberTimer = 0f;

                isAtRightNumber = false;

                Next();
            }
        }

        CheckDirection();
        CheckValueTexts();

        if (controlDelay)
        {
            controlDelayTimer -= Time.deltaTime;

            if(controlDelayTimer <= 0f)
            {
                controlDelay = false;
            }
        }
        
        numberTxt.text = "" + currentNumberInt;

        if (!resetting)
        {
            if (player.rewiredPlayer.GetButton("Quicker safe rotation"))
            {
                shiftMulti = Mathf.Lerp(shiftMulti, 4, Time.deltaTime * 2.5f);
            }
            else
            {
                shiftMulti = Mathf.Lerp(shiftMulti, 1, Time.deltaTime * 5f);
            }

            if (!controlDelay)
            {
                if(player.rewiredPlayer.GetButton("Minigame left"))
                {
                    Turn(0);
                }
                else if(player.rewiredPlayer.GetButton("Minigame right"))
                {
                    Turn(1);
                }
                else
                {
                    // Releasing both turn keys restarts the 0.5 s slow start.
                    turnMultiTimer = 0f;
                }
            }
        }
        else if (resetting)
        {
            // Returns the dial at 180 degrees per second. MoveTowards lands exactly on 35, and a
            // 0.25 s control delay follows before input resumes.
            eulerAnglesX = Mathf.MoveTowards(eulerAnglesX, 35f, Time.deltaTime * 180f);
            if(eulerAnglesX == 35f)
            {
                ControlDelay();
                resetting = false;
            }
        }
    }
}
