// Stand-in for Unity's LayerMask: a bit mask of layers (layer n is bit 1 << n).
namespace UnityEngine
{
	public struct LayerMask
	{
		int mask;

		public int value { get => mask; set => mask = value; }

		public static implicit operator int(LayerMask layerMask) => layerMask.mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { mask = intVal };
	}
}
