// Stand-in for Rewired's ReInput: the input state that the start or a test sets frame by frame, the players reading it, controllers and actions.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		internal class ButtonState
		{
			public bool pressed;
			public int pressSetAt = -1, releaseSetAt = -1, downFrame = -1, upFrame = -1, heldFrom;
		}

		// The action names that the game reads; an action's id is its index here.
		static readonly string[] actionNames =
		{
			"Interact", "Escape", "Use", "B Button", "A Button", "Relock", "dpad up", "dpad down", "dpad left", "dpad right",
			"Mouse X", "Mouse Y", "Movement forward", "Movement sideways", "Next keypad", "Minigame click", "Minigame left", "Minigame right",
			"Right Joystick X", "Right Joystick Y", "Left Joystick X", "Left Joystick Y", "Horizontal", "Vertical", "Submit",
			"abilityMenu", "Next camera", "Prev camera", "change camera", "Drop", "Throw", "next item", "prev item",
			"Quicker safe rotation", "MarkNPC", "Rotate furniture left", "Rotate furniture right", "Change ammo", "ZoomIn", "Dodge",
			"Reset hotwire", "Rotate lock", "fly up drone", "fly down drone", "drone beeper", "drone scanner", "drone upgrades",
			"drone place marker", "UnstuckPlayer", "push to talk", "HideCanvas", "chat", "flashlight"
		};

		static readonly Dictionary<string, ButtonState> buttons = new Dictionary<string, ButtonState>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly Dictionary<int, Player> playerList = new Dictionary<int, Player>();
		static readonly List<Controller> connected = new List<Controller>();
		static int nextJoystickId;
		internal static Controller keyboard, mouse;

		public static PlayerHelper players { get; } = new PlayerHelper();
		public static ControllerHelper controllers { get; } = new ControllerHelper();
		public static MappingHelper mapping { get; } = new MappingHelper();
		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

		static ReInput()
		{
			Engine.OnReset += Clear;
			Clear();
		}

		static void Clear()
		{
			buttons.Clear();
			axes.Clear();
			playerList.Clear();
			nextJoystickId = 0;
			keyboard = new Controller(ControllerType.Keyboard, 0, "Keyboard");
			mouse = new Controller(ControllerType.Mouse, 0, "Mouse");
			connected.Clear();
			connected.Add(keyboard);
			connected.Add(mouse);
		}

		// Stand-in only: presses or releases an action's button. The change shows in the first frame that reads the
		// button, if that is the frame it was made in or the next one (GetButtonDown/GetButtonUp true for that frame only).
		public static void SetButton(string action, bool pressed)
		{
			ButtonState b = Button(action);
			if (b.pressed == pressed)
				return;
			b.pressed = pressed;
			if (pressed)
				b.pressSetAt = Time.frameCount;
			else
				b.releaseSetAt = Time.frameCount;
		}

		// Stand-in only: sets an action's axis value; it holds until set again.
		public static void SetAxis(string action, float value)
		{
			axes[action] = value;
		}

		// Stand-in only: a gamepad is plugged in; raises ControllerConnectedEvent.
		public static Joystick ConnectController(string name)
		{
			Joystick joystick = new Joystick(nextJoystickId++, name);
			connected.Add(joystick);
			ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(ControllerType.Joystick, joystick.id));
			return joystick;
		}

		// Stand-in only: a gamepad is unplugged; it leaves every player and ControllerDisconnectedEvent is raised.
		public static void DisconnectController(Joystick joystick)
		{
			joystick.isConnected = false;
			connected.Remove(joystick);
			foreach (Player player in playerList.Values)
				player.controllers.RemoveController(joystick);
			ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(ControllerType.Joystick, joystick.id));
		}

		static ButtonState Button(string action)
		{
			if (!buttons.TryGetValue(action, out ButtonState b))
				buttons[action] = b = new ButtonState();
			return b;
		}

		// Binds a pending press or release to the frame that reads it first.
		internal static ButtonState Read(string action)
		{
			ButtonState b = Button(action);
			int frame = Time.frameCount;
			if (b.pressSetAt >= 0)
			{
				b.heldFrom = frame <= b.pressSetAt + 1 ? frame : b.pressSetAt + 1;
				if (frame <= b.pressSetAt + 1)
					b.downFrame = frame;
				b.pressSetAt = -1;
			}
			if (b.releaseSetAt >= 0)
			{
				if (frame <= b.releaseSetAt + 1)
					b.upFrame = frame;
				b.releaseSetAt = -1;
			}
			return b;
		}

		internal static float Axis(string action)
		{
			return axes.TryGetValue(action, out float value) ? value : 0f;
		}

		internal static string ActionName(int actionId)
		{
			return actionId >= 0 && actionId < actionNames.Length ? actionNames[actionId] : null;
		}

		internal static IEnumerable<Player> AllPlayers => playerList.Values;

		public sealed class PlayerHelper
		{
			public Player GetPlayer(int playerId)
			{
				if (!playerList.TryGetValue(playerId, out Player player))
					playerList[playerId] = player = new Player();
				return player;
			}
		}

		public sealed class ControllerHelper
		{
			public Controller GetController(ControllerType controllerType, int controllerId)
			{
				return connected.FirstOrDefault(c => c.type == controllerType && c.id == controllerId);
			}
		}

		public sealed class MappingHelper
		{
			public IList<InputAction> Actions { get; } = actionNames.Select((name, id) => new InputAction(id, name)).ToList();
		}
	}
}
