/*
 * Saves, appends to, clears or restores snapshots of the owner's entity and UI targets in a static
 * store keyed by the owning stage controller, so later steps can bring back an earlier selection.
 * A stage's snapshot is dropped when that stage stops.
 */
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;



public class TutorialActionTargetsStore : TutorialAction
{
	public const string Name = "Targets/StoreTargets";

	public enum StoreAction
	{
		Replace,
		Add,
		Clear,
		Load
	}

	public StoreAction Action = StoreAction.Replace;

	private class StoredData {
		public List<EntityBase> Entities = new List<EntityBase>();
		public List<GameObject> UI = new List<GameObject>();
	}

	static Dictionary<ITutorialStageController, StoredData> Store = new Dictionary<ITutorialStageController, StoredData>();

	protected override string Autoname()
	{
		return base.Autoname() + ": " + Action;
	}

	protected override void Begin()
	{
		// Unsubscribing first keeps this action's handler attached only once, however many times
		// it begins.
		Owner.OnStopEvent -= OnOwnerStopped;
		Owner.OnStopEvent += OnOwnerStopped;
		switch (Action)
		{
			case StoreAction.Replace:
				var value = Store.GetOrNew(Owner);
				value.Entities.Clear();
				value.UI.Clear();
				value.Entities.AddRange(Owner.Targets);
				value.UI.AddRange(Owner.UITargets);
				break;

			case StoreAction.Add:
				 // Add appends without checking, so storing the same targets twice stores them
				 // twice.
				 value = Store.GetOrNew(Owner);
				value.Entities.AddRange(Owner.Targets);
				value.UI.AddRange(Owner.UITargets);
				break;

			case StoreAction.Clear:
				Store.Remove(Owner);
				break;

			case StoreAction.Load:
				value = Store.GetOrNew(Owner);
				// Load overwrites the current selection rather than merging with it.
				Owner.Targets.Clear();
				Owner.UITargets.Clear();
				Owner.Targets.AddRange(value.Entities);
				Owner.UITargets.AddRange(value.UI);
				break;
		}
		Complete();
	}

	void OnOwnerStopped(ITutorialStageController _tutorialStageController)
	{
		if (!object.ReferenceEquals(_tutorialStageController, null))
		{
			Store.Remove(_tutorialStageController);
		}
	}
}
