using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// Runs a list of tutorial stages: a tutorial, a quest stage or a branch inside them.
/// </summary>
public interface ITutorialStageController
{
	event Action<ITutorialStageController> OnStartEvent;
	event Action<ITutorialStageController> OnStopEvent;

	ITutorialStageController Root { get; }
	TutorialStage currentStage { get; }
	List<EntityBase> Targets { get; }
	List<GameObject> UITargets { get; }
	bool IsWeak { get; set; }

	void TryContinue();
	void StateChange(TutorialStage _newStage);
	void RefreshLinks();
	List<ITutorialStage> GetStages();
}
