namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// Generated quests are Normal; quests written by hand are Premade.
	/// </summary>
	public enum QuestComplexity : byte
	{
		Normal,
		Premade
	}
}
