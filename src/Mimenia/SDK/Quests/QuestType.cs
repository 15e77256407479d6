namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// Kind of a generated quest; also the category of a quest generator and of its settings.
	/// </summary>
	public enum QuestType : byte
	{
		Citizen,
		Board,
		Boat,
		Building,
		Delivery,
		Train,
		Festival
	}
}
