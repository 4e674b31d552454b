/*
 * Moves the first-person hands every frame. Rotation sways with look input, clamped; it returns to
 * neutral when the cursor is visible, the game is paused, an interaction is filling or the player
 * waits for others, and the weapon's aim rotation replaces it when aiming. Position eases toward
 * one target picked by priority: animated entry, minigame, aiming, jumping, in air, dodging,
 * landing, then normal. Most targets add the held item's extra offset and a wall offset from
 * CheckWall, which pulls the hands back as a wall gets closer.
 */
using Micosmo.SensorToolkit;
using UnityEngine;

public class HandSway : MonoBehaviour
{
    public FPP_Player player;
    [Header("Sway Settings")]
    public float smooth;
    public float multiplier;

    [Header("Hiding hands near walls")]
    public RaySensor wallSensor;
    public float currentDistanceFromWall;
    public Vector3 hiddenHandsPosition;
    Vector3 hideHandsPosition, hideHandsLerp;
    [Header("Hiding hands")]
    public bool hideHands;

    [Header("Equip / Jump Settings")]
    public Vector3 normalPosition;
    public Vector3 currentItemExtraPosition;
    public Vector3 equippedPosition;
    public Vector3 jumpingPosition;
    public Vector3 inAirPosition;
    public Vector3 landedPosition;

    void Start()
    {
        var skinmeshes = GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var skin in skinmeshes)
        {
            // Keeps the hand meshes updating even when their bounds fall outside the view.
            skin.updateWhenOffscreen = true;
        }
    }
    void Update()
    {
        CheckWall();
        // Smooths the wall offset at rate 15 so the hands do not jump when the sensor result
        // changes.
        hideHandsLerp = Vector3.Lerp(hideHandsLerp, hideHandsPosition, Time.deltaTime * 15f);
        // Look input is scaled by multiplier, frame time, mouse sensitivity and 50, then clamped
        // to ±7.5 degrees below.
        float mouseX = player.rewiredPlayer.GetAxisRaw("Mouse X") * multiplier * Time.deltaTime * player.WM.gameSettings.gameSettingsData.mouseSensitivity * 50;
        float mouseY = player.rewiredPlayer.GetAxisRaw("Mouse Y") * multiplier * Time.deltaTime * player.WM.gameSettings.gameSettingsData.mouseSensitivity * 50;

        if (mouseX > 7.5f)
        {
            mouseX = 7.5f;
        }
        if (mouseX < -7.5f)
        {
            mouseX = -7.5f;
        }
        if (mouseY > 7.5f)
        {
            mouseY = 7.5f;
        }
        if (mouseY < -7.5f)
        {
            mouseY = -7.5f;
        }

        // Vertical look tilts around the local right axis with its sign flipped; horizontal look
        // turns around the up axis.
        Quaternion rotationX = Quaternion.AngleAxis(-mouseY, Vector3.right);
        Quaternion rotationY = Quaternion.AngleAxis(mouseX, Vector3.up);

        Quaternion targetRotation = rotationX * rotationY;

        if (Cursor.visible || player.characterController.pause || player.interactUI.fillingInteract || player.waitForOthers)
        {
            targetRotation = Quaternion.Euler(0, 0, 0);
        }

        // Checked last, so aiming overrides even the neutral rotation.
        if(player.weaponManager.isAiming)
        {
            targetRotation = Quaternion.Euler(player.weaponManager.currentWeapon.fppAimRotation.x, player.weaponManager.currentWeapon.fppAimRotation.y, player.weaponManager.currentWeapon.fppAimRotation.z);
        }

        // Unclamped, so if smooth × deltaTime goes above 1 the rotation overshoots its target.
        transform.localRotation = Quaternion.LerpUnclamped(transform.localRotation, targetRotation, smooth * Time.deltaTime);

        float lerpSpeed = 8f;

        // Attacking speeds up only the normal-position branch, from 8 to 30.
        if(player.weaponManager.attacking)
        {
            lerpSpeed = 30f;
        }

        if (player.isAnimatedEntry)
        {
            // During an animated entry the target is the wall offset alone, reached slowly at rate
            // 0.5.
            transform.localPosition = Vector3.Lerp(transform.localPosition, hideHandsLerp, Time.deltaTime * 0.5f);
        }
        else if (player.minigameActive)
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, equippedPosition, Time.deltaTime * 2f);
        }
        else if (player.weaponManager.isAiming)
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, player.weaponManager.currentWeapon.fppAimPosition, Time.deltaTime * 7.5f);
        }
        else
        {
            if (player.characterController.isJumping && !player.characterController.isFalling)
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, jumpingPosition + hideHandsLerp + currentItemExtraPosition, Time.deltaTime * 2f);
            }
            else
            {
                if (player.inAir)
                {
                    transform.localPosition = Vector3.Lerp(transform.localPosition, inAirPosition + hideHandsLerp + currentItemExtraPosition, Time.deltaTime * 0.5f);
                }
                else
                {
                    if (player.isDodging)
                    {
                        // Dodging uses a fixed offset of 5 cm down and back and leaves out the
                        // wall offset.
                        transform.localPosition = Vector3.Lerp(transform.localPosition, normalPosition + new Vector3(0, -0.05f, -0.05f) + currentItemExtraPosition, Time.deltaTime * 2f);
                    }
                    else
                    {
                        if (player.landing)
                        {
                            transform.localPosition = Vector3.Lerp(transform.localPosition, landedPosition + hideHandsLerp + currentItemExtraPosition, Time.deltaTime * 1f);
                        }
                        else
                        {
                            transform.localPosition = Vector3.Lerp(transform.localPosition, normalPosition + hideHandsLerp + currentItemExtraPosition, Time.deltaTime * lerpSpeed);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Passing true hides both plain and skinned renderers under this object, and false shows them.
    /// </summary>
    public void HideHands(bool tru)
    {
        var skinmeshes = GetComponentsInChildren<SkinnedMeshRenderer>();
        var normalmeshes = GetComponentsInChildren<MeshRenderer>();
        foreach (var skin in normalmeshes)
        {
            skin.enabled = !tru;
        }
        foreach (var skin in skinmeshes)
        {
            skin.enabled = !tru;
        }
    }

    /// <summary>
    /// Uses the sensor length minus the hit's distance from the hands: with length 1 and a hit 0.4
    /// away, the offset is 0.6 × hiddenHandsPosition. No offset while picking up.
    /// </summary>
    public void CheckWall()
    {
        if (wallSensor.IsObstructed && !player.weaponManager.pickingUp)
        {
            var hit = wallSensor.GetObstructionRayHit();
            currentDistanceFromWall = Vector3.Distance(hit.Point, transform.position);
            float distance = wallSensor.Length - currentDistanceFromWall;
            hideHandsPosition = hiddenHandsPosition * distance;
        }
        else
        {
            hideHandsPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Snaps to the equipped pose; Update then eases the hands back toward their current target.
    /// </summary>
    public void TriggerEquip()
    {
        transform.localPosition = equippedPosition;
    }
}
