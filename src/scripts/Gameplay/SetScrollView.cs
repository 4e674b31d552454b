/*
 * Each time the object is enabled, waits for the end of the frame, then sets its ScrollRect's
 * vertical scrollbar value to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SetScrollView : MonoBehaviour
{
    void OnEnable()
    {
        StartCoroutine(SetViewToOne());
    }

    public IEnumerator SetViewToOne()
    {
        yield return new WaitForEndOfFrame();
        // Scrollbar values run from 0 to 1, so this moves it to the end of its range.
        GetComponent<UnityEngine.UI.ScrollRect>().verticalScrollbar.value = 1;
    }
}
