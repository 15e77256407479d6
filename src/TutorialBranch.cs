/*
 * A tutorial stage that owns an ordered list of sub-stages, each a component on the branch's own
 * GameObject with the branch as Owner. currentStage is kept as an index into Stages, with -1
 * meaning none. Targets, UITargets and IsWeak go to the owner when there is one; the local lists
 * serve only a branch with no owner. The cost is the sum of the stages' costs.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// A stage that runs stages of its own. Its stages see the targets of the controller that runs the branch.
/// </summary>
public abstract class TutorialBranch<TStage> : TutorialStage, ITutorialStageController where TStage : TutorialStage
{
	public abstract event Action<ITutorialStageController> OnStartEvent;
	public abstract event Action<ITutorialStageController> OnStopEvent;

	public List<TStage> Stages = new List<TStage>();
	protected int stageIndex = -1;

	private readonly List<EntityBase> targets = new List<EntityBase>();
	private readonly List<GameObject> uiTargets = new List<GameObject>();

	public virtual TutorialStage currentStage
	{
		get { return stageIndex >= 0 && stageIndex < Stages.Count ? Stages[stageIndex] : null; }
		protected set { stageIndex = value != null ? Stages.IndexOf(value as TStage) : -1; }
	}

	public List<EntityBase> Targets
	{
		get { return Owner != null ? Owner.Targets : targets; }
	}

	public List<GameObject> UITargets
	{
		get { return Owner != null ? Owner.UITargets : uiTargets; }
	}

	public bool IsWeak
	{
		get { return Owner != null && Owner.IsWeak; }
		set
		{
			if (Owner != null)
				Owner.IsWeak = value;
		}
	}

	public abstract void TryContinue();

	public abstract void StateChange(TutorialStage _newStage);

	public override int GetCost()
	{
		var sum = 0;
		foreach (var stage in Stages)
			sum += stage.GetCost();
		return sum;
	}

	/// <summary>
	/// Adds a new stage of type T at the index (at the end when negative) and returns it.
	/// </summary>
	protected T AddStage<T>(int _index = -1) where T : TStage
	{
		var stage = gameObject.AddComponent<T>();
		stage.Owner = this;
		// Negative or past-the-end indexes append instead of throwing; an index equal to Count
		// appends through Insert.
		if (_index < 0 || _index > Stages.Count)
			Stages.Add(stage);
		else
			Stages.Insert(_index, stage);
		return stage;
	}

	protected TStage LastStage()
	{
		return Stages.Count > 0 ? Stages[Stages.Count - 1] : null;
	}

	protected virtual void OnEnable()
	{
		RefreshLinks();
	}

	public void RefreshLinks()
	{
		// Walks backwards so RemoveAt does not shift unvisited entries; destroyed stage components
		// compare equal to null and are dropped.
		for (var i = Stages.Count - 1; i >= 0; i--)
		{
			var stage = Stages[i];
			if (stage == null)
			{
				Stages.RemoveAt(i);
				continue;
			}
			stage.Owner = this;
			// Nested controllers relink their own stages in turn.
			var controller = stage as ITutorialStageController;
			if (controller != null)
				controller.RefreshLinks();
		}
	}

	public List<ITutorialStage> GetStages()
	{
		var list = new List<ITutorialStage>(Stages.Count);
		foreach (var stage in Stages)
			list.Add(stage);
		return list;
	}
}
