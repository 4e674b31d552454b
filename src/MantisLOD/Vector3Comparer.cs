/*
 * Equality comparer for Vector3 that counts two vectors as equal when each coordinate differs by
 * at most 1e-07; for example, 0 and 0.00000005 match, but 0 and 0.0000002 do not.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MantisLOD
{
	internal class Vector3Comparer : IEqualityComparer<Vector3>
	{
		public bool Equals(Vector3 vec1, Vector3 vec2)
		{
			return vec1.x + 1e-07f >= vec2.x && 
				   vec1.x <= vec2.x + 1e-07f && 
				   vec1.y + 1e-07f >= vec2.y && 
				   vec1.y <= vec2.y + 1e-07f && 
				   vec1.z + 1e-07f >= vec2.z && 
				   vec1.z <= vec2.z + 1e-07f;
		}

		public int GetHashCode(Vector3 vec)
		{
			return vec.x.GetHashCode() ^ vec.y.GetHashCode() ^ vec.z.GetHashCode();
		}
	}
}
