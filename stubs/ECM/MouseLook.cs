// Stand-in for Easy Character Movement's MouseLook (with the game's lookIntensity and SetLookDelay): turns its character by the "Mouse X" input axis.
using UnityEngine;

namespace ECM.Components
{
	public class MouseLook : MonoBehaviour
	{
		const float Sensitivity = 2f;

		public float lookIntensity = 1f;

		float m_LookAllowedAt;

		// Look input is ignored for the given seconds.
		public void SetLookDelay(float delay) => m_LookAllowedAt = Time.time + delay;

		void Update()
		{
			if (Time.time < m_LookAllowedAt) return;
			float yaw = Input.GetAxis("Mouse X") * Sensitivity * lookIntensity;
			if (yaw != 0f) transform.rotation = Quaternion.Euler(0f, yaw, 0f) * transform.rotation;
		}
	}
}
