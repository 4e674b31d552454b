/*
 * Fades a CanvasGroup from transparent to fully opaque each time the object is enabled, after an
 * optional delay.
 */
using UnityEngine;

public class FadeCanvasGroup : MonoBehaviour
{
    CanvasGroup group;
    public float fadeTime = 17.5f;
    public float delay; float delayTimer;

    void OnEnable()
    {
        SetAlpha();
    }

    public void SetAlpha()
    {
        group = GetComponent<CanvasGroup>();
        group.alpha = 0;
        delayTimer = delay;
    }

    void Update()
    {
        if (delayTimer > 0)
        {
            delayTimer -= Time.deltaTime;
        }
        else
        {
            if (group.alpha < 0.99f)
            {
                // Each frame this closes a fraction of the remaining gap. For example, fadeTime
                // 17.5 over 0.016 s gives 0.28. The alpha then snaps to exactly 1 once it passes
                // 0.99.
                group.alpha = Mathf.Lerp(group.alpha, 1, Time.unscaledDeltaTime * fadeTime);
            }
            else
            {
                if (group.alpha != 1)
                    group.alpha = 1;
            }
        }
    }
}
