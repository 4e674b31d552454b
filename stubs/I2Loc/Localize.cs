// Stand-in for I2 Localization's Localize component: holds a term and the text it was last localized to.
using UnityEngine;

namespace I2.Loc
{
	public class Localize : MonoBehaviour
	{
		public string Term;

		// The term's text in the current language, as a label would show it.
		public string Translation { get; private set; }

		string m_Language;

		public void OnLocalize(bool Force = false)
		{
			if (!Force && m_Language == LocalizationManager.CurrentLanguage && Translation != null) return;
			m_Language = LocalizationManager.CurrentLanguage;
			Translation = LocalizationManager.GetTranslation(Term);
		}
	}
}
