using UnityEngine;
using TMPro;

public class UIHoverFollow : MonoBehaviour
{
    [SerializeField] private RectTransform canvas; // Reference to the canvas RectTransform
    [SerializeField] private CanvasGroup canvasGroup; // Reference to the CanvasGroup

    [SerializeField]
    private Vector2 offset = new Vector2(10f, -10f); // Offset from the mouse position

    [SerializeField]
    private float smoothSpeed = 10f; // Speed of smoothing the hover movement

    [SerializeField]
    private bool clampToScreen = true; // Whether to clamp the hover within the canvas bounds

    private RectTransform rectTransform; // Reference to the RectTransform component

    private bool isHovering;
    private float fadeInDelay;

    public TextMeshProUGUI textComponent;
    private UICursorManager uiCursorManager;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();

        if(canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
    }

    private void Start()
    {
        uiCursorManager = UICursorManager.Instance;
    }

    public void SetText(string text, bool translate = true)
    {
        if(translate)
        {
            textComponent.text = I2.Loc.LocalizationManager.GetTranslation(text);
        } else
        {
            textComponent.text = text;
        }

        RefreshImmediately();
    }

    public void RefreshImmediately()
    {
        foreach(RectTransform rect in GetComponentsInChildren<RectTransform>())
        {
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        }
    }

    public void Activate(bool tru)
    {
        fadeInDelay = 0f;
        isHovering = tru;
    }

    private void Update()
    {
        if(isHovering)
        {

            if(fadeInDelay < 0.2f)
            {
                fadeInDelay += Time.unscaledDeltaTime;
                canvasGroup.alpha = 0f;
            } else
            {
                if (textComponent.text.Length > 0)
                {
                    canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 1f, Time.unscaledDeltaTime * 12.5f);
                } else
                {
                    canvasGroup.alpha = 0f;
                }
                
            }

            // Get the mouse position in screen space
            Vector2 mousePosition;
            if(uiCursorManager.cursorActive && uiCursorManager.cursorCanvas.activeInHierarchy)
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, uiCursorManager.cursorController.transform.position, canvas.GetComponent<Canvas>().worldCamera, out mousePosition);
            } else
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, Input.mousePosition, canvas.GetComponent<Canvas>().worldCamera, out mousePosition);
            }

            // Adjust the mouse position by the offset
            var pivotOffset = rectTransform.sizeDelta; // Width and height of the hover UI
            Vector2 realOffset = offset;

            realOffset.x += offset.x >= 0 ? pivotOffset.x * .5f : -pivotOffset.x * 0.5f; // Adjust based on pivot
            realOffset.y += offset.y >= 0 ? pivotOffset.y * .5f : -pivotOffset.y * 0.5f;

            mousePosition += realOffset;

            rectTransform.anchoredPosition = mousePosition; // Update the position

            if (clampToScreen)
            {
                ClampToCanvasBounds();
            }
        } else
        {
            canvasGroup.alpha = 0f;
        }
    }

    private void ClampToCanvasBounds()
    {
        Vector2 clampedPosition = rectTransform.anchoredPosition;

        Vector2 size = rectTransform.sizeDelta; // Width and height of the hover UI
        Vector2 canvasSize = canvas.sizeDelta; // Width and height of the canvas

        // Clamp the position so it doesn't go off-screen
        clampedPosition.x = Mathf.Clamp(clampedPosition.x, -canvasSize.x / 2 + size.x / 2, canvasSize.x / 2 - size.x / 2);
        clampedPosition.y = Mathf.Clamp(clampedPosition.y, -canvasSize.y / 2 + size.y / 2, canvasSize.y / 2 - size.y / 2);

        rectTransform.anchoredPosition = clampedPosition;
    }
}
