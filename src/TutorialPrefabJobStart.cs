/*
 * Job step that is met when each tracked target has a job running, or for farms a job or a drop;
 * each global produce-begin event rechecks. It counts as failed whenever no UIFeedBase window is
 * open.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;

public class TutorialPrefabJobStart : TutorialPrefabJobAction {
	public const string Name = "Entities/JobStart";
	
    public bool AddLacking; // Сталкивался с этим несколько раз - вас может подвести баланс.

	private System.Action checkEvent;

	protected override void Subscribe(System.Action _callThis) {

        // With AddLacking, the player is given whatever the first target's recipe for Item still
        // lacks. Subscribe runs after filtering, so Targets[0] is the first target whose job is
        // still unfinished.
        if (AddLacking && (Owner.Targets.Count > 0)) {
            Item[] lacking = Player.Current.Items.NotEnought(Item.GetRecipe(Owner.Targets[0].EntityData).Components);
            if (lacking != null && lacking.Length > 0) {
                Player.Current.Items.AddItems(lacking, null, ProcessMethod.Reject, DisplayType.Normal);
            }
        }

        checkEvent = _callThis;
        ComponentJobQueueData.OnGlobalProduceBegin += Callback;
	}
	
	protected override void Unsubscribe() {
        ComponentJobQueueData.OnGlobalProduceBegin -= Callback;
	}
	
    private void Callback(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob) {
        checkEvent.Invoke();
	}

    protected override bool CheckComplete(ComponentJobQueueData _job) {
        if (_job.Entity is EntityFarm)
            return (_job.GotJob() || _job.GotDrop());
        return _job.GotJob();
    }

    protected override bool CheckFailed() {
        if (Mimenia.SDK.GUI.GUIManager.IsWindowOpened<UIFeedBase>())
            return false;
        return true;
    }

}
