// Stand-in for Rewired's Player: reads its buttons and axes from the input state that ReInput holds; its controllers and their maps.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public class Player
	{
		public ControllerHelper controllers { get; }

		internal Player()
		{
			controllers = new ControllerHelper(this);
		}

		public bool GetButtonDown(string actionName)
		{
			return ReInput.Read(actionName).downFrame == Time.frameCount;
		}

		public bool GetButtonDown(int actionId)
		{
			string name = ReInput.ActionName(actionId);
			return name != null && GetButtonDown(name);
		}

		public bool GetButton(string actionName)
		{
			ReInput.ButtonState b = ReInput.Read(actionName);
			return b.pressed || b.downFrame == Time.frameCount;
		}

		public bool GetButtonUp(string actionName)
		{
			return ReInput.Read(actionName).upFrame == Time.frameCount;
		}

		// True in the one frame in which the button has been held for the given seconds.
		public bool GetButtonTimedPressDown(string actionName, float time)
		{
			ReInput.ButtonState b = ReInput.Read(actionName);
			float held = (Time.frameCount - b.heldFrom) * Time.unscaledDeltaTime;
			return b.pressed && held >= time && held - Time.unscaledDeltaTime < time;
		}

		public float GetAxis(string actionName)
		{
			return ReInput.Axis(actionName);
		}

		public float GetAxisRaw(string actionName)
		{
			// Gives the same value as GetAxis in this stub, while Rewired's GetAxisRaw leaves out
			// the Input Behavior processing, such as axis sensitivity, that GetAxis applies.
			return ReInput.Axis(actionName);
		}

		public sealed class ControllerHelper
		{
			readonly Player player;
			readonly List<Controller> assigned = new List<Controller> { ReInput.keyboard, ReInput.mouse };

			public MapHelper maps { get; } = new MapHelper();

			internal ControllerHelper(Player player)
			{
				this.player = player;
			}

			public IList<Joystick> Joysticks => assigned.OfType<Joystick>().ToList();

			public IEnumerable<Controller> Controllers => assigned.ToArray();

			public void AddController(Joystick joystick, bool removeFromOtherPlayers)
			{
				if (removeFromOtherPlayers)
					foreach (Player other in ReInput.AllPlayers)
						if (other != player)
							other.controllers.RemoveController(joystick);
				if (!assigned.Contains(joystick))
					assigned.Add(joystick);
			}

			public void RemoveController(Controller controller)
			{
				assigned.Remove(controller);
			}

			public sealed class MapHelper
			{
				readonly Dictionary<ControllerType, ControllerMap> loaded = new Dictionary<ControllerType, ControllerMap>
				{
					[ControllerType.Keyboard] = new ControllerMap(ControllerType.Keyboard),
					[ControllerType.Mouse] = new ControllerMap(ControllerType.Mouse)
				};

				// One "Default" category and layout per controller type.
				public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
				{
					// controllerId is ignored as well, so all joysticks of a type share one map;
					// Rewired returns the map of that one controller, or null if it has none.
					return loaded.TryGetValue(controllerType, out ControllerMap map) ? map : null;
				}

				public void LoadDefaultMaps(ControllerType controllerType)
				{
					loaded[controllerType] = new ControllerMap(controllerType);
				}

				public ActionElementMap GetFirstElementMapWithAction(string actionName, bool skipDisabledMaps)
				{
					return loaded.Values.Select(m => m.GetFirstElementMapWithAction(actionName, skipDisabledMaps)).FirstOrDefault(a => a != null);
				}
			}
		}
	}
}
