/*
 * Holds a car controller reference and a skill name, hackerSkill by default.
 */
using UnityEngine;

public class CarAlarm : MonoBehaviour
{
    public CarController carScript;
    public string requiredSkill = "hackerSkill";
}
