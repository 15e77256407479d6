namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// What an achievement counts: items gained, quests fulfilled or entities collected.
	/// </summary>
	public enum AchievementType
	{
		Collect,
		Fulfill,
		Destroy
	}
}
