// Stand-in for UnityEngine.Input (the legacy input): keys, mouse buttons and axes read a state that the start or a test sets; a click sends OnMouseDown to the collider under the pointer.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None, Return, Escape, Space, Tab, A, D, S, W, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9 }

	public static class Input
	{
		static readonly Dictionary<KeyCode, (bool held, int frame)> s_Keys = new Dictionary<KeyCode, (bool, int)>();
		static readonly Dictionary<int, (bool held, int frame)> s_Buttons = new Dictionary<int, (bool, int)>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static int s_AnyKeyFrame = -1;

		static Input() => Engine.OnReset += () => { s_Keys.Clear(); s_Buttons.Clear(); s_Axes.Clear(); mousePosition = Vector3.zero; };

		public static Vector3 mousePosition { get; set; }

		/// <summary>Presses (true) or releases (false) a key from this frame on (stand-in only).</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			s_Keys[key] = (pressed, Time.frameCount + 1);
			if (pressed) s_AnyKeyFrame = Time.frameCount + 1;
		}

		/// <summary>Presses or releases a mouse button from the next frame on (stand-in only).</summary>
		public static void SetMouseButton(int button, bool pressed)
		{
			s_Buttons[button] = (pressed, Time.frameCount + 1);
			if (pressed) s_AnyKeyFrame = Time.frameCount + 1;
		}

		/// <summary>Sets an axis' value (stand-in only).</summary>
		public static void SetAxis(string axisName, float value) => s_Axes[axisName] = value;

		public static bool GetKeyDown(KeyCode key) => s_Keys.TryGetValue(key, out var k) && k.held && k.frame == Time.frameCount;

		public static bool GetKeyDown(string name) => name.Length == 1 && char.IsDigit(name[0]) && GetKeyDown(KeyCode.Alpha0 + (name[0] - '0'));

		public static bool GetMouseButtonDown(int button) => s_Buttons.TryGetValue(button, out var b) && b.held && b.frame == Time.frameCount;

		/// <summary>Unity's part before Update: the left button pressed over a collider on the main camera's ray sends OnMouseDown to the behaviours of its object.</summary>
		internal static void SendMouseEvents()
		{
			if (!GetMouseButtonDown(0)) return;
			Camera cam = Camera.main;
			if (cam == null) return;
			Ray ray = cam.ScreenPointToRay(mousePosition);
			Collider under = null;
			float nearest = float.MaxValue;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				Bounds b = c.bounds;
				if (c.enabled && c.gameObject.layer != 2 && !b.Contains(ray.origin) && b.IntersectRay(ray, out float d) && d < nearest)
				{
					nearest = d;
					under = c;
				}
			}
			if (under != null) Triggers.Invoke(under.gameObject, "OnMouseDown");
		}

		public static bool anyKeyDown => s_AnyKeyFrame == Time.frameCount;

		public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out float v) ? v : 0f;

		public static float GetAxisRaw(string axisName) => GetAxis(axisName);
	}
}
