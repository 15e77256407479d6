/*
 * Puts a quest's reward out for the player to take, then completes once it has been taken. Begin
 * subscribes to claim events. When the reward holds experience, it also subscribes to the item
 * slider's animation end. Outside Manual mode it either completes at once or listens for progress.
 * Every path ends in CompleteTimout. That coroutine waits 5 s when experience is involved;
 * otherwise it waits 0.1 s and then until no window is open. End removes every handler and stops
 * the coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;

public class QuestActionPutReward : Mimenia.SDK.Tutorial.TutorialAction
{
	public const string Name = "Quests/PUT_REWARD";
	public const string Description = "Выкладывает награду за квест в меню где игрок вручную должен её забрать. После действия игрока квест продолжается с этого момента.";

	[Tooltip("Если FALSE, то окно квеста автоматически откроется при выполенни всех условий и заставит игрока забрать награду.")]
	public QuestActions.AutoCollectMode CollectMode;

	private QuestActions quest;
	private bool gotExp;

	protected override void Begin()
	{
		quest = Root as QuestActions;
		// Outside a QuestActions root, or without Orders, the action completes at once.
		if (quest == null || quest.Orders == null)
		{
			Debug.LogWarning("Can be used in quests only!");
			Complete();
			return;
		}

		// Marks whether the reward holds the experience item; this picks the 5 s wait and gates
		// CheckAnim.
		gotExp = quest.GetReward().Find(t => t.id == ItemDatabase.instance.expId) != null;

		Player.Current.Quests.PutReward(quest.Orders);

		CBQuestManager.OnQuestClaimed += OnQuestClaimed;

		if (gotExp)
			UIItemCountSlider.OnAnimationEnd += CheckAnim;

		// Outside Manual mode the action tries to finish now and listens for progress only when
		// that attempt fails.
		if (CollectMode != QuestActions.AutoCollectMode.Manual)
		{
			if (TryComplete())
				return;

			CBQuestManager.OnQuestUpdateProgress += CheckProgress;
		}
	}

	private void CheckProgress(QuestActions _questActions, QuestLogic _questLogic)
	{
		if (_questActions == quest)
			TryComplete();
	}

	/// <summary>
	/// Succeeds only when every objective is complete and the inventory has room for the reward.
	/// AutoOpen shows the quest window and waits for it to close; other modes go straight to
	/// OnQuestClosed.
	/// </summary>
	private bool TryComplete()
	{
		foreach (var objective in quest.GetObjectives())
		{
			if (!objective.IsComplete)
				return false;
		}

		if (!Player.Current.Items.CanAddItems(quest.GetReward()))
			return false;

		if (CollectMode == QuestActions.AutoCollectMode.AutoOpen)
		{
			QuestsInterface questsInterface = GUIManager.Instance.GetWindow<QuestsInterface>();
			questsInterface.OnThisClosed += OnQuestClosed;
			QuestsInterface.Show(quest.Orders, true);
		}
		else
		{
			OnQuestClosed();
		}

		return true;
	}

	private void OnQuestClosed()
	{
		QuestsInterface questsInterface = GUIManager.Instance.GetWindow<QuestsInterface>();
		questsInterface.OnThisClosed -= OnQuestClosed;

		// When the order is not complete and GetReward returns true, no timer is started here.
		if(!quest.Orders.IsComplete && Player.Current.Quests.GetReward(quest.Orders))
			return;

		StartCoroutine(CompleteTimout());
	}

	protected override void End()
	{
		StopAllCoroutines();

		// This handler may have been added by CompleteTimout while windows were open.
		GUIManager.OnWindowClosed -= GuiManagerOnOnWindowClosed;

		UIItemCountSlider.OnAnimationEnd -= CheckAnim;
		
		CBQuestManager.OnQuestClaimed -= OnQuestClaimed;
		CBQuestManager.OnQuestUpdateProgress -= CheckProgress;
	}

	private void OnQuestClaimed(QuestData _quest, List<Item> _items)
	{
		if (quest.OwnerQuest == _quest)
			StartCoroutine(CompleteTimout());
	}

	/// <summary>
	/// With experience: wait 5 s, clear gotExp and complete unless already complete. Without: after
	/// 0.1 s complete if no window is open, else wait for a window close, which restarts this
	/// coroutine.
	/// </summary>
	IEnumerator CompleteTimout()
	{
		if (gotExp)
		{
			yield return new WaitForSeconds(5);

			gotExp = false;
			if (IsComplete)
				yield break;
		}
		else
		{
			yield return new WaitForSeconds(0.1f);
			if (!GUIManager.Instance.AnyWindowsOpened())
			{
				Complete();
			}
			else
			{
				GUIManager.OnWindowClosed += GuiManagerOnOnWindowClosed;
			}
			yield break;
		}

		Complete();
	}

	private void CheckAnim(Item _item)
	{
		// While gotExp is set, only the experience item's animation counts.
		if (gotExp && _item.id != ItemDatabase.instance.expId)
			return;

		// A reward still pending for this order has not been taken yet.
		if (Player.Current.Quests.GetRewardsPending().Contains(quest.Orders))
			return;

		UIItemCountSlider.OnAnimationEnd -= CheckAnim;
		gotExp = false;
		// Drops any running 5 s wait and restarts with gotExp cleared, so the short 0.1 s path
		// runs.
		StopAllCoroutines();
		StartCoroutine(CompleteTimout());
	}

	private void GuiManagerOnOnWindowClosed(WindowBase _windowBase)
	{
		// Unsubscribing first means one close triggers one re-check; if windows remain open, the
		// coroutine subscribes again.
		GUIManager.OnWindowClosed -= GuiManagerOnOnWindowClosed;

		StartCoroutine(CompleteTimout());
	}
}
