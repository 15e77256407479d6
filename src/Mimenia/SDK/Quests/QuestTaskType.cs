namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// What a quest task asks for.
	/// </summary>
	public enum QuestTaskType : byte
	{
		Items_Get,
		Items_Sell,
		Items_Use,
		Entity_Get
	}
}
