// Stand-in for Waypoint Indicators' Waypoint_Indicator: a world marker with its description text; draws nothing.
using UnityEngine;

public class Waypoint_Indicator : MonoBehaviour
{
	public string textDescription;
}
