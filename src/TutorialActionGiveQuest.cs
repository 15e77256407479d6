using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialActionGiveQuest: TutorialAction
{
	public const string Name = "Misc/GiveQuests";
	[TypeSerialisedFilter(typeof(QuestManagerBasic))]
	public TypeSerialized QuestType;
	[Tooltip("Требуемкое количество квестов данного типа")]
	public int RequiredQuests = 1;

	protected override void Begin()
	{
		var manager = (QuestManagerBasic)Player.Current.GetComponent(QuestType);
		if (manager == null)
		{
			Complete();
			return;
		}

		var all = new List<Item>(Player.Current.Items.GetItemTypesByCategory(ItemCategory.Resource));
		var quests = new List<QuestInfo>(RequiredQuests);
		var curr = 0;
		foreach (var activeQuest in manager.ActiveQuests)
		{
			if (activeQuest.complex == QuestComplexity.Premade) curr++;
		}
		for (; curr < RequiredQuests; curr++)
		{
			var item = all.GetRandom((Item)null);
			if (item == null) break;
			if ((item.Count--) <= 0) all.Remove(item);
			var info = new QuestInfo
				{
					type = manager.GetQuestType(),
					tasks = new List<QuestTask>
						{
							new QuestTask
								{
									itemCount = 1,
									itemID = item.id,
									progress = 0,
									type = QuestTaskType.Items_Get
								}
						}
				};
			quests.Add(info);
		}

		if (quests.Count > 0 && QuestType == typeof(QuestManagerCitizen))
		{
			var cits = Player.Current.Entities.GetEntities<EntityCitizen>();
			for (var i = cits.Count - 1; i >= 0; i--)
			{
				if (cits[i].Quest != null && cits[i].Quest.complex == QuestComplexity.Premade)
				{
					cits.RemoveAt(i);
				}
			}

			cits.Sort((EntityCitizen _l, EntityCitizen _r) =>
			{
				if (_l.Quest == null && _r.Quest == null)
					return 0;

				if (_l.Quest != null && _r.Quest != null)
					return 0;

				if (_l.Quest != null) return -1;
				if (_r.Quest != null) return 1;

				return 0;
			});
			foreach (var cit in cits)
			{
				var q = quests.First(null);
				if (q == null) break;
				quests.RemoveAt(0);
				manager.AddQuest(q);
				cit.GiveQuest(q);
			}
		}
		Complete();
	}
}
