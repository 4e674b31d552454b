using InsaneSystems.Radar;
using UnityEngine;

public class IconHintData : MonoBehaviour
{
    public RadarObject selfRadarObject;
}
