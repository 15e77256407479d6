/*
 * Maps quest task and reward types to the item category type and item database they draw on, and
 * prices generated quests. CountBasicRewards picks random task counts, turns their total value
 * into experience and currency rewards, and cuts the listed item rewards down to what that value
 * covers. Progress for item get and sell tasks is read live from the player's inventory instead of
 * being saved.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using System.Linq;

using Mimenia.SDK.Items;

namespace Mimenia.SDK.Quests
{
	public static class QuestConnections
	{
		public static Type GetQuestObjectCategory(QuestRewardType type)
		{
			switch (type)
			{
				case QuestRewardType.Items: return typeof(ItemCategory);
			}
			
			return null;
		}

		public static Type GetQuestObjectCategory(QuestTaskType type)
		{
			switch (type)
			{
				case QuestTaskType.Items_Get:
				case QuestTaskType.Items_Sell:
				case QuestTaskType.Items_Use: return typeof(ItemCategory);
			}
			
			return null;
		}

		public static Database GetQuestObjectDB(QuestRewardType type)
		{
			switch (type)
			{
				case QuestRewardType.Items: return ItemDatabase.instance;
			}
			
			return null;
		}

		public static Database GetQuestObjectDB(QuestTaskType type)
		{
			switch (type)
			{
				case QuestTaskType.Items_Get:
				case QuestTaskType.Items_Sell:
				case QuestTaskType.Items_Use: return ItemDatabase.instance;
			}
			
			return null;
		}

		public static List<int> GetAvaliableTasks(QuestTaskType task, List<int> categoryList)
		{
			var result = new List<int>();
			if (task == QuestTaskType.Items_Sell)
			{
				var itemCatList = new List<ItemCategory>();
				foreach (var v in categoryList)
				{
					itemCatList.Add((ItemCategory)v);
				}
			}
				
			return result;
		}

		public static void CountBasicRewards(QuestInfo quest, GeneratorDatabase.CategorySettings _settings)
		{
			var cost = 0;
			var exp = 0;
			foreach (var task in quest.tasks)
			{
				// Each task's count is drawn again on every call, so calling this again reprices
				// the quest.
				task.itemCount = UnityEngine.Random.Range(_settings.minRequestCount, _settings.maxRequestCount);
				var itemData = ItemDatabase.instance[task.itemID];
				cost += itemData.BasicPrice * task.itemCount;
				exp += Mathf.FloorToInt(itemData.ExpOnUse * task.itemCount);
			}
			cost = Mathf.CeilToInt(cost * _settings.MoneyKoef);
			exp = Mathf.CeilToInt(exp * _settings.ExpKoef);

			QuestReward rew;

			var rewards = new List<QuestReward>();
			// Citizen quests always get a fixed 5 experience. Other quests get the scaled value
			// only when it is above zero.
			if (exp > 0 || quest.type == QuestType.Citizen)
			{
				rew = new QuestReward()
				{
					type = QuestRewardType.Items,
					itemID = ItemDatabase.instance.expId,
					itemCount = quest.type == QuestType.Citizen ? 5 : Mathf.Max(exp, 1),
					visibility = QuestRewardVisibility.Normal
				};
				rewards.Add(rew);
			}

			// In pick-all mode every listed reward is kept and cost is not reduced, so the full
			// value is also paid as currency.
			bool pickAll = (_settings.PickMode & QuestKindPickMode.All) > 0;
			// A listed reward is kept only if its value is strictly below the remaining cost. With
			// cost 100, a reward worth 30 is kept and leaves 70, and a reward worth 80 is then
			// dropped. The 70 left becomes the currency reward inserted first.
			foreach (var itemRew in quest.rewards)
			{
				var item = ItemDatabase.instance[itemRew.itemID];
				if (pickAll)
				{
					rewards.Add(itemRew);
				}
				else
				if (cost > item.BasicPrice * itemRew.itemCount)
				{
					cost -= item.BasicPrice * itemRew.itemCount;
					rewards.Add(itemRew);
				}
			}
			if (cost > 0)
			{
				rew = new QuestReward()
				{
					type = QuestRewardType.Items,
					itemID = ItemDatabase.instance.basicCurrencyId,
					itemCount = cost,
					visibility = QuestRewardVisibility.Normal
				};
				rewards.Insert(0, rew);
			}

			quest.rewards = rewards.ToList();
		}
			
		public static bool CheckRewardUnlock(QuestRewardWeight reward)
		{
			return true;
		}
		
		public static bool CheckQuestGiverUnlock(QuestType type, byte id)
		{
			return true;
		}

		public static bool NeedSaveProgress(QuestTaskType type)
		{
			// Item get and item sell tasks, and entity get tasks, are not saved. For the two item
			// types, GetTaskProgress recomputes progress from the inventory count.
			return type != QuestTaskType.Items_Sell && type != QuestTaskType.Items_Get && type != QuestTaskType.Entity_Get;
		}

		public static int GetTaskProgress(QuestTask task)
		{
			if (task.type == QuestTaskType.Items_Sell || task.type == QuestTaskType.Items_Get)
			{
				return Player.Current.Items.ItemCount(task.itemID);
			}
			
			return 0;
		}

		public static Sprite GetQuestIcon(QuestType type, byte giver)
		{
			return null;
		}
		
		public static string GetQuestName(this QuestManagerBasic _manager, QuestInfo quest)
		{
			return "order_details";
		}

		public static void SetPending(QuestInfo quest)
		{
		}

		public static void SetActive(QuestInfo quest)
		{
		}

		public static void SetActiveOnLoad(QuestInfo quest)
		{
		}
		
		public static bool SetDone(QuestInfo quest)
		{
			return true;
		}
	}
}
