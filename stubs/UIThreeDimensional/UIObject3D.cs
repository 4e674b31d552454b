// Stand-in for UI.ThreeDimensional's UIObject3D: shows an instance of its prefab placed by its offset, rotation and scale; renders nothing.
using UnityEngine;

namespace UI.ThreeDimensional
{
	public class UIObject3D : MonoBehaviour
	{
		public Transform ObjectPrefab;
		public Vector3 TargetRotation;
		public Vector3 TargetOffset;
		public float CalculatedTargetScaleOverride = 1f;
		public float LightIntensity = 1f;

		Transform m_Instance;
		Transform m_InstanceOf;

		public Transform GetTargetInstance()
		{
			if (m_InstanceOf != ObjectPrefab) Cleanup();
			if (m_Instance == null && ObjectPrefab != null)
			{
				m_Instance = Instantiate(ObjectPrefab, transform);
				m_InstanceOf = ObjectPrefab;
			}
			if (m_Instance != null)
			{
				m_Instance.localPosition = TargetOffset;
				m_Instance.localEulerAngles = TargetRotation;
				m_Instance.localScale = Vector3.one * CalculatedTargetScaleOverride;
			}
			return m_Instance;
		}

		public void Render(bool instant = false) => GetTargetInstance();

		public void Cleanup()
		{
			if (m_Instance != null) Destroy(m_Instance.gameObject);
			m_Instance = null;
			m_InstanceOf = null;
		}
	}
}
