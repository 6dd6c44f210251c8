using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

public partial class Lang {

	/// <summary>
	/// Reads Resources/Language/localization.json ({ "key": { "en": "text" } }) and selects English.
	/// </summary>
	public static void Initialize() {
		TextAsset file = Resources.Load<TextAsset>("Language/localization");
		if (file == null) {
			Debug.LogWarning("Language file missing: Resources/Language/localization.json");
			Translations = new Dictionary<string, Dictionary<string, string>>();
		} else {
			Translations = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(file.text);
		}
		SetLanguage(LANGUAGE.ENGLISH);
		initialized = true;
	}
}
