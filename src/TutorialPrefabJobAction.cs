/*
 * Base for tutorial steps that ask the player to run a job on the owner's target entities. OnBegin
 * snapshots the targets and keeps those whose job queue is not yet done. It then builds a stage
 * chain: tap dialog, camera move, arrow, click, action dialog and recipe selection, followed by a
 * wait pause and a fail branch that clears targets, shows TextFail and jumps back. Subclass events
 * call CheckConditions, which completes once every tracked job passes CheckComplete. On the wait
 * stage, per-frame checks and recipe drag ends lead to Fail.
 */
using UnityEngine;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

public abstract class TutorialPrefabJobAction : TutorialPrefab {

	public ItemData Item;
	[Tooltip("Когда требуется нажать на объект.")]
	public StringLocale TextTap;
	[Tooltip("Когда требуется выполнить действие (сбор, покупка и т.д.)")]
	public StringLocale TextAction;
    [Tooltip("Когда игрок сделал что-то не то (не засадил все грядки, не поставил производство и т.д.)")]
	public StringLocale TextFail;
	
	[Header("Misc")]
	[Tooltip("Если истина, то достаточно выполнить действие для любой из сущностей для засчитывания шага.")]
	public bool OneIsEnough = true;
	public bool UnblockOpenPart;
    public bool DoNotCloseWindow;
	
	private List<ComponentJobQueueData> jobs;
	private TutorialStage waitStage;
	private TutorialStage failStage;
	private List<EntityBase> inTargets;
	private bool isEpicFail;

    protected abstract bool CheckFailed();
    protected abstract bool CheckComplete(ComponentJobQueueData _job);
	protected abstract void Subscribe(System.Action _callThis);
	protected abstract void Unsubscribe();

    protected sealed override void OnBegin() {
		// The snapshot is kept for the whole run; FilterTargets and RestoreTargets rebuild
		// Owner.Targets from it.
		inTargets = new List<EntityBase>(Owner.Targets);
		EnableUpdate();
        FilterTargets();
		Subscribe(CheckConditionsNR);

		if (UnblockOpenPart)
			AddStage<TutorialActionExecute>(-1).Action = () => { GameCamera.Allow(this, GameCamera.Restrictions.Everything); };
        AddDialog(TextTap, !UnblockOpenPart, UITutorialInterface.TutorialPosition.TopLeft, UnblockOpenPart);
		AddStage<TutorialActionCameraMove>(-1);
        TutorialStage repeatStage = AddStage<TutorialActionArrow>(-1).Set(TutorialActionArrow.Mode.FirstEntity, Vector3.up);
        AddStage<TutorialStageClickEntity>(-1).HighPriority=false;
		if (UnblockOpenPart)
			AddStage<TutorialActionExecute>(-1).Action = () => { GameCamera.Disallow(this); };
        AddDialog(TextAction, true, UITutorialInterface.TutorialPosition.TopRight, false);
        AddStage<TutorialActionSelectReceipe>(-1).Data = Item;
        // The recipe selection stage is the retry point after an ordinary fail. An epic fail goes
        // back further, to the arrow before the click.
        TutorialStage repeatStageLater = LastStage();
        AddStage<TutorialActionArrow>(-1).ArrowMode = TutorialActionArrow.Mode.UI2Entity;
		waitStage = AddStage<TutorialActionPause>(-1);
		AddStage<TutorialActionPause>(-1);
        TutorialActionClearTarget failAction = AddStage<TutorialActionClearTarget>(-1);
        failAction.ClearUIs = true;
        failAction.ClearEntities = true;
		failStage = failAction;
        AddStage<TutorialActionArrow>(-1).ArrowMode = TutorialActionArrow.Mode.Hide;
        if (!DoNotCloseWindow) {
            AddStage<TutorialActionUIClose>(-1);
            AddDialog(TextFail, true, UITutorialInterface.TutorialPosition.TopLeft, false);
        } else {
            AddDialog(TextFail, false, UITutorialInterface.TutorialPosition.TopRight, true);
        }
		// The last stage refilters the targets and jumps back, so the fail branch repeats until
		// the conditions are met.
		AddStage<TutorialActionExecute>(-1).Action = () => {
			FilterTargets();
			StateChange(isEpicFail ? repeatStage : repeatStageLater);
		};

		// The camera allowance is keyed on waitStage, and OnEnd removes it by that key.
		GameCamera.Allow(waitStage, GameCamera.Restrictions.None, inTargets);

        UIEventManager.onReciepeDragEnd += this.OnReciepeDragEnd;
	}

    private void OnReciepeDragEnd() {
        if (currentStage != waitStage || IsComplete)
            return;

        if (!CheckConditions()) {
            Fail(CheckFailed());
        }
    }
	
	/// <summary>
	/// With OneIsEnough, if filtering drops any target (for example 3 before and 2 after), one job
	/// was done, and that counts as success. Otherwise it records whether the fail is epic, then
	/// jumps to the fail branch.
	/// </summary>
	private void Fail(bool _isEpic) {
		int objectCount = Owner.Targets.Count;
		FilterTargets();
		if (OneIsEnough && objectCount > Owner.Targets.Count) {
			Complete();
			return;
		}

		isEpicFail = _isEpic || CheckFailed();
		if (_isEpic)
            Mimenia.SDK.GUI.GUIManager.Instance.CloseAllWindows(false);
		
		StateChange(failStage);
	}

    /// <summary>
    /// Called each frame after EnableUpdate. Only on the wait stage does CheckFailed returning true
    /// force an epic fail.
    /// </summary>
    protected sealed override void StageUpdate() {
        if (currentStage != waitStage || IsComplete)
            return;

        if (!CheckFailed()) {
            return;
        }

        Fail(true);
    }

    protected sealed override void OnEnd() {
        UIEventManager.onReciepeDragEnd -= this.OnReciepeDragEnd;

        GameCamera.Disallow(waitStage);
		UITutorialInterface.Hide(true);
		FloatingGUI.Hide(Root);

        RestoreTargets();
		inTargets = null;
		Unsubscribe();
		jobs = null;
    }
	
	/// <summary>
	/// Rebuilds Owner.Targets from the snapshot, then walks backward so RemoveAt indices stay
	/// valid. Entities with no job queue, or whose job already counts as complete, are dropped;
	/// jobs keeps the rest in reverse order.
	/// </summary>
	private void FilterTargets() {
        jobs = new List<ComponentJobQueueData>(inTargets.Count);
		Owner.Targets.Clear();
		Owner.Targets.AddRange(inTargets);
		for (int i = inTargets.Count-1; i >= 0; i--) {
			var data = inTargets[i].GetData<ComponentJobQueueData>();
            
			if (data == null || CheckComplete(data)) {
				Owner.Targets.RemoveAt(i);
			} else {
                jobs.Add(data);
            }
		}
	}
	
	private void RestoreTargets() {
        Owner.Targets.Clear();
        Owner.Targets.AddRange(inTargets);
	}
	
	private void CheckConditionsNR() {
		CheckConditions();
    }
    
    private bool CheckConditions() {
        bool anyPending = false;
        // One pending job is enough to stop the scan. An empty jobs list counts as all done and
        // completes at once.
        for (int i = jobs.Count - 1; i >= 0; i--) {
            if (CheckComplete(jobs[i]) == false) {
                anyPending = true;
                break;
            }
        }

        if (!anyPending) {
            if (!DoNotCloseWindow)
                Mimenia.SDK.GUI.GUIManager.Instance.CloseAllWindows(false);
            Complete();
        }
        return !anyPending;
    }
}
