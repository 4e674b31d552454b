// Stand-in for I2 Localization's LocalizationManager: terms looked up in translation tables loaded in memory, per language.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static readonly Dictionary<string, Dictionary<string, string>> s_Languages = new Dictionary<string, Dictionary<string, string>>();

		public static string CurrentLanguage { get; set; } = "English";

		static LocalizationManager()
		{
			Engine.OnReset += () => { s_Languages.Clear(); CurrentLanguage = "English"; };
		}

		// Stand-in hook: loads (or adds to) a language's table of term -> text.
		public static void AddTranslations(string language, IDictionary<string, string> terms)
		{
			if (!s_Languages.TryGetValue(language, out Dictionary<string, string> table)) s_Languages[language] = table = new Dictionary<string, string>();
			foreach (KeyValuePair<string, string> t in terms) table[t.Key] = t.Value;
		}

		/// <summary>
		/// Only the three optional arguments are ignored here: a language counts only if a table
		/// was added under exactly this name.
		/// </summary>
		public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true)
		{
			return Language != null && s_Languages.ContainsKey(Language);
		}

		/// <summary>
		/// The RTL and parameter arguments are ignored in this stub, so the text comes back exactly
		/// as it was added.
		/// </summary>
		public static bool TryGetTranslation(string Term, out string Translation, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null, bool allowLocalizedParameters = true)
		{
			Translation = null;
			return Term != null && s_Languages.TryGetValue(overrideLanguage ?? CurrentLanguage, out Dictionary<string, string> table) && table.TryGetValue(Term, out Translation);
		}

		public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null, bool allowLocalizedParameters = true)
		{
			return TryGetTranslation(Term, out string text, overrideLanguage: overrideLanguage) ? text : Term;
		}
	}
}
