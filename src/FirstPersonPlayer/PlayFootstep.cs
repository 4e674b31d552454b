/*
 * Plays one sound through the FootstepManager each time the object is enabled; playJump is checked
 * before playLand, and with neither set a footstep plays.
 */
using UnityEngine;

public class PlayFootstep : MonoBehaviour
{
    public FootstepManager footstepManager;
    public bool playJump;
    public bool playLand;
    public void OnEnable()
    {
        if (playJump)
        {
            footstepManager.PlayJumpOrLandSound(0);
        }
        else if (playLand)
        {
            footstepManager.PlayJumpOrLandSound(1);
        }
        else
        {
            footstepManager.PlayFootstepSound();
        }
    }
}
