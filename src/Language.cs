using Prime31;
using UnityEngine;

/// <summary>
/// Localisation. The string tables (one per language, tag to text) are handed over by the start from the game's
/// data; Get gives the current language's text for a tag, formatted with the values given. A tag the table does not
/// hold stands for its own text, with any values after it. The chosen language is kept in PlayerPrefs, and switching
/// it makes every enabled LanguageReciever rewrite its text.
/// </summary>
public static class Language
{
	private const string PrefsKey = "Language";

	private static LanguageCode? current;
	private static JsonObject tables = new JsonObject();

	public static LanguageCode CurrentLanguage
	{
		get
		{
			if (current == null)
				current = (LanguageCode)PlayerPrefs.GetInt(PrefsKey, (int)LanguageCode.EN);
			return current.Value;
		}
	}

	/// <summary>
	/// The string tables by language code; the language is read again from PlayerPrefs.
	/// </summary>
	public static void Load(JsonObject _tables)
	{
		tables = _tables;
		current = null;
	}

	public static string Get(string _tag, params string[] _values)
	{
		object table;
		object text = null;
		if (_tag != null && tables.TryGetValue(CurrentLanguage.ToString(), out table) && ((JsonObject)table).TryGetValue(_tag, out text))
			return _values == null || _values.Length == 0 ? (string)text : string.Format((string)text, _values);
		if (_values == null || _values.Length == 0)
			return _tag;
		return _tag + " " + string.Join(" ", _values);
	}

	public static void SwitchLanguage(LanguageCode _language)
	{
		current = _language;
		PlayerPrefs.SetInt(PrefsKey, (int)_language);
		foreach (var reciever in LanguageReciever.Enabled.ToArray())
			reciever.ChangedLanguage(_language);
	}
}
