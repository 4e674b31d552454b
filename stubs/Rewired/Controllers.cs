// Stand-in for Rewired's controllers, their default maps (action to key name, for the game's key prompts) and actions.
using System;
using System.Collections.Generic;

namespace Rewired
{
	public enum ControllerType
	{
		Keyboard,
		Mouse,
		Joystick
	}

	public class Controller
	{
		public ControllerType type { get; }
		public int id { get; }
		public string name { get; }
		public bool isConnected { get; internal set; } = true;

		internal Controller(ControllerType type, int id, string name)
		{
			this.type = type;
			this.id = id;
			this.name = name;
		}
	}

	public class Joystick : Controller
	{
		internal Joystick(int id, string name) : base(ControllerType.Joystick, id, name)
		{
		}
	}

	public class ControllerStatusChangedEventArgs : EventArgs
	{
		public ControllerType controllerType { get; }
		public int controllerId { get; }

		internal ControllerStatusChangedEventArgs(ControllerType controllerType, int controllerId)
		{
			this.controllerType = controllerType;
			this.controllerId = controllerId;
		}
	}

	public class ControllerMap
	{
		static readonly Dictionary<string, string> keyboardKeys = new Dictionary<string, string>
		{
			["Interact"] = "E", ["Relock"] = "R", ["Drop"] = "G", ["Escape"] = "Escape"
		};
		static readonly Dictionary<string, string> mouseKeys = new Dictionary<string, string>
		{
			["Use"] = "Left Mouse Button"
		};
		static readonly Dictionary<string, string> joystickKeys = new Dictionary<string, string>
		{
			["Interact"] = "A", ["Use"] = "Right Trigger", ["Escape"] = "Start"
		};

		readonly ControllerType type;

		internal ControllerMap(ControllerType type)
		{
			this.type = type;
		}

		// An action missing from the tables is shown by its own name on the keyboard and the gamepad.
		public ActionElementMap GetFirstElementMapWithAction(string actionName, bool skipDisabledMaps)
		{
			// skipDisabledMaps is ignored and keys come from the fixed tables, not from the
			// player's own bindings as in Rewired.
			Dictionary<string, string> keys = type == ControllerType.Keyboard ? keyboardKeys : type == ControllerType.Mouse ? mouseKeys : joystickKeys;
			if (keys.TryGetValue(actionName, out string key))
				return new ActionElementMap(key);
			// So Relock on a gamepad shows Relock, while Use on the keyboard gives null, since the
			// mouse table holds Use.
			if (type == ControllerType.Joystick || type == ControllerType.Keyboard && !mouseKeys.ContainsKey(actionName))
				return new ActionElementMap(actionName);
			return null;
		}
	}

	public class ActionElementMap
	{
		public string elementIdentifierName { get; }

		internal ActionElementMap(string elementIdentifierName)
		{
			this.elementIdentifierName = elementIdentifierName;
		}
	}

	public class InputAction
	{
		public int id { get; }
		public string descriptiveName { get; }

		internal InputAction(int id, string descriptiveName)
		{
			this.id = id;
			this.descriptiveName = descriptiveName;
		}
	}
}
