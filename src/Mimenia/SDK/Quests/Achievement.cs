/*
 * Holds one tiered achievement: a list of levels, each with a goal, a reward item and an id, plus
 * the current level and the progress toward it. SubmitProgress adds progress, GetReward pays the
 * current level and moves on, and compare ranks achievements by how far along they are.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Mimenia.SDK.Items;
using Mimenia.SDK.GUI;

namespace Mimenia.SDK.Quests
{
[Serializable]
public class AchievementLevel
{
	public int goal;
	public Item reward;
	public string id;
}

[Serializable]
public class Achievement
{
	public string name;
	public Sprite icon;
	public AchievementType actionType;
	public QuestType questTypeNeeded;
	[IdAttribute(typeof(EntityDatabase))] public List<int> entitiesIds;
	[IdAttribute(typeof(ItemDatabase))] public List<int> itemIds;
	public List<AchievementLevel> levels = new List<AchievementLevel>();

	public int progress;
	public int level;
	public int maxProgress { get { return levels.IsInRange(level) ? levels[level].goal : -1; } }

	public bool done
	{
		get { return progress >= maxProgress; }
	}

	public string id
	{
		get { return level >= 0 && levels.Count > level ? levels[level].id : string.Empty; }
	}

	/// <summary>
	/// Sorts in descending order by progress over goal, adding 1 when done and subtracting 5 once
	/// the reward is claimed. For example, 3 of 4 scores 0.75 and a done 4 of 4 scores 2, so done
	/// entries come first and claimed ones last.
	/// </summary>
	public static int compare(Achievement x, Achievement y)
	{
		float p1 = (float)x.progress/ (float)x.maxProgress;
		if (x.done) p1++;
		if (x.rewardDone) p1-= 5;
		float p2 = (float)y.progress/ (float)y.maxProgress;
		if (y.done) p2++;
		if (y.rewardDone) p2 -= 5;
		if (p1 > p2) return -1;
		if (p1 < p2) return 1;
		return 0;
	}

	/// <summary>
	/// Продвинуть ачивку.
	/// </summary>
	/// <param name="progressAmount">На сколько продвинуть ачивку.</param>
	/// <returns>Выполнена ли ачивка.</returns>
	public bool SubmitProgress(int progressAmount = 1)
	{
		progress += progressAmount;

		if (maxProgress > 0 && progress >= maxProgress)
			return true;
		return false;
	}

	public bool rewardDone { get; set; }

	public void GetReward()
	{
		if (rewardDone) return;

		Player.Current.Items.AddItem(levels[level].reward, null, ProcessMethod.Achievement, DisplayType.Normal);

		if (level < levels.Count - 1)
		{
			// Surplus carries over: a goal of 10 with progress 13 leaves 3 toward the next level.
			// On the last level, progress is kept and rewardDone closes the achievement.
			progress -= levels[level].goal;
			level++;
		}
		else
			rewardDone = true;

		AchievementManager.Instance.Notification();
	}
}
}
