// Stand-in for TextMeshPro's TMP_Dropdown: a list of options and the chosen index; onValueChanged is raised when the index changes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public OptionData() { }

			public OptionData(string text) { this.text = text; }

			public string text { get; set; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] int m_Value;
		[NonSerialized] bool m_Expanded;

		public List<OptionData> options => m_Options;

		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

		/// <summary>The chosen option's index, kept within the options (0 when there are none).</summary>
		public int value { get { return m_Value; } set { Set(value, true); } }

		public bool IsExpanded => m_Expanded;

		public void SetValueWithoutNotify(int input) => Set(input, false);

		void Set(int input, bool notify)
		{
			int v = Math.Max(0, Math.Min(input, m_Options.Count - 1));
			if (v == m_Value) return;
			m_Value = v;
			if (notify) onValueChanged.Invoke(v);
		}

		public void AddOptions(List<string> options)
		{
			foreach (string option in options) m_Options.Add(new OptionData(option));
		}

		public void ClearOptions()
		{
			m_Options.Clear();
			m_Value = 0;
		}

		public void Show() => m_Expanded = true;
	}
}
