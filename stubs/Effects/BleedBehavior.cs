// Stand-in for the BleedBehavior blood-overlay image effect: holds its blood amount; draws nothing.
using UnityEngine;

public class BleedBehavior : MonoBehaviour
{
	public float BloodAmount;
}
