/*
 * Orbits a camera around an assigned target with mouse look and scroll zoom, and pulls it in when
 * geometry blocks the view. Update only accumulates input. Render, which the network runner calls
 * because Start registers the component as a global, consumes that input, smooths yaw, pitch,
 * center and distance with SmoothDamp, and places the camera. Look input is ignored while the
 * local player has pause or chat open, or while the mouse is in the top-left screen corner.
 */
using UnityEngine;
using Fusion;

[DisallowMultipleComponent]
public class CameraOrbit : SimulationBehaviour
{
    [Header("Distance")]
    [SerializeField] private float desiredDistance = 4f;
    [SerializeField] private float minDistance = 2f;
    [SerializeField] private float maxDistance = 6f;

    [Header("Rotation")]
    [SerializeField] private float xSpeed = 300f;
    [SerializeField] private float ySpeed = 300f;
    [SerializeField] private float yMinLimit = -60f;
    [SerializeField] private float yMaxLimit = 80f;

    [Header("Smoothing (seconds)")]
    [SerializeField] private float followSmooth = 0.08f;
    [SerializeField] private float rotSmooth = 0.05f;
    [SerializeField] private float distSmooth = 0.08f;

    [Header("Obstruction")]
    [SerializeField] private LayerMask obstructionLayer;
    [SerializeField] private float sphereRadius = 0.2f;
    [SerializeField] private float surfaceOffset = 0.05f;

    // runtime state
    private Rewired.Player rewiredPlayer;
    /// <summary>
    /// yaw and pitch are the input targets, yawCur and pitchCur are the smoothed values actually
    /// applied, and the Vel fields carry SmoothDamp velocity between frames.
    /// </summary>
    private float yaw, pitch;
    private float yawCur, pitchCur;
    private float yawVel, pitchVel;

    private float distCur, distVel;
    private float lookX, lookY, scroll;
    [Header("References")]
    public WorldManager worldManager;

    private Vector3 centerCur;
    private Vector3 centerVel;
    private bool centerInitialized;

    // --- Start() ---
    private void Start()
    {
        var r = NetworkRunner.GetRunnerForGameObject(gameObject);
        // Registering as a global lets the runner call Render on this behaviour; OnDestroy removes
        // it again.
        if (r && r.IsRunning) r.AddGlobal(this);
        worldManager = WorldManager.Instance;
        rewiredPlayer = Rewired.ReInput.players.GetPlayer(0);

        Vector3 e = transform.eulerAngles;
        yawCur = yaw = e.y;
        pitchCur = pitch = e.x;
        distCur = desiredDistance;
    }

    private void OnDestroy()
    {
        var r = NetworkRunner.GetRunnerForGameObject(gameObject);
        if (r && r.IsRunning) r.RemoveGlobal(this);
    }

    public GameObject target;
    public void SetTarget(GameObject newTarget)
    {
        target = newTarget;
        // Snaps the smoothed center to the new target so the camera does not glide over from the
        // old one.
        if (target != null)
            centerCur = target.transform.position + new Vector3(0f, 0.1f, 0f);
    }

    private void Update()
    {
        if (!target) return;  // <-- use assigned target

        // Scroll accumulates before the pause check, so it still builds up while paused and is
        // applied on the next Render.
        scroll += Input.GetAxis("Mouse ScrollWheel") * 2f;

        if (worldManager != null)
        {
            if (worldManager.localPlayer.pauseActive || worldManager.localPlayer.chatActive) return;
        }

        Vector2 pos = Input.mousePosition;
        float coefOfDPI = Screen.dpi < 200
            ? 1f
            : Screen.dpi / 200f;
        // Mouse y counts from the bottom, so this excludes a 380 by 250 pixel area at the top
        // left. At 300 dpi the factor is 1.5 and the area becomes 570 by 375.
        if (pos.x < 380f * coefOfDPI && Screen.height - pos.y < 250f * coefOfDPI) return;

        lookX += rewiredPlayer.GetAxis("Mouse X");
        lookY += rewiredPlayer.GetAxis("Mouse Y");
    }

    public override void Render()
    {
        if (!target) return;  // <-- use assigned target

        float dt = Time.deltaTime;
        desiredDistance = Mathf.Clamp(desiredDistance - scroll, minDistance, maxDistance);
        scroll = 0f;

        // At the default speed of 300, each axis unit turns 6 degrees (300 × 0.02). The
        // accumulators are cleared so each input is applied only once.
        yaw += lookX * xSpeed * 0.02f;
        pitch -= lookY * ySpeed * 0.02f;
        lookX = lookY = 0f;

        // Only pitch is clamped, to -60..80 by default. Yaw grows without limit and
        // SmoothDampAngle handles the wrap.
        pitch = Mathf.Clamp(pitch, yMinLimit, yMaxLimit);
        yawCur = Mathf.SmoothDampAngle(yawCur, yaw, ref yawVel, rotSmooth, Mathf.Infinity, dt);
        pitchCur = Mathf.SmoothDampAngle(pitchCur, pitch, ref pitchVel, rotSmooth, Mathf.Infinity, dt);

        // 3) build rotation
        Quaternion camRot = Quaternion.Euler(pitchCur, yawCur, 0f);

        // 1) center target
        Vector3 desiredCenter = target.transform.position + new Vector3(0f, 0.1f, 0f);

        if (!centerInitialized)
        {
            centerCur = desiredCenter;
            centerInitialized = true;
        }

        centerCur = Vector3.SmoothDamp(centerCur, desiredCenter, ref centerVel, followSmooth, Mathf.Infinity, dt);

        // 2) SphereCast
        float targetDistance = desiredDistance;
        Vector3 desiredCamPos = centerCur + camRot * new Vector3(0f, 0f, -targetDistance);

        Vector3 castDir = (desiredCamPos - centerCur).normalized;
        float castLen = Vector3.Distance(centerCur, desiredCamPos);

        if (Physics.SphereCast(centerCur, sphereRadius, castDir, out var hit, castLen, obstructionLayer,
                               QueryTriggerInteraction.Ignore))
        {
            // The camera stops surfaceOffset short of the hit but never closer than minDistance: a
            // hit at 3 gives 2.95, and a hit at 1 gives 2.
            targetDistance = Mathf.Max(minDistance, hit.distance - surfaceOffset);
        }

        // 3) distance
        distCur = Mathf.SmoothDamp(distCur, targetDistance, ref distVel, distSmooth, Mathf.Infinity, dt);

        // 4) set pos/rot — separate values
        transform.rotation = camRot;
        transform.position = centerCur + camRot * new Vector3(0f, 0f, -distCur);
    }

    /// <summary>
    /// Wraps the angle by 360 once, only when it lies beyond ±360, then clamps it to min..max.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360f) angle += 360f;
        if (angle > 360f) angle -= 360f;
        return Mathf.Clamp(angle, min, max);
    }
}
