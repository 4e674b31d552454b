/*
 * Shows an NPC's status canvas only when the camera is near and there is something to show. Every
 * 0.25 s it turns the canvas on if the camera is within 45 units and anger or knockdown fill is
 * above 5%, or the tied or dead UI is active. Every 2.5 s it refreshes the camera reference and
 * the cached distance, so the quick check can use a distance up to 2.5 s old.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NPC_Canvas : MonoBehaviour
{
    [Header("Canvas and UI")]
    public Canvas canvas;
    public GameObject canvasObj;
    public GameObject angerUI;
    public Image angerFillUI;
    public GameObject knockdownUI;
    public Image knockdownFillUI;
    public GameObject tiedUI;
    public Image tiedFillUI;
    public GameObject nameAndInfoObj;
    public TextMeshProUGUI nameTxt;
    public GameObject deadUI;

    //Camera values
    private float dist;
    private float checkDistTimer = 0;
    private float quickCheckTimer = 0;

    //Camera
    private GameObject camera;

    private void Update()
    {
        checkDistTimer += Time.deltaTime;
        quickCheckTimer += Time.deltaTime;

        if (quickCheckTimer > 0.25f)
        {
            quickCheckTimer = 0;

            bool activate = false;

            if (dist < 45f)
            {
                if (angerFillUI.fillAmount > 0.05f || knockdownFillUI.fillAmount > 0.05f || tiedUI.activeSelf || deadUI.activeSelf)
                {
                    activate = true;
                }
            }

            canvas.enabled = activate;
            canvasObj.SetActive(activate);
        }

        if (checkDistTimer > 2.5f)
        {
            checkDistTimer = 0;

            // Fetches Camera.main again when the cached camera was destroyed or deactivated.
            if (camera == null || !camera.gameObject.activeInHierarchy)
            {
                camera = Camera.main.gameObject;
            }

            // With no camera the distance becomes 0, which the quick check treats as near.
            if (camera)
                dist = Vector3.Distance(transform.position, camera.transform.position);
            else
                dist = 0;
        }
    }
}
