/// <summary>
/// Supported language codes; EN is value zero, the enum's default.
/// </summary>
public enum LanguageCode
{
	EN,
	RU,
	DE,
	KO,
	FR,
	JA,
	PT,
	ZH,
	IT,
	ES
}
