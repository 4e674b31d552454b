// Stand-in for UnityEngine.ParticleSystem: keeps its playing state and the particles emitted; draws nothing.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[NonSerialized] bool m_Playing;
		[NonSerialized] int m_Count;

		public bool isPlaying => m_Playing && gameObject.activeInHierarchy;

		public int particleCount => m_Count;

		public void Play() => m_Playing = true;

		public void Stop() => m_Playing = false;

		public void Emit(int count) => m_Count += count;
	}
}
