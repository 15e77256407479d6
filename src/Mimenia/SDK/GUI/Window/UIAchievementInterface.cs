/*
 * Lists the achievements, the most advanced first, each with the reward of its current level and
 * the progress towards it. Tapping a finished one takes its reward.
 */
using Mimenia.SDK.Quests;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI.Window
{
	public class UIAchievementInterface : WindowBase
	{
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private GUIList achievementList;

		protected override void Awake()
		{
			base.Awake();
			closeButton.onClick.AddListener(() => Close());
		}

		public override void OnOpen()
		{
			var achievements = AchievementManager.Instance.achivements.FindAll(_a => _a.levels.IsInRange(_a.level));
			achievements.Sort(Achievement.compare);
			achievementList.Clear(achievements.Count);
			for (int i = 0; i < achievements.Count; i++)
			{
				var achievement = achievements[i];
				var row = (ItemPrefab)achievementList.getElement(i);
				row.Init(achievement.levels[achievement.level].reward.id, achievement.progress + "/" + achievement.maxProgress);
				var button = row.GetComponent<Button>();
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() =>
				{
					if (!achievement.done || achievement.rewardDone)
						return;
					achievement.GetReward();
					OnOpen();
				});
			}
		}
	}
}
