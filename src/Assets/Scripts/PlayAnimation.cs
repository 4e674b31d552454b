/*
 * Waits delay seconds after Start, then plays the named clip on this object's Animation component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayAnimation : MonoBehaviour
{
    public float delay;
    public string animationName;
    private Animation anim;
    public bool destroyAfterAnimation;
    IEnumerator Start()
    {
        anim = gameObject.GetComponent<Animation>();
        yield return new WaitForSeconds(delay);
        anim.Play(animationName);

        if (destroyAfterAnimation)
        {
            // When destroyAfterAnimation is set, isPlaying is polled at the end of each frame, and
            // the object is destroyed once the clip stops.
            while(anim.isPlaying == true)
            {
                yield return new WaitForEndOfFrame();
            }
            Destroy(gameObject);
        }
    }
}
