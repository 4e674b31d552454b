/*
 * Drives a furniture placement preview. Each frame it tints the shared material and sets canPlace
 * from whether the sensor detects anything. While rotating, it accumulates extraEulerAngles, and
 * it snaps yaw to a right angle once rotation stops.
 */
using UnityEngine;
using Micosmo.SensorToolkit;

public class FurnitureShadow : MonoBehaviour
{
    public float wallOffset = 0.05f;
    public Vector3 extraEulerAngles;
    public float extraPositionY;

    public Vector3 rotation;
    public float rotationSpeed;
    public bool snap;

    public TriggerSensor sensor;
    public bool canPlace = true;

    public Material shadowMat;
    public Color32 blockedCol;
    public Color32 normalCol;

    bool rotating;
    bool inverseRot;
    float rotateBoost;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// inverse flips the spin direction by negating the rotation vector.
    /// </summary>
    public void Rotate(bool tru, bool inverse)
    {
        inverseRot = inverse;
        rotating = tru;
    }

    // Update is called once per frame
    void Update()
    {
        if(sensor.Detections.Count > 0)
        {
            canPlace = false;
            shadowMat.color = blockedCol;
        }
        else
        {
            shadowMat.color = normalCol;
            canPlace = true;
        }

        if(rotating)
        {
            snap = true;
            Vector3 currentAngleT = rotation;
            if(inverseRot) currentAngleT = -rotation;

            extraEulerAngles += currentAngleT * rotationSpeed * rotateBoost;

            // Boost ramps from 0 toward 2 at 5 per second, so spinning starts slowly and reaches
            // full speed after 0.4 s.
            rotateBoost = Mathf.MoveTowards(rotateBoost, 2f, Time.deltaTime * 5f);
        } else { rotateBoost = 0; }

        if (!rotating && snap)
        {
            snap = false;

            // Wraps yaw into [-180, 180). For example, 267 becomes -93, which rounds to -90 and is
            // within 5°, so it snaps.
            float angle = Mathf.Repeat(extraEulerAngles.y + 180, 360) - 180;

            float snappedAngle = Mathf.Round(angle / 90) * 90;

            float snapThreshold = 5f;

            if (Mathf.Abs(angle - snappedAngle) <= snapThreshold)
            {
                extraEulerAngles.y = snappedAngle;
            }
        }
    }
}
