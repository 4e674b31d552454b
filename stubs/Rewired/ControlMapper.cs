// Stand-in for Rewired's Control Mapper: the key-binding screen, which opens and closes.
using UnityEngine;

namespace Rewired.UI.ControlMapper
{
	public class ControlMapper : MonoBehaviour
	{
		public bool isOpen { get; private set; }

		public void Open()
		{
			isOpen = true;
		}

		public void Close(bool save)
		{
			isOpen = false;
		}
	}
}
