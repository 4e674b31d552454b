// Stand-in for Ultimate Radial Menu: a menu shown or hidden around the screen's centre, with buttons holding their icon, size, state and the call a scene gives each;
// while it is shown, the pointer's direction from the centre picks the button under it and a left click calls that button unless it is disabled. Draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UltimateRadialMenu : MonoBehaviour
{
	[Serializable]
	public class UltimateRadialButton
	{
		public Sprite icon;
		public float iconSize;
		public bool buttonDisabled;
		public UnityEvent unityEvent = new UnityEvent();

		public void UpdateIcon(Sprite newIcon) => icon = newIcon;

		public void OnEnable() => buttonDisabled = false;

		public void OnDisable() => buttonDisabled = true;
	}

	public List<UltimateRadialButton> UltimateRadialButtonList = new List<UltimateRadialButton>();

	// How far from the centre (pixels) the pointer must be to point at a button.
	public float minRange = 50f;

	// The button under the pointer, -1 for none.
	public int CurrentButtonIndex { get; private set; } = -1;

	public bool IsEnabled { get; private set; }

	public void Enable() => IsEnabled = true;

	public void Disable()
	{
		IsEnabled = false;
		CurrentButtonIndex = -1;
	}

	public void DisableImmediate() => Disable();

	// Buttons are not drawn, so there is no layout to update.
	public void UpdatePositioning() { }

	void Update()
	{
		int count = UltimateRadialButtonList.Count;
		if (!IsEnabled || count == 0) return;
		Vector2 fromCentre = (Vector2)Input.mousePosition - new Vector2(Screen.width, Screen.height) / 2f;
		if (fromCentre.magnitude < minRange)
		{
			CurrentButtonIndex = -1;
			return;
		}
		// the first button is at the top, the others follow clockwise, each over an equal arc
		float arc = 360f / count, angle = (float)Math.Atan2(fromCentre.x, fromCentre.y) * Mathf.Rad2Deg;
		CurrentButtonIndex = Mathf.FloorToInt(Mathf.Repeat(angle + arc / 2f, 360f) / arc) % count;
		UltimateRadialButton button = UltimateRadialButtonList[CurrentButtonIndex];
		if (Input.GetMouseButtonDown(0) && !button.buttonDisabled) button.unityEvent.Invoke();
	}
}
