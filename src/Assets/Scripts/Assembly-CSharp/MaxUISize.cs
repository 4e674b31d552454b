/*
 * Caps a RectTransform's size. While its ContentSizeFitter is enabled, a width or height over the
 * maximum turns the fitter off and clamps that axis, so the size then stays fixed.
 */
using UnityEngine;

public class MaxUISize : MonoBehaviour
{
    public float maxWidth = 100.0f;
    public float maxHeight = 100.0f;

    RectTransform t;
    UnityEngine.UI.ContentSizeFitter csf;
    void Start()
    {
        t = GetComponent<RectTransform>();
        csf = GetComponent<UnityEngine.UI.ContentSizeFitter>();
    }

    void Update()
    {
        // After a clamp has disabled the fitter, the size is no longer checked or limited.
        if (!csf.enabled)
            return;

        if(t.sizeDelta.x > maxWidth)
        {
            csf.enabled = false;
            t.sizeDelta = new Vector2(maxWidth, t.sizeDelta.y);
        }
        if(t.sizeDelta.y > maxHeight)
        {
            csf.enabled = false;
            t.sizeDelta = new Vector2(t.sizeDelta.x, maxHeight);
        }
    }
}
