/*
 * Lets a gamepad move a cursor image over a list of RectTransforms and click them. The dpad steps
 * index forward or back with wrap-around. Check reparents the cursor onto the selected element,
 * with an optional UICursorOffset adjustment, and the confirm button invokes that element's
 * Button. Every quarter second of unscaled time, Update calls Check to show or hide the cursor
 * when the input mode changes. With getButtonsOnStart set, each enable rebuilds the list from
 * child Buttons after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class UIControllerButtons : MonoBehaviour
{
    private GameSettings gameSettings;
    public Image uiCursor;
    public string confirmButton = "A Button";
    public bool getButtonsOnStart;
    public float getButtonsDelay;
    public List<RectTransform> uiElements;
    public int index;

    private float checkTimer;
    private Rewired.Player rewiredPlayer;

    private void OnEnable()
    {
        // The cursor starts hidden each time the object is enabled, and the next Check decides
        // whether to show it.
        gameSettings = GameObject.FindGameObjectWithTag("GameSettings").GetComponent<GameSettings>();
        rewiredPlayer = ReInput.players.GetPlayer(0);
        uiCursor.gameObject.SetActive(false);

        StartCoroutine(GetButtons());
    }

    public IEnumerator GetButtons()
    {
        // The list is cleared first so re-enabling does not add the same buttons again; the wait
        // is realtime, so the delay still passes when timeScale is zero.
        if (getButtonsOnStart)
        {
            if(uiElements.Count > 0)
            {
                uiElements.Clear();
            }
            yield return new WaitForSecondsRealtime(getButtonsDelay);
            foreach (Button button in GetComponentsInChildren<Button>())
            {
                uiElements.Add(button.GetComponent<RectTransform>());
            }
        }
    }

    public void SetUICursorParent(Transform t)
    {
        // With worldPositionStays false the cursor takes the parent's local space, and scale and
        // position are reset so offsets start from the parent's origin.
        uiCursor.transform.SetParent(t, false);
        uiCursor.transform.localScale = Vector3.one;
        uiCursor.rectTransform.localPosition = Vector3.zero;
        uiCursor.rectTransform.anchoredPosition = Vector3.zero;
    }

    public void Check()
    {
        if (gameSettings.usingController && (uiElements.Count > 0))
        {
            uiCursor.gameObject.SetActive(true);
            // index must lie within uiElements; only NextElement and PrevElement wrap it.
            SetUICursorParent(uiElements[index].transform);

            if (uiElements[index].GetComponent<UICursorOffset>())
            {
                // In text-width mode the cursor goes under the child text and is pushed right by
                // the text's width plus offsetExtra, so a width of 120 and an extra of 10 move it
                // 130 units; otherwise the fixed offset is added to its anchored position.
                if (uiElements[index].GetComponent<UICursorOffset>().offsetIsTextWidth && uiElements[index].GetComponentInChildren<TMPro.TextMeshProUGUI>())
                {
                    SetUICursorParent(uiElements[index].GetComponentInChildren<TMPro.TextMeshProUGUI>().transform);
                    uiCursor.rectTransform.localPosition += new Vector3(uiElements[index].GetComponentInChildren<TMPro.TextMeshProUGUI>().rectTransform.sizeDelta.x + uiElements[index].GetComponent<UICursorOffset>().offsetExtra, 0f, 0f);
                }
                else
                {
                    uiCursor.rectTransform.anchoredPosition += uiElements[index].GetComponent<UICursorOffset>().offset;
                }
            }
        }
        else
        {
            uiCursor.gameObject.SetActive(false);
        }
    }

    public void NextElement()
    {
        index++;
        // Wraps forward: with 4 elements, index 3 steps to 0; PrevElement likewise turns -1 into
        // 3.
        if (index >= uiElements.Count)
        {
            index = 0;
        }
        Check();
    }

    public void PrevElement()
    {
        index--;
        if (index < 0)
        {
            index = uiElements.Count - 1;
        }

        Check();
    }

    private void Update()
    {
        checkTimer += Time.unscaledDeltaTime;

        if (checkTimer > 0.25f)
        {
            checkTimer = 0f;
            // Check runs only when cursor visibility disagrees with the input mode, so the cursor
            // is not reparented on every tick.
            if (gameSettings.usingController && uiCursor.gameObject.activeInHierarchy == false)
            {
                Check();
            }
            if (gameSettings.usingController == false && uiCursor.gameObject.activeInHierarchy == true)
            {
                Check();
            }
        }

        if (gameSettings.usingController)
        {
            if (rewiredPlayer.GetButtonDown("dpad right") || rewiredPlayer.GetButtonDown("dpad down"))
            {
                NextElement();
            }
            if (rewiredPlayer.GetButtonDown("dpad left") || rewiredPlayer.GetButtonDown("dpad up"))
            {
                PrevElement();
            }

            // The click fires only if the element has a Button that is interactable and active in
            // the hierarchy.
            if (rewiredPlayer.GetButtonDown(confirmButton))
            {
                if (uiElements[index].GetComponent<Button>())
                {
                    if (uiElements[index].GetComponent<Button>().interactable)
                    {
                        if (uiElements[index].gameObject.activeInHierarchy)
                        {
                            uiElements[index].GetComponent<Button>().onClick.Invoke();
                        }
                    }
                }
            }
        }
    }
}
