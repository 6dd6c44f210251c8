/*
 * Looks up localized strings by key and language code, calling Initialize on first use.
 * SetLanguage chooses the code that lookups use.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public partial class Lang {

	public enum LANGUAGE {
		ENGLISH,
		SPANISH,
		FRENCH
	};

	public static bool initialized = false;

	static string language;

	/// <summary>
	/// Keyed first by text key and then by language code, as Say reads it.
	/// </summary>
	static Dictionary<string, Dictionary<string, string>>
	Translations = null;

    /// <summary>
    /// <param name=key>key to lookup text file</param>
    /// </summary>
	public static string Say(string key) {
		if (!initialized) Initialize ();
		// A missing key or a missing language entry throws. The key itself is then returned, so
		// untranslated text appears as its key.
		try {
			return Translations[key][language];
		} catch {
			Debug.LogWarning("Invalid language key: [" + key + "] - Make sure there is an entry for this key in the currently selected locale in Language/localization.json");
			return key;
		}
	}

	public static void SetLanguage(LANGUAGE lang) {
		// Any value outside the three cases leaves the current language unchanged.
		switch (lang) {
		case LANGUAGE.ENGLISH:
			language = "en"; break;
		case LANGUAGE.FRENCH:
			language = "fr"; break;
		case LANGUAGE.SPANISH:
			language = "es"; break;
		}
	}
}
