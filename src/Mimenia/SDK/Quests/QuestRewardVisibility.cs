/*
 * Whether a quest reward is shown; generated bonus rewards are Hidden.
 */
namespace Mimenia.SDK.Quests
{
	public enum QuestRewardVisibility : byte
	{
		Normal,
		Hidden
	}
}
