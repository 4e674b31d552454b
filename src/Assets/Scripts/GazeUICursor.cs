/*
 * Lets the player work a world-space UI canvas by looking at it: each frame a GraphicRaycaster
 * test at the screen centre places a cursor, and Rewired button presses are sent as pointer down,
 * up and click events. Update first waits until WorldManager supplies the local player's camera.
 * After that, every 0.5 s it measures the distance from that camera to this object, fading the
 * canvas out beyond 20 units and refusing interaction beyond maxInteractionDistance through
 * HandleCursorTooFar.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GazeUICursor : MonoBehaviour
{
    [Header("References")]
    public Camera playerCamera;
    public Canvas worldCanvas;
    public RectTransform uiCursor;
    public GraphicRaycaster raycaster;
    public CanvasGroup canvasGroup;

    [Header("Interaction")]
    public float maxInteractionDistance = 3f; // how close the player must be
    public bool hideCursorWhenTooFar = true;   // hide or color cursor red if too far
    public bool hideCursorWhenNoHit = true;     // hide cursor when nothing is hit

    bool disableCanvas;

    /// <summary>
    /// Cleared and refilled each frame rather than reallocated.
    /// </summary>
    private readonly List<RaycastResult> _results = new List<RaycastResult>();
    Rewired.Player rewiredPlayer;
    public string rewiredKey;

    PointerEventData _ped;
    /// <summary>
    /// Starts at 0, so the canvas counts as near until the first 0.5 s check.
    /// </summary>
    float distToCamera;
    float distCheckTimer;

    /// <summary>
    /// Set in Start; until the local player exists, Update does nothing else.
    /// </summary>
    bool getPlayerCamera;

    // Start is called before the first frame update
    void Start()
    {
        // Falls back to the canvas's own raycaster and camera when they are not assigned.
        if (!raycaster && worldCanvas)
            raycaster = worldCanvas.GetComponent<GraphicRaycaster>();

        if (worldCanvas && !worldCanvas.worldCamera)
            worldCanvas.worldCamera = playerCamera;

        _ped = new PointerEventData(EventSystem.current);

        rewiredPlayer = ReInput.players.GetPlayer(0);

        getPlayerCamera = true;
    }

    // Update is called once per frame
    void Update()
    {
        if(getPlayerCamera)
        {
            if (WorldManager.Instance.localPlayer)
            {
                playerCamera = WorldManager.Instance.localPlayer.myCamera;
                worldCanvas.worldCamera = playerCamera;
                getPlayerCamera = false;
            }
            return;
        }

        if (playerCamera == null || raycaster == null || uiCursor == null || worldCanvas == null)
            return;

        distCheckTimer += Time.deltaTime;

        // Distance is sampled twice a second, so fading and the interaction limit react with up to
        // 0.5 s of lag.
        if (distCheckTimer >= 0.5f)
        {
            distCheckTimer = 0f;
            distToCamera = Vector3.Distance(playerCamera.transform.position, transform.position);
            disableCanvas = distToCamera > 20f;
        }

        if (disableCanvas)
        {
            // At 2 per second, a full fade takes 0.5 s; the canvas is disabled only once alpha
            // reaches 0 and is re-enabled at once when the player comes back within 20 units.
            if (canvasGroup.alpha > 0f)
                canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 0f, Time.deltaTime * 2f);
            else
                worldCanvas.enabled = false;
        }
        else
        {
            if (canvasGroup.alpha < 1f)
                canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 1f, Time.deltaTime * 2f);

            if (!worldCanvas.enabled)
                worldCanvas.enabled = true;
        }

        Vector2 center = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

        // The one PointerEventData is reset and aimed at the centre each frame, so the gaze always
        // acts as the pointer.
        _ped.Reset();
        _ped.position = center;
        _results.Clear();
        raycaster.Raycast(_ped, _results);

        if (_results.Count > 0)
        {
            // Only the first result is used for placing the cursor and for events.
            var first = _results[0];
            Vector3 worldPos = first.worldPosition;

            // Ignore hits far away
            if (distToCamera > maxInteractionDistance)
            {
                HandleCursorTooFar();
                return;
            }

            // Cursor position
            uiCursor.position = worldPos;

            // Show cursor if hidden
            if (!uiCursor.gameObject.activeSelf)
                uiCursor.gameObject.SetActive(true);

            // Click
            if (rewiredPlayer.GetButtonDown(rewiredKey))
            {
                // Down fires on press and up plus click on release, each on whatever is under the
                // centre in that frame.
                ExecuteEvents.ExecuteHierarchy(first.gameObject, _ped, ExecuteEvents.pointerDownHandler);
            }
            if (rewiredPlayer.GetButtonUp(rewiredKey))
            {
                ExecuteEvents.ExecuteHierarchy(first.gameObject, _ped, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.ExecuteHierarchy(first.gameObject, _ped, ExecuteEvents.pointerClickHandler);
            }
        }
        else
        {
            if (hideCursorWhenNoHit && uiCursor.gameObject.activeSelf)
                uiCursor.gameObject.SetActive(false);
        }
    }

    void HandleCursorTooFar()
    {
        if (hideCursorWhenTooFar)
        {
            if (uiCursor.gameObject.activeSelf)
                uiCursor.gameObject.SetActive(false);
        }
        else
        {
            // In this mode, the cursor is tinted red, and nothing in this class sets its colour
            // back.
            Image img = uiCursor.GetComponent<Image>();
            if (img)
                img.color = Color.red;
        }
    }
}
