/*
 * Simulates one pin of the advanced lockpick. While the pin is active, the minigame's
 * changeScaleSpring squeezes its spring. Once the spring's absolute Y scale drops below a random
 * shake threshold, the top pin shakes and a timer runs. Near the break threshold, canUnlock is
 * set, and CheckIfCanUnlock turns that into isUnlocked when the player releases. Squeezing past
 * the break threshold or shaking too long resets the whole minigame, damages the current item
 * outside tutorial locks, and may break the pick. Start reads minigame.player, so the minigame
 * must already have its player set.
 */
using UnityEngine;
using HighlightPlus;

public class AdvancedPin : MonoBehaviour
{

    public AdvancedLockpickMinigame minigame;
    public Transform topPin;
    public Transform spring;
    public Transform topPinPosition;
    HighlightEffect highlight;
    public bool isActive;
    public bool isUnlocked;

    /// <summary>
    /// Starting Y scale of the spring; scaleY is a multiplier on it, where 1 means rest.
    /// </summary>
    float scaleYOri;
    float scaleY;

    [HideInInspector]
    public bool canUnlock;

    /// <summary>
    /// Width of the unlock window, as a fraction below the break threshold.
    /// </summary>
    public float fiddleAmount = 0.05f;

    [Header("Unlock")]
    public float springScaleToStartShake;
    public float springScaleToBreak;

    public float shakeForceInternal;


    [Header("Shake")]
    public float shakeSpeed = 90f;
    public float shakeAmount = 0.2f;

    public bool shake;
    /// <summary>
    /// Seconds of continuous shaking allowed before the pin fails.
    /// </summary>
    float shakeMaxTimer;
    float bigShakeTimer;


    void Start()
    {
        highlight = gameObject.GetComponent<HighlightEffect>();
        scaleYOri = spring.transform.localScale.y;
        scaleY = 1;
        // The thresholds compare against the absolute scale scaleYOri * scaleY. The break
        // threshold sits 0.08 below the shake threshold (0.1 with the skill) and is floored at
        // 0.75. For example, a shake threshold of 0.82 gives a break threshold of 0.74, which is
        // raised to 0.75.
        springScaleToStartShake = Random.Range(0.82f, 1f);
       
        if (minigame.player.skillManager.decreasedLockpickDifficulty)
        {
            springScaleToBreak = springScaleToStartShake - 0.1f;
        }
        else
        {
            springScaleToBreak = springScaleToStartShake - 0.08f;
        }

        if (minigame.player.skillManager.decreasedLockpickDifficulty)
        {
            // The same skill also extends the allowed shaking time from 1.5 s to 2.25 s.
            shakeMaxTimer = 2.25f;
        }
        else
        {
            shakeMaxTimer = 1.5f;
        }

        if (springScaleToBreak < 0.75f)
        {
            springScaleToBreak = 0.75f;
        }
    }

    public void ResetPin()
    {
        // scaleY is not reset here; Update eases it back to 1 while the pin is inactive.
        shake = false;
        isUnlocked = false;
        isActive = false;
        canUnlock = false;
        bigShakeTimer = 0;
    }

    public void CheckIfCanUnlock()
    {
        if (canUnlock)
        {
            isUnlocked = true;
        }
    }
    private void Update()
    {
 
        Vector3 topPinPos = topPinPosition.position;
        if (shake)
        {
            // The same sine offset is added on all three axes, so the pin jitters diagonally with
            // a size of shakeAmount / 1000 times shakeForceInternal.
            Vector3 posShake = new Vector3(topPinPos.x + (Mathf.Sin(Time.time * shakeSpeed) * (shakeAmount / 1000f)) * shakeForceInternal, topPinPos.y + (Mathf.Sin(Time.time * shakeSpeed) * (shakeAmount / 1000f)) * shakeForceInternal, topPinPos.z + (Mathf.Sin(Time.time * shakeSpeed) * (shakeAmount / 1000f)) * shakeForceInternal);

            topPin.transform.position = posShake;
        }
        else
        {
            topPin.transform.position = topPinPos;
        }
        if (isActive)
        {
            highlight.highlighted = true;
        }
        else
        {
            highlight.highlighted = false;
            
        }

        if (isUnlocked)
        {
            // An unlocked pin skips the spring update below, so its spring keeps its last scale.
            shake = false;
        }
        else if (isActive)
        {
            if (minigame.changeScaleSpring > 0.1f)
            {
                // The target is 1.05 − 0.38c − c/25 for tilt c: c = 0.5 gives 0.84 and c = 1 gives
                // 0.63. Below a tilt of 0.1 the spring relaxes back to 1.
                scaleY = Mathf.Lerp(scaleY, 1.05f - (minigame.changeScaleSpring * 0.38f) - minigame.changeScaleSpring / 25, Time.deltaTime * 30);
            }
            else
            {
                scaleY = Mathf.Lerp(scaleY, 1, Time.deltaTime * 15);
            }

            if ((scaleYOri * scaleY < springScaleToBreak) || bigShakeTimer >= shakeMaxTimer)
            {
                isActive = false;
                minigame.ResetMinigame();

                if (!minigame.assignedDoor.isTutorialLock)
                {
                    // Damage is 20 to 24, because the integer Random.Range excludes its upper
                    // bound.
                    minigame.player.inventory.AddDamageToCurrentItem(Random.Range(20, 25));
                }
                // The pick counts as broken when the slot became empty or its stack count changed
                // from the value at start.
                if (minigame.player.inventory.itemSlots[minigame.player.inventory.currentItemIndex].assignedItem == null || minigame.player.inventory.itemSlots[minigame.player.inventory.currentItemIndex].amount != minigame.amountOfToolAtStart)
                {
                    if (!minigame.assignedDoor.isTutorialLock )
                    {
						minigame.LockpickBroke();
					}
                }
                // Returning here skips the spring scale write for this frame.
                return;
            }

            if (scaleYOri * scaleY < springScaleToStartShake)
            {
                shake = true;
                // The ratio of break threshold to current scale approaches 1 as the spring nears
                // breaking. For example, 0.75 / 0.78 ≈ 0.96, which is above 0.95, so canUnlock is
                // set and the shake force becomes 0.96 + 1.16 ≈ 2.12. Outside the window, the
                // force is the ratio alone.
                float flt = (springScaleToBreak) / (scaleYOri * scaleY);
                bigShakeTimer += Time.deltaTime;
                if (flt > 1 - fiddleAmount)
                {
                    canUnlock = true;
                    flt += 0.2f;
                }
                else
                {
                    flt = 0;
                    canUnlock = false;
                }
                shakeForceInternal = (springScaleToBreak) / (scaleYOri * scaleY) + flt;
            }
            else
            {
                // Easing off above the shake threshold clears the timer, so shaking time is
                // counted per continuous stretch.
                bigShakeTimer = 0;
                canUnlock = false;
                shake = false;
            }
        }
        else
        {
            scaleY = Mathf.Lerp(scaleY, 1, Time.deltaTime * 10);
        }
        // Only Y is driven; X and Z stay fixed at 1.
        spring.transform.localScale = new Vector3(1, scaleYOri * scaleY, 1);

    }
}
