/*
 * Builds, targets and restores citizen quests. GenerateQuest returns a premade quest when
 * GetPremade supplies one. Otherwise it picks a random number of tasks from the item IDs the
 * player can produce, may add one weighted special reward, and lets QuestConnections add the basic
 * rewards. It then marks the quest active, fires onQuestNew and appends the quest to ActiveQuests.
 * LoadQuest rebuilds premade or generated quests from JSON and appends them to ActiveQuests too.
 * GetTarget finds the citizen that holds a quest, or picks a citizen at random.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Prime31;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Mimenia.SDK.Quests
{
	public class QuestManagerCitizen : QuestManagerBasic
	{
		public const string NameShort = "cq";
		public const string NameFull = "CitizenQuests";

		/// <summary>
		/// The attribute declares argument L (player level, default 1); with the default formula,
		/// level 4 gives 60 + 4 * 5 = 80.
		/// </summary>
		[ExpressionArgument("L", 1d, "Уровень игрока.")] [Tooltip("Время ожидания между генерацией квестов для мобов")]
		public Expression QuestWaitTime = new Expression("60 + L * 5");

		public override string GetNameShort()
		{
			return NameShort;
		}

		public override string GetNameFull()
		{
			return NameFull;
		}

		public override QuestType GetQuestType()
		{
			return QuestType.Citizen;
		}

		protected override void OnDestroy()
		{
		}

		public override QuestInfo GenerateQuest(GeneratorData genData)
		{
			QuestInfo quest = GetPremade(genData);

			if (quest != null)
				return quest;

			quest = new QuestInfo();
			quest.type = genData.Category;

			// These settings supply the task count range, the task type, the bonus probability and
			// the pick mode used below.
			GeneratorDatabase.CategorySettings category = GeneratorDatabase.instance.categorySettings.Find(_s => _s.category == genData.Category);

			List<QuestTask> tasks = new List<QuestTask>();
			// Random.Range with ints excludes its upper bound, so the +1 makes maxElements
			// reachable; min 1 and max 3 yields 1, 2 or 3.
			byte taskCount = (byte) Random.Range(category.minElements, category.maxElements + 1);

			List<int> itemIDs = new List<int>();
			itemIDs.AddRange(genData.taskItemIDs);

			itemIDs.RemoveAll(i => !ItemDatabase.instance[i].CanBeProduced(Player.Current));

			// The count is capped by the producible items; 3 drawn with 2 producible gives 2
			// tasks.
			taskCount = (byte) Mathf.Min(itemIDs.Count, taskCount);

			// Each picked ID is removed from the list, so the same entry is never drawn twice.
			for (int i = 0; i < taskCount && itemIDs.Count > 0; ++i)
			{
				int index = Random.Range(0, itemIDs.Count);

				QuestTask task = new QuestTask();
				task.itemID = itemIDs[index];
				itemIDs.RemoveAt(index);

				task.type = category.taskType;

				tasks.Add(task);
			}

			quest.tasks = tasks.ToList();

			List<QuestReward> rewards = new List<QuestReward>();

			// Range(0, 100) yields 0..99, so bonusProb works as a percentage; 25 passes in 25 of
			// 100 cases, and 100 or more always passes.
			if(Random.Range(0, 100) < category.bonusProb)
			{
				// Each unlocked reward's index is added once per unit of weight; weights 3 and 1
				// give [0,0,0,1], so the first reward is chosen 3 times in 4.
				List<byte> weightedRewards = new List<byte>();
				for (byte i = 0; i < genData.specialRewards.Length; ++i)
				{
					if (!QuestConnections.CheckRewardUnlock(genData.specialRewards[i]))
						continue;

					for (byte w = 0; w < genData.specialRewards[i].weight; ++w)
						weightedRewards.Add(i);
				}

				// The pool is empty when no reward is unlocked or all weights are zero, and then
				// no special reward is added.
				if (weightedRewards.Count > 0)
				{
					QuestReward specReward = new QuestReward();
					QuestRewardWeight w = genData.specialRewards[weightedRewards[Random.Range(0, weightedRewards.Count)]];
					specReward.type = w.type;
					specReward.itemID = w.itemID;
					specReward.itemCount = 1;
					// With the Bonus flag in PickMode the reward is shown; otherwise it is hidden.
					specReward.visibility = ((category.PickMode & QuestKindPickMode.Bonus) > 0)
						? QuestRewardVisibility.Normal
						: QuestRewardVisibility.Hidden;
					rewards.Add(specReward);
				}
			}

			quest.rewards = rewards.ToList();

			QuestConnections.CountBasicRewards(quest, category);

			quest.state = QuestState.Active;

			// onQuestNew runs before the quest is added, so its listeners do not yet find it in
			// ActiveQuests.
			onQuestNew.Execute(quest);

			ActiveQuests.Add(quest);

			return quest;           
		}

		public override EntityBase GetTarget(QuestInfo _quest = null)
		{
			// This list is trimmed in place below, so the final fallback fetches all citizens
			// again.
			List<EntityCitizen> citizens = Player.Current.Entities.GetEntities<EntityCitizen>();

			if (_quest != null)
			{
				foreach (EntityCitizen citizen in citizens)
				{
					if (citizen.Quest == _quest)
						return citizen;
				}
			}

			citizens.RemoveAll(t => !t.IsWaitingForQuest);

			if (citizens.Count > 0)
				return citizens.GetRandom();

			return Player.Current.Entities.GetEntities<EntityCitizen>().GetRandom();
		}

		public override QuestInfo LoadQuest(JsonObject questData)
		{
			// A non-negative "id" marks a premade quest; a missing id reads as -1 and the quest is
			// rebuilt as a generated one.
			int idPremade = JSONHelper.Get(questData, "id", -1);

			if (idPremade >= 0)
			{
				PremadeQuest premade = getPremadeById(idPremade);
				// An unknown premade id logs an error and returns null without adding anything.
				if (premade == null)
				{
					Debug.LogError("Premade quest not found");
					return null;
				}

				premade.Deserialize(questData);
				premade.state = QuestState.Active;

				ActiveQuests.Add(premade);

				return premade;
			}

			QuestInfo quest = new QuestInfo();
			quest.Deserialize(questData);

			quest.state = QuestState.Active;

			ActiveQuests.Add(quest);

			return quest;
		}
	}
}
