/*
 * Kind of a quest reward; items are the only kind.
 */
namespace Mimenia.SDK.Quests
{
	public enum QuestRewardType : byte
	{
		Items
	}
}
