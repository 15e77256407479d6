namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// A quest is Pending until it is handed out.
	/// </summary>
	public enum QuestState : byte
	{
		Pending,
		Active,
		Complete
	}
}
