/*
 * Defines a component whose Start and Update methods are empty.
 */
using UnityEngine;

public class Terminal : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
