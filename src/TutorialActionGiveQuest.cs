/*
 * Tops up the player's Premade quests up to RequiredQuests, using the component of QuestType. Each
 * new quest has one task: get 1 of a random resource type the player owns. For the citizen quest
 * manager, new quests are registered with the manager and given to citizens who do not hold a
 * Premade quest. Citizens that already have some other quest come first. For other manager types
 * the built quests are not added anywhere. The action completes in every case.
 */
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

		// A separate list so picked resources can be dropped from the pool without touching the
		// player's inventory list.
		var resources = new List<Item>(Player.Current.Items.GetItemTypesByCategory(ItemCategory.Resource));
		var quests = new List<QuestInfo>(RequiredQuests);
		var questCount = 0;
		foreach (var activeQuest in manager.ActiveQuests)
		{
			// Existing Premade quests count toward the target: RequiredQuests 3 with one already
			// active builds 2.
			if (activeQuest.complex == QuestComplexity.Premade) questCount++;
		}
		for (; questCount < RequiredQuests; questCount++)
		{
			var item = resources.GetRandom((Item)null);
			// Generation stops early once the pool is empty.
			if (item == null) break;
			// Count is compared before it is decremented, so a resource leaves the pool only on a
			// pick made after its count reached zero; one with count 1 can be chosen twice.
			if ((item.Count--) <= 0) resources.Remove(item);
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
			// Citizens already holding a Premade quest are removed so they get no new one.
			var citizens = Player.Current.Entities.GetEntities<EntityCitizen>();
			for (var i = citizens.Count - 1; i >= 0; i--)
			{
				if (citizens[i].Quest != null && citizens[i].Quest.complex == QuestComplexity.Premade)
				{
					citizens.RemoveAt(i);
				}
			}

			// Citizens with any quest sort ahead of those without; List.Sort is unstable, so order
			// within each group is not kept.
			citizens.Sort((EntityCitizen _l, EntityCitizen _r) =>
			{
				if (_l.Quest == null && _r.Quest == null)
					return 0;

				if (_l.Quest != null && _r.Quest != null)
					return 0;

				if (_l.Quest != null) return -1;
				if (_r.Quest != null) return 1;

				return 0;
			});
			foreach (var citizen in citizens)
			{
				// Each citizen takes the next quest in order until the list runs out.
				var quest = quests.First(null);
				if (quest == null) break;
				quests.RemoveAt(0);
				manager.AddQuest(quest);
				citizen.GiveQuest(quest);
			}
		}
		Complete();
	}
}
