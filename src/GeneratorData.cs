using System.Collections.Generic;
using Mimenia.SDK.Quests;
using UnityEngine;

/// <summary>
/// A quest generator: the quest type it makes, the items its tasks may ask for, its special rewards and its premade quests.
/// </summary>
public class GeneratorData : DatabaseEntry
{
	public QuestType Category;

	[Id(typeof(ItemDatabase))]
	public int[] taskItemIDs = new int[0];

	public QuestRewardWeight[] specialRewards = new QuestRewardWeight[0];

	public List<PremadeQuest> PremadeQuests = new List<PremadeQuest>();

	public override List<ScriptableObject> ComponentList()
	{
		return null;
	}

	public override string GetCategoryKey()
	{
		return Category.ToString();
	}

	public override void SetCategory(byte _categoryID)
	{
		Category = (QuestType)_categoryID;
	}
}
