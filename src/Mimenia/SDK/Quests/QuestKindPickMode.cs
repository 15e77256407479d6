using System;

namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// Bonus shows the special reward of a generated quest; All keeps every extra reward whatever the quest costs.
	/// </summary>
	[Flags]
	public enum QuestKindPickMode
	{
		None = 0,
		Bonus = 1,
		All = 2
	}
}
