namespace Mimenia.SDK.Serialization.Editor
{
	/// <summary>
	/// Line a story quest belongs to (QuestData.Category).
	/// </summary>
	public enum QuestCategory : byte
	{
		Main,
		Side
	}
}
