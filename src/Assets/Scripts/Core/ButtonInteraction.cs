/*
 * Eases a transform's scale toward a selected or normal size, depending on what SetOn last
 * received, and plays an optional clip on every SetOn call.
 */
using UnityEngine;

public class ButtonInteraction : MonoBehaviour
{

    public Vector2 normalSize = Vector2.one;
    public Vector2 selectedSize = Vector2.one;
    public float speed = 6f;
    public Transform affectedTransform;

    private bool cursorOn;

    public AudioSource sfx;
    public AudioClip onClip;

    /// <summary>
    /// Resets the cursor state when the element is hidden, so it starts from the normal size when
    /// shown again; this also plays the clip if one is set.
    /// </summary>
    private void OnDisable()
    {
        SetOn(false);
    }

    public void SetOn(bool tru){
        cursorOn = tru;

        if(sfx != null && onClip != null){
            sfx.PlayOneShot(onClip);
        }
    }

    /// <summary>
    /// Unscaled time keeps the easing running while Time.timeScale is 0. At 60 fps with speed 6,
    /// each frame closes a tenth of the remaining gap.
    /// </summary>
    void Update()
    {
        if (cursorOn == true)
        {
            affectedTransform.localScale = Vector3.Lerp(affectedTransform.localScale, selectedSize, Time.unscaledDeltaTime * speed);

        }
        else
        {
            affectedTransform.localScale = Vector3.Lerp(affectedTransform.localScale, normalSize, Time.unscaledDeltaTime * speed);
        }
    }
}
