// Stand-in for TextMeshPro's TMP_InputField: its text (cut to characterLimit) and caret; onValueChanged is raised when the text changes.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = "";
		[NonSerialized] int m_CaretPosition;

		/// <summary>0 means no limit.</summary>
		public int characterLimit { get; set; }

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

		public string text
		{
			get { return m_Text; }
			set
			{
				string t = value ?? "";
				if (characterLimit > 0 && t.Length > characterLimit) t = t.Substring(0, characterLimit);
				if (t == m_Text) return;
				m_Text = t;
				m_CaretPosition = Math.Min(m_CaretPosition, t.Length);
				onValueChanged.Invoke(t);
			}
		}

		public int caretPosition
		{
			get { return m_CaretPosition; }
			set { m_CaretPosition = Math.Clamp(value, 0, m_Text.Length); }
		}
	}
}
