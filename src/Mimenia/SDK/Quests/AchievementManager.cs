/*
 * Tracks achievement progress for the current player and flags claimable rewards on an achievement
 * building. Start sets the static Instance and wires each achievement to the game event that
 * matches its type. It then waits two frames, runs Notification, and runs it again on each
 * level-up. The handlers push progress into the achievements and call Notification when a goal is
 * reached, but only at or above appearLevel. Notification either shows an icon bubble and a
 * looping tween on the building, or hides them. Serialize and Deserialize store each achievement's
 * progress, level and reward state.
 */
using System;
using Object = UnityEngine.Object;

using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.GUI.Window;

namespace Mimenia.SDK.Quests
{
public class AchievementManager : PlayerStored
{
	public const string NameShort = "ac";
	public const string NameFull = "Achievements";

	public static AchievementManager Instance;

	[SerializeField] private Sprite[] achievementsIcons = new Sprite[0];
	[SerializeField] private IconBubble iconPrefab;

	private EntityView _achievementBuildingView;
	[IdAttribute(typeof(EntityDatabase))]
	[SerializeField] private int achievementBuildingId;

	private EntityBase _achievementBuildingEntity;
	public int appearLevel = 7;
	public List<Achievement> achivements = new List<Achievement>();

	[SerializeField] private AnimationClip notificationClip;
	private FloatLinearTweener notificationTweener;

	/// <summary>
	/// Что сохранённые данные для всех ачивок загружены.
	/// </summary>
	[HideInInspector]
	public bool achievementsLoaded;

	/// <summary>
	/// Resolves the entity by achievementBuildingId, then creates its view once and caches it.
	/// While the player has no such entity, it returns null and repeats the lookup on the next
	/// access.
	/// </summary>
	private EntityView achievementBuilding
	{
		get
		{
			if (_achievementBuildingView != null)
				return _achievementBuildingView;

			if (_achievementBuildingEntity == null)
			{
				_achievementBuildingEntity = Player.Entities.GetEntity(EntityDatabase.instance[achievementBuildingId]);
				if (_achievementBuildingEntity == null)
					return null;
			}

			_achievementBuildingView = _achievementBuildingEntity.ViewObjectCreate();

			return _achievementBuildingView;
		}
	}

	protected void Awake () {}

	IEnumerator Start()
	{
		Instance = this;

		SetupAchievements();

		yield return null;
		yield return null;

		Notification();
		Mimenia.SDK.Player.OnLevelUp += Notification;
	}

	private void SetupAchievements()
	{
		for (int i = 0; i < achivements.Count; i++)
			if (achivements[i] != null)
				SetupAchievement(achivements[i]);

		achievementsLoaded = true;
	}

	private void SetupAchievement(Achievement achievementData)
	{
		switch (achievementData.actionType) {
		case AchievementType.Collect:
			PlayerItemsHandler handler = null;
			// Only positive count changes for listed item ids count, and a gain of 5 adds 5
			// progress.
			handler = ((id, count) => {
				if (count <= 0) return;
				if (!achievementData.itemIds.Contains(id)) return;
				bool changed = achievementData.SubmitProgress(count);
				if (changed && Mimenia.SDK.Player.Current.level >= appearLevel)
					Notification();
			});
			Mimenia.SDK.Player.Current.Items.ItemsUpdatedEvent -= handler;
			Mimenia.SDK.Player.Current.Items.ItemsUpdatedEvent += handler;
			break;
		case AchievementType.Fulfill:
			Action<QuestManagerBasic, QuestInfo> questHandler = null;
			questHandler = (qmb, qi) => {
				// Each completed quest of the required type adds one step.
				if (achievementData.questTypeNeeded != qi.type) return;
				bool changed = achievementData.SubmitProgress(1);
				if (changed && Mimenia.SDK.Player.Current.level >= appearLevel)
					Notification();
			};
			QuestManagerBasic.OnGlobalQuestComplete -= questHandler;
			QuestManagerBasic.OnGlobalQuestComplete += questHandler;
			break;
		case AchievementType.Destroy:
			Func<EntityCollectable, bool, bool> entityHandler = null;
			entityHandler = (c, b) => {
				// The handler returns true in every case, whether or not the entity is listed.
				if (achievementData.entitiesIds.Contains(c.EntityData.id) == false) return true;
				bool changed = achievementData.SubmitProgress(1);
				if (changed && Mimenia.SDK.Player.Current.level >= appearLevel)
					Notification();
				return true;
			};
			EntityCollectable.OnCollect -= entityHandler;
			EntityCollectable.OnCollect += entityHandler;
			break;
		}
	}

	public void Notification(Player dummy = null)
	{
		// Nothing is shown below appearLevel or while the building cannot be resolved.
		if (Mimenia.SDK.Player.Current.level < appearLevel || achievementBuilding == null) return;
		int level = -1;

		for (int i = 0; i < achivements.Count; i++)
		{
			var achievement = achivements[i];
			if (achievement.rewardDone) continue;
			if (!achievement.done) continue;
			// The icon is picked by the highest level among achievements that are done but not yet
			// rewarded. level stays at -1 when none qualifies.
			level = Mathf.Max(level, achievement.level);
		}

		if (level > -1)
		{
			Bubbles.Hide(achievementBuilding.BubbleNode);
			// If there is no icon for that level, the bubble is skipped but the tween still plays.
			if (achievementsIcons.IsInRange(level))
			{
				IconBubble bubble = (iconPrefab != null ? Bubbles.BPrefab(iconPrefab.gameObject) : Bubbles.BCustom(null, null)) as IconBubble;
				bubble.Set(achievementsIcons[level], () => GUIManager.Instance.OpenWindow<UIAchievementInterface>());
				Bubbles.ShowCustom(achievementBuilding.BubbleNode, new Bubble[] {bubble});
			}
			if(!notificationTweener)
				SetupNotificationTweener();
			notificationTweener.PlayForward();
		}
		else
		{
			Bubbles.Hide(achievementBuilding.Transform);
			if (notificationTweener)
				notificationTweener.PlayReverse();
		}
	}

	/// <summary>
	/// Runs once, on first need. The clip is held at speed 0 and sampled by hand, so the tweener's
	/// 0 to 1 value drives normalizedTime. The bubble node follows the first child's position
	/// offset and scale.
	/// </summary>
	private void SetupNotificationTweener()
	{
		GameObject go = achievementBuilding.gameObject;
		notificationTweener = go.AddComponent<FloatLinearTweener>();

		Animation animationComponent = go.AddComponent<Animation>();
		animationComponent.AddClip(notificationClip, notificationClip.name);
		animationComponent.playAutomatically = false;
		AnimationState animation = animationComponent[notificationClip.name];
		animation.enabled = true;
		animation.speed = 0;

		Vector3 originalBubblePosition = achievementBuilding.BubbleNode.localPosition;
		var clipContainer = go.transform.GetChild(0);
		notificationTweener.Set(0, 0, 1, 0.5f, 0.5f, (value => {
				animation.normalizedTime = value;
				animationComponent.CrossFade(notificationClip.name);
				achievementBuilding.BubbleNode.localPosition = originalBubblePosition + clipContainer.localPosition;
				achievementBuilding.BubbleNode.localScale = clipContainer.localScale;
			}), direction => {
				// When the finish callback gets true, the tween resets and plays forward again, so
				// it repeats until PlayReverse runs. On false it stops.
				if (!direction) return;
				notificationTweener.ResetToBeginning();
				notificationTweener.PlayForward();
			});
	}

	public override string GetNameShort()
	{
		return NameShort;
	}

	public override string GetNameFull()
	{
		return NameFull;
	}

	protected void OnDestroy()
	{
	}

	public override Prime31.JsonObject Serialize()
	{
		var data = new Prime31.JsonObject();

		// Keys are the list index plus _p, _l or _r. Reordering the achievements list therefore
		// maps saved data onto different achievements.
		for (int i = 0; i < achivements.Count; i++)
		{
			data.Add(i + "_p", achivements[i].progress);
			data.Add(i + "_l", achivements[i].level);
			data.Add(i + "_r", achivements[i].rewardDone);
		}

		return data;
	}

	public override void Deserialize(Prime31.JsonObject _data)
	{
		for (int i = 0; i < achivements.Count; i++)
		{
			// Missing keys fall back to progress 0, level 0 and reward not done, so entries beyond
			// the saved count start fresh.
			achivements[i].progress = JSONHelper.Get(_data, i + "_p", 0);
			achivements[i].level = JSONHelper.Get(_data, i + "_l", 0);
			achivements[i].rewardDone = JSONHelper.Get(_data, i + "_r", false);
		}
	}
}
}
