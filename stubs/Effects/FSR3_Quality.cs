// Stand-in for TND FSR 3's quality modes (the post-process layer's fsr3 settings hold one).
namespace TND.FSR
{
	public enum FSR3_Quality { Quality, Performance, Ultra }
}
