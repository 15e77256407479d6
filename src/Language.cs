using UnityEngine;

/// <summary>
/// Localisation. The game ships no string tables, so a tag stands for its own text: Get gives the
/// tag with any values after it. The chosen language is kept in PlayerPrefs, and switching it
/// makes every enabled LanguageReciever rewrite its text.
/// </summary>
public static class Language
{
	private const string PrefsKey = "Language";

	private static LanguageCode? current;

	public static LanguageCode CurrentLanguage
	{
		get
		{
			if (current == null)
				current = (LanguageCode)PlayerPrefs.GetInt(PrefsKey, (int)LanguageCode.EN);
			return current.Value;
		}
	}

	public static string Get(string _tag, params string[] _values)
	{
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
