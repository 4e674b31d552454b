/*
 * Forces the UI layouts under this object to rebuild, either at once or at the end of the frame,
 * whenever it is enabled and, optionally, every refreshTimer seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RefreshLayoutUI : MonoBehaviour
{
    private void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        // The coroutine can't be started on an inactive object, so the deferred refresh is skipped
        // until it is active.
        if(gameObject.activeInHierarchy == true)
        {
            StartCoroutine(RefreshLayout());
        }
    }

    public void RefreshImmediately()
    {
        var allLayouts = GetComponentsInChildren<RectTransform>();

        // Each RectTransform in the subtree, this one included, is rebuilt on its own.
        foreach (RectTransform item in allLayouts)
        {
             LayoutRebuilder.ForceRebuildLayoutImmediate(item);
        }
    }

    public IEnumerator RefreshLayout()
    {
        // The list is taken before the wait, so children added later this frame are not rebuilt.
        var layout = GetComponentsInChildren<RectTransform>();
        yield return new WaitForEndOfFrame();

        foreach (RectTransform item in layout)
        {
             LayoutRebuilder.ForceRebuildLayoutImmediate(item);
        }
    }



    #region RefreshEveryFewSec

    public bool refreshEveryFewSec;
    public float refreshTimer = 5;
    private float timerF;

    void Update()
    {
        if(refreshEveryFewSec == true)
        {
            timerF += Time.deltaTime;

            // With refreshTimer 5, the refresh runs on the first frame after more than 5 seconds
            // have built up, and any extra time is dropped.
            if(timerF > refreshTimer)
            {
                timerF = 0;

                Refresh();
            }
        }
    }

    #endregion
}
