/*
 * Job step that is met when none of the tracked targets still holds an unclaimed drop; each global
 * drops-claimed event rechecks. It clears Item, so recipe selection gets null, and it counts as
 * failed whenever no UIFeedBase window is open.
 */
using UnityEngine;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;

public class TutorialPrefabJobCollect : TutorialPrefabJobAction {
	public const string Name = "Entities/JobCollectDrop";

	private System.Action checkEvent;
	

	protected override void Subscribe(System.Action _callThis) {
		Item = null;
		checkEvent = _callThis;
		ComponentJobQueueData.OnGlobalDropsClaimed += Callback;
	}
	
	protected override void Unsubscribe() {
		ComponentJobQueueData.OnGlobalDropsClaimed -= Callback;
	}
	
	private void Callback(ComponentJobQueueData _componentJobQueueData) {
		checkEvent.Invoke();
	}

    protected override bool CheckComplete(ComponentJobQueueData _job) {
        return (!_job.GotDrop());
    }

    protected override bool CheckFailed() {
        if (Mimenia.SDK.GUI.GUIManager.IsWindowOpened<UIFeedBase>())
            return false;
        return true;
    }

}
