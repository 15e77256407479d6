/*
 * Build objective whose progress counts houses that have a fence of type Data, through
 * HouseFenceBuilder, instead of counting entities; the rest is inherited from QuestLogicBuild.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;

public class QuestLogicBuildFence : QuestLogicBuild
{
	public new const string Name = "Quests/BuildFence";
	public new const string Description = "Построить указанное количество заборов.";

	public override int GetProgress()
	{
		int ret = 0;
		foreach (EntityBase house in Player.Current.Entities.GetEntities(EntityCategory.House))
		{
			if(HouseFenceBuilder.Instance.FenceExists(house.ID, Data.id))
				++ret;
		}

		return ret;
	}
}
