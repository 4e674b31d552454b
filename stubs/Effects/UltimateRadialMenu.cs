// Stand-in for Ultimate Radial Menu: a menu that is shown or hidden, with buttons holding their icon, size and state; draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UltimateRadialMenu : MonoBehaviour
{
	[Serializable]
	public class UltimateRadialButton
	{
		public Sprite icon;
		public float iconSize;
		public bool buttonDisabled;

		public void UpdateIcon(Sprite newIcon) => icon = newIcon;

		public void OnEnable() => buttonDisabled = false;

		public void OnDisable() => buttonDisabled = true;
	}

	public List<UltimateRadialButton> UltimateRadialButtonList = new List<UltimateRadialButton>();

	// The button under the pointer, -1 for none; the start or a test sets it, as pointing at a button would.
	public int CurrentButtonIndex { get; set; } = -1;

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
}
