/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace MantisLOD
{
	internal class My_Half_edge
	{
	}
}
