/*
 * Turns this object to face the main camera, and can hide a linked object when the local player is
 * dead or the camera is too close or too far. Update runs three separate timers. The facing
 * updates every 0.05 s. The camera reference is refreshed from Camera.main every 0.5 s, but only
 * when it is missing or inactive. The visibility check runs every 0.25 s.
 */
using UnityEngine;

public class LookAtPlayer : MonoBehaviour
{
    private Transform playerCamera;

    public bool onAllAxis;

    public bool disableIfCloseOrFar;

    public bool disableIfPlayerDead;

    private float checkTimer;

    public float closeDist = 1f;

    public float farDist = 25f;

    public GameObject disableObj;
    private float cameraTimer;
    private float lookAtUpdateTimer;

    private void OnEnable()
    {
        // Starting both timers at their thresholds makes the first Update look up the camera and
        // run the visibility check straight away.
        cameraTimer = 0.5f;
        checkTimer = 0.25f;
    }

    private void Update()
    {
        lookAtUpdateTimer += Time.deltaTime;
        if (lookAtUpdateTimer > 0.05f)
        {
            lookAtUpdateTimer = 0f;
            if (playerCamera != null)
            {
                // Keeps this object's own height, so without onAllAxis it only turns about the
                // vertical axis.
                Vector3 worldPosition = new Vector3(playerCamera.transform.position.x, base.transform.position.y, playerCamera.transform.position.z);
                if (onAllAxis)
                {
                    base.transform.LookAt(playerCamera.transform.position);
                }
                else
                {
                    base.transform.LookAt(worldPosition);
                }
            }
        }
        cameraTimer += Time.deltaTime;
        if (cameraTimer >= 0.5f)
        {
            cameraTimer = 0f;
            if ((playerCamera == null || !playerCamera.gameObject.activeInHierarchy) && Camera.main != null)
            {
                playerCamera = Camera.main.transform;
            }
        }
        checkTimer += Time.deltaTime;
        if (!(checkTimer >= 0.25f))
        {
            return;
        }
        checkTimer = 0f;
        bool flag = true;
        if (disableIfPlayerDead && WorldManager.Instance.localPlayer != null && WorldManager.Instance.localPlayer.isDead)
        {
            flag = false;
        }
        if (disableIfCloseOrFar)
        {
            // With no usable camera the check ends here, and disableObj keeps its last state.
            if (playerCamera == null || !playerCamera.gameObject.activeInHierarchy)
            {
                return;
            }
            float num = Vector3.Distance(base.transform.position, playerCamera.transform.position);
            // Example: with closeDist 1 and farDist 25, a distance of 30 hides disableObj.
            if (num < closeDist || num > farDist)
            {
                flag = false;
            }
        }
        if (disableObj != null)
        {
            disableObj.SetActive(flag);
        }
    }
}
