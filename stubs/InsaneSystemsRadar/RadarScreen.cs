// Stand-in for Insane Systems Radar's screen: a copy of its icon prefab under it for each enabled RadarObject in range of its center, placed as seen from above.
using System.Collections.Generic;
using UnityEngine;

namespace InsaneSystems.Radar
{
	public class RadarScreen : MonoBehaviour
	{
		public Transform center;
		public float range = 20f;
		public float pixelsPerMeter = 10f;
		public IconHintData iconPrefab;

		readonly Dictionary<RadarObject, IconHintData> m_Icons = new Dictionary<RadarObject, IconHintData>();

		void LateUpdate()
		{
			var shown = new HashSet<RadarObject>();
			foreach (RadarObject target in FindObjectsOfType<RadarObject>())
			{
				Vector3 away = target.transform.position - center.position;
				if (!target.enabled || new Vector2(away.x, away.z).magnitude > range) continue;
				shown.Add(target);
				if (!m_Icons.TryGetValue(target, out IconHintData icon))
				{
					icon = m_Icons[target] = Instantiate(iconPrefab, transform);
					icon.selfRadarObject = target;
					icon.gameObject.SetActive(true);
				}
				((RectTransform)icon.transform).anchoredPosition = new Vector2(away.x, away.z) * pixelsPerMeter;
			}
			foreach (RadarObject gone in new List<RadarObject>(m_Icons.Keys))
			{
				if (shown.Contains(gone)) continue;
				if (m_Icons[gone] != null) Destroy(m_Icons[gone].gameObject);
				m_Icons.Remove(gone);
			}
		}
	}
}
