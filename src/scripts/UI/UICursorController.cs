/*
 * Drives a virtual UI cursor from Rewired axes, moving a RectTransform in screen pixels with
 * acceleration and clicking whatever element sits under it. A polling coroutine raycasts the UI
 * every 0.05 real seconds to track the hovered Selectable, Scrollbar and ButtonInformation, while
 * Update reads the submit button: a press invokes the hovered element and can latch a slider or
 * scrollbar drag, during which axis input changes that control's value instead of moving the
 * cursor. Hover tracking freezes while submit is held, and release clears the latches. Timing uses
 * unscaled time, so it keeps working when the time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using Rewired;
public class UICursorController : MonoBehaviour
{
    /// <summary>
    /// Pixels per second at the start of a move; speed ramps toward maxMoveSpeed over
    /// accelerationTime seconds of held input, both scaled by moveSpeedMulti.
    /// </summary>
    [SerializeField] private float baseMoveSpeed = 500f;
    [SerializeField] private float maxMoveSpeed = 1500f;
    public float moveSpeedMulti = 1;
    [SerializeField] private float accelerationTime = 1f;
    /// <summary>
    /// Percent of a slider's range moved per second at full input; 50 crosses half the range each
    /// second.
    /// </summary>
    [SerializeField] private float sliderSensitivity = 50f;
    /// <summary>
    /// Scaled by 0.35 in UpdateVerticalScrollbarValue, so the default 5 moves a scrollbar 1.75 of
    /// its 0 to 1 range per second at full input.
    /// </summary>
    [SerializeField] private float scrollbarSensitivity = 5f;

    [Header("Cursor Settings")]
    [SerializeField] private RectTransform cursorRect;
    [SerializeField] private Canvas canvas;

    [Header("Rewired Input Settings")]
    [SerializeField] private int playerId = 0;
    [SerializeField] private string horizontalAxis = "Horizontal";
    [SerializeField] private string verticalAxis = "Vertical";
    [SerializeField] private string mouseXAxis = "Mouse X";
    [SerializeField] private string mouseYAxis = "Mouse Y";
    [SerializeField] private string submitAction = "Submit";

    private Rewired.Player rewiredPlayer;
    private Vector2 currentPosition;
    /// <summary>
    /// Hovered Selectable; it survives a submit release, so it only changes when the next poll
    /// finds a different element.
    /// </summary>
    private Selectable currentSelected;
    /// <summary>
    /// Hovered scrollbar that a submit press can latch for dragging; stays null for scrollbars
    /// carrying GamepadScroll.
    /// </summary>
    private Scrollbar activeScrollbar;
    private ButtonInformation currentButtonInfo;
    private bool isHoldingSubmit;
    private Vector2 dragStartPosition;
    private float moveHoldTime;
    private Coroutine selectionCoroutine;
    private bool isHoldingSlider;
    private bool isHoldingScrollbar;
    private Image cursorImage;

    public Animator animator;

    private void OnEnable()
    {
        // Reset position when enabled
        currentPosition = new Vector2(Screen.width / 2, Screen.height / 2);
        // cursorRect may still be null on the first enable, since OnEnable runs before Start fills
        // it in.
        if (cursorRect != null)
        {
            cursorRect.position = currentPosition;
        }

        // Restart selection coroutine
        if (selectionCoroutine == null && gameObject.activeInHierarchy)
        {
            // OnDisable nulls the handle, so each re-enable starts one polling loop, and Start's
            // own check then skips a second one.
            selectionCoroutine = StartCoroutine(SelectionUpdateRoutine());
        }

        // Ensure initial hover check happens after a frame
        StartCoroutine(InitialSelectionAfterFrame());
    }

    private void Start()
    {
        if (cursorRect == null)
        {
            cursorRect = GetComponent<RectTransform>();
        }

        if (canvas == null)
        {
            canvas = GetComponentInParent<Canvas>();
        }

        cursorImage = cursorRect.GetComponent<Image>();
        // Get the Rewired Player
        rewiredPlayer = ReInput.players.GetPlayer(playerId);

        // Start selection check coroutine
        if (selectionCoroutine == null)
        {
            selectionCoroutine = StartCoroutine(SelectionUpdateRoutine());
        }

        if (cursorImage != null)
            cursorImage.enabled = true;
    }

    private void Update()
    {
        // Update does nothing until Start has fetched the Rewired player.
        if (rewiredPlayer == null)
            return;

        // Get movement input using Rewired
        float horizontal = rewiredPlayer.GetAxis(horizontalAxis);
        float vertical = rewiredPlayer.GetAxis(verticalAxis);




        // Move cursor using Rewired input
        if (!isHoldingSlider && !isHoldingScrollbar)
        {
            // Only the stick's direction is kept; normalizing drops its magnitude, so speed comes
            // solely from the hold-time ramp. Example with defaults: input held 0.5 seconds gives
            // 1000 pixels per second, about 16 pixels in a 0.016 second frame.
            float speed = CalculateAcceleratedSpeed(horizontal, vertical);
            Vector2 movement = new Vector2(horizontal, vertical).normalized;
            Vector2 deltaPosition = movement * speed * Time.unscaledDeltaTime;

            currentPosition += deltaPosition;
            currentPosition.x = Mathf.Clamp(currentPosition.x, 0, Screen.width);
            currentPosition.y = Mathf.Clamp(currentPosition.y, 0, Screen.height);
            cursorRect.position = currentPosition;
        }





        // Interaction
        if (rewiredPlayer.GetButtonDown(submitAction))
        {

            isHoldingSubmit = true;
            dragStartPosition = currentPosition;

            // An active blocker under the cursor ends this frame's Update early, but
            // isHoldingSubmit stays true until release, so hover tracking stays frozen meanwhile.
            if (TopmostIsBlocker())
                return;

            InteractWithCurrentElement();

            // Check for slider or scrollbar
            if (currentSelected != null && currentSelected.GetComponent<Slider>() != null)
            {
                // A hovered Slider wins; because Scrollbar is itself a Selectable without a
                // Slider, a hovered scrollbar fails this test and falls to the next branch.
                isHoldingSlider = true;
            }
            else if (activeScrollbar != null)
            {
                
                isHoldingScrollbar = true;
            }

        }

        if (rewiredPlayer.GetButtonUp(submitAction))
        {
            

            // Release clears both latches and forgets the scrollbar; the next poll picks a
            // scrollbar up again if it is still under the cursor.
            isHoldingSubmit = false;
            isHoldingSlider = false;
            isHoldingScrollbar = false;
            activeScrollbar = null;
            if (currentSelected != null)
            {
                currentSelected.OnDeselect(null);
            }
            if (cursorImage != null)
                cursorImage.enabled = true;
        }

        // Handle slider dragging
        if (isHoldingSubmit && currentSelected != null && isHoldingSlider)
        {
            Slider slider = currentSelected.GetComponent<Slider>();
            if (slider != null && slider.interactable)
            {
                // Inside the 0.1 dead zone the slider keeps its value, but the cursor stays hidden
                // either way while the drag lasts.
                if (Mathf.Abs(horizontal) > 0.1f)
                {
                    UpdateSliderValue(horizontal);
                    if (cursorImage != null)
                        cursorImage.enabled = false;
                }
                else
                {
                    if (cursorImage != null)
                        cursorImage.enabled = false;
                }
            }
        }

        // Handle scrollbar dragging
        if (isHoldingSubmit && activeScrollbar != null && isHoldingScrollbar)
        {
            if (Mathf.Abs(vertical) > 0.1f)
            {
                UpdateVerticalScrollbarValue(vertical);
                if (cursorImage != null)
                    cursorImage.enabled = false;
            }
            else
            {
                if (cursorImage != null)
                    cursorImage.enabled = false;
            }
        }

        // Show cursor when not dragging
        if (cursorImage != null && !isHoldingSlider && !isHoldingScrollbar)
            cursorImage.enabled = true;
    }

    private float CalculateAcceleratedSpeed(float horizontal, float vertical)
    {
        // Any axis beyond 0.1 counts as holding a move; dropping inside that zone resets the ramp
        // to base speed at once.
        if (Mathf.Abs(horizontal) > 0.1f || Mathf.Abs(vertical) > 0.1f)
        {
            moveHoldTime += Time.unscaledDeltaTime;
        }
        else
        {
            moveHoldTime = 0f;
        }

        // With accelerationTime 1, t reaches 1 after one second of holding, and speed then stays
        // at maxMoveSpeed times moveSpeedMulti.
        float t = Mathf.Clamp01(moveHoldTime / accelerationTime);
        return Mathf.Lerp(baseMoveSpeed * moveSpeedMulti, maxMoveSpeed * moveSpeedMulti, t);
    }


    /// <summary>
    /// One-shot hover check a frame after enabling: takes the first Selectable under the cursor
    /// unless an active blocker is hit first, and selects it in the EventSystem. Unlike the polling
    /// loop it never deselects a previous element and ignores scrollbars and ButtonInformation.
    /// </summary>
    private IEnumerator InitialSelectionAfterFrame()
    {
        // Wait one frame
        yield return null;

        // Force an initial hover check
        if (canvas != null && EventSystem.current != null)
        {
            Vector2 localCursorPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                canvas.GetComponent<RectTransform>(),
                currentPosition,
                canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : Camera.main,
                out localCursorPos
            );

            PointerEventData eventData = new PointerEventData(EventSystem.current)
            {
                position = currentPosition
            };

            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, raycastResults);
            Selectable newSelectable = null;
            // Iterate through raycast results to find a selectable element
            foreach (var result in raycastResults)
            {
                // Raycast results come sorted nearest first, so a blocker above any selectable
                // cancels the whole hover.
                UIClickBlocker blocker = result.gameObject.GetComponentInParent<UIClickBlocker>();
                if (blocker != null && blocker.BlockInteract())
                {
                    newSelectable = null;
                    break;
                }
                 newSelectable = result.gameObject.GetComponentInParent<Selectable>();
                if (newSelectable != null)
                {
                    break;
                }
             
            }

            if (newSelectable != null)
            {
                currentSelected = newSelectable;
                EventSystem.current.SetSelectedGameObject(newSelectable.gameObject);

                if(animator != null)
                animator.SetBool("Hover", true);
            }
            else
            {
                if (animator != null)
                animator.SetBool("Hover", false);
            }

            
        }

    }

    /// <summary>
    /// Loops while the coroutine runs, checking every 0.05 real seconds, about 20 times a second
    /// regardless of time scale.
    /// </summary>
    private IEnumerator SelectionUpdateRoutine()
    {
        
        while (true)
        {
            if (canvas != null && EventSystem.current != null)
            {
                Vector2 localCursorPos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    canvas.GetComponent<RectTransform>(),
                    currentPosition,
                    canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : Camera.main,
                    out localCursorPos
                );

                PointerEventData eventData = new PointerEventData(EventSystem.current)
                {
                    position = currentPosition
                };

                List<RaycastResult> raycastResults = new List<RaycastResult>();
                EventSystem.current.RaycastAll(eventData, raycastResults);

                Selectable newSelectable = null;
                Scrollbar newScrollbar = null;
                ButtonInformation newButtonInfo = null;

                // Iterate through raycast results to find a selectable element
                foreach (var result in raycastResults)
                {
                    UIClickBlocker blocker = result.gameObject.GetComponentInParent<UIClickBlocker>();
                    if (blocker != null && blocker.BlockInteract())
                    {
                        newSelectable = null;
                        newScrollbar = null;
                        newButtonInfo = null;
                        break;
                    }
                    // Each hit is searched upward for all three kinds at once, and the loop stops
                    // at the first hit that yields any of them, so they may come from different
                    // ancestors of that hit. A scrollbar usually comes back twice, as the
                    // Selectable and as the Scrollbar.
                    newSelectable = result.gameObject.GetComponentInParent<Selectable>();
                    newScrollbar = result.gameObject.GetComponentInParent<Scrollbar>();
                    newButtonInfo = result.gameObject.GetComponentInParent<ButtonInformation>();

                    // Scrollbars carrying GamepadScroll are never latched for cursor dragging,
                    // though they can still be hovered as a Selectable.
                    if (newScrollbar != null && newScrollbar.GetComponent<GamepadScroll>() != null)
                        newScrollbar = null;
                    if (newSelectable != null)
                        break;
                    if (newScrollbar != null)
                    break;
                    if (newButtonInfo != null)
                        break;
                }

                // Handle selectable hover changes
                if (currentSelected != newSelectable && !isHoldingSubmit)
                {
                    // The old selection is deselected and the EventSystem cleared before the new
                    // one is set, so only one element shows as selected.
                    if (currentSelected != null)
                    {
                        currentSelected.OnDeselect(null);
                        EventSystem.current.SetSelectedGameObject(null);
                        if (animator != null)
                            animator.SetBool("Hover", false);
                    }

                    currentSelected = newSelectable;

                    if (newSelectable != null)
                    {
                        EventSystem.current.SetSelectedGameObject(newSelectable.gameObject);
                        if (animator != null)
                            animator.SetBool("Hover", true);
                    }
                    else
                    {
                        if (animator != null)
                            animator.SetBool("Hover", false);
                    }
                }

                // Handle scrollbar hover changes
                if (activeScrollbar != newScrollbar && !isHoldingSubmit)
                {
                    // The scrollbar swaps in without callbacks; it only matters as the drag target
                    // on the next submit press.
                    activeScrollbar = newScrollbar;
                }

                // Handle ButtonInformation hover changes
                if (currentButtonInfo != newButtonInfo && !isHoldingSubmit)
                {
                    // ButtonInformation gets paired exit and enter calls, the old element's exit
                    // first.
                    if (currentButtonInfo != null)
                    {
                        currentButtonInfo.OnCursorExit();
                    }

                    currentButtonInfo = newButtonInfo;

                    if (newButtonInfo != null)
                    {
                        newButtonInfo.OnCursorEnter();
                    }
                }
            }
            

            yield return new WaitForSecondsRealtime(0.05f); // Update periodically
        }
    }

    private void UpdateSliderValue(float horizontalInput)
    {
        // Example with defaults: a 0 to 1 slider at full input over a 0.02 second frame moves 1 *
        // 0.02 * 50 * 0.01 = 0.01.
        Slider slider = currentSelected?.GetComponent<Slider>();
        if (slider == null || !slider.interactable)
            return;

        float range = slider.maxValue - slider.minValue;
        float adjustmentAmount = horizontalInput * Time.unscaledDeltaTime * sliderSensitivity * (range / 100f);

        // Whole-number sliders move at least one unit per frame in the input's direction: a 0 to
        // 10 slider computes 0.1, scales it to 0.01, and Max raises that to 1.
        if (slider.wholeNumbers)
        {
            adjustmentAmount = Mathf.Sign(horizontalInput) * Mathf.Max(Mathf.Abs(adjustmentAmount) * 0.1f, 1f);
        }

        float newValue = slider.value + adjustmentAmount;
        slider.value = Mathf.Clamp(newValue, slider.minValue, slider.maxValue);
    }

    private void UpdateVerticalScrollbarValue(float verticalInput)
    {
        if (activeScrollbar == null)
            return;

        float adjustmentAmount = verticalInput * Time.unscaledDeltaTime * scrollbarSensitivity * 0.35f;

        // Different behavior based on scrollbar direction
        float newValue;
        // TopToBottom subtracts so that pushing up still moves the handle toward the top;
        // horizontal directions fall through and simply add.
        if (activeScrollbar.direction == Scrollbar.Direction.BottomToTop)
        {
            newValue = activeScrollbar.value + adjustmentAmount;
        }
        else if (activeScrollbar.direction == Scrollbar.Direction.TopToBottom)
        {
            newValue = activeScrollbar.value - adjustmentAmount;
        }
        else
        {
            newValue = activeScrollbar.value + adjustmentAmount;
        }

        // Clamp the scrollbar value between 0 and 1
        activeScrollbar.value = Mathf.Clamp01(newValue);
    }

    private void InteractWithCurrentElement()
    {

        // Refuses the click when the topmost raycast hit sits under an active blocker, matching
        // the check Update makes before calling here.
        if (TopmostIsBlocker())
            return;

        // A missing or disabled element gets no Click animation and no callbacks.
        if (currentSelected == null || !currentSelected.interactable)
            return;

        if (animator != null)
            animator.SetTrigger("Click");

        // Invoke button click with all triggers
        Button button = currentSelected.GetComponent<Button>();
        if (button != null)
        {
            // A Button fires its onClick and then any PointerClick entries of an EventTrigger on
            // it, which receive a plain BaseEventData rather than pointer data.
            button.onClick.Invoke();

            // Also trigger EventTrigger entries
            EventTrigger eventTrigger = button.GetComponent<EventTrigger>();
            if (eventTrigger != null)
            {
                foreach (EventTrigger.Entry entry in eventTrigger.triggers)
                {
                    if (entry.eventID == EventTriggerType.PointerClick)
                    {
                        entry.callback.Invoke(new BaseEventData(EventSystem.current));
                    }
                }
            }
        }

        // RadarButton is called in addition to any Button handling, with a synthetic left click
        // whose position is left at its default.
        RadarButton rb = currentSelected.GetComponent<RadarButton>();
        if (rb != null)
        {
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.button = PointerEventData.InputButton.Left;
            rb.OnPointerClick(pointerEventData);
        }

        // Toggles and dropdowns
        Toggle toggle = currentSelected.GetComponent<Toggle>();
        if (toggle != null)
        {
            // Toggle, Dropdown and TMP_Dropdown are exclusive: the first one found acts and the
            // method returns.
            toggle.isOn = !toggle.isOn;
            return;
        }

        Dropdown dropdown = currentSelected.GetComponent<Dropdown>();
        if (dropdown != null)
        {
            dropdown.Show();
            return;
        }

        TMPro.TMP_Dropdown dropdown2 = currentSelected.GetComponent<TMPro.TMP_Dropdown>();
        if (dropdown2 != null)
        {
            dropdown2.Show();
            return;
        }
    }

    /// <summary>
    /// Looks only at the topmost raycast hit, unlike the polling loop that scans hits until it
    /// finds a target; no hits means not blocked. Dereferences EventSystem.current, so one must
    /// exist.
    /// </summary>
    private bool TopmostIsBlocker()
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current)
        {
            position = currentPosition
        };

        List<RaycastResult> raycastResults = new List<RaycastResult>();

        EventSystem.current.RaycastAll(eventData, raycastResults);

        if (raycastResults.Count == 0)
            return false;

        UIClickBlocker blocker = raycastResults[0].gameObject.GetComponentInParent<UIClickBlocker>();

        if(blocker != null && blocker.BlockInteract())
        {
            return true;
        }

        return false;
    }

    private void OnDisable()
    {
        // Undoes hover state so nothing stays highlighted while the cursor is off: deselects,
        // clears the EventSystem selection and sends OnCursorExit.
        if (currentSelected != null)
        {
            currentSelected.OnDeselect(null);
            EventSystem.current.SetSelectedGameObject(null);
            currentSelected = null;

            if (animator != null)
                animator.SetBool("Hover", false);
        }
        if (currentButtonInfo != null)
        {
            currentButtonInfo.OnCursorExit();
            currentButtonInfo = null;
        }

        // Stopping and nulling the handle lets OnEnable start a fresh polling loop next time.
        if (selectionCoroutine != null)
        {
            StopCoroutine(selectionCoroutine);
            selectionCoroutine = null;
        }

        // Clearing the latches and re-showing the image keeps a drag from resuming after a
        // re-enable.
        isHoldingSubmit = false;
        isHoldingSlider = false;
        isHoldingScrollbar = false;
        activeScrollbar = null;
        if (cursorImage != null)
            cursorImage.enabled = true;
    }
}
