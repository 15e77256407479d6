namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// Settings of a component for one database entry or category. ComponentSettingsBase implements it.
	/// </summary>
	public interface iComponentSettings
	{
	}
}
