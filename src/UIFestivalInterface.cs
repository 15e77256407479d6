/*
 * A window that starts a festival on an entity after the festival quest's items are paid. Open
 * returns true only when the festival is repaired, has no running job and the task list check
 * passes. In every other case it shows a sorry message, the repair window or the progress window
 * and returns false. After payment, StartFestival adds a job of festivalTime to the entity's job
 * queue and closes.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

public class UIFestivalInterface : UINeedQuestItem {
    [SerializeField] private Text bonusText;

    private EntityBase _festivalEntityBase;

    private void StartFestival() {
        var queueJob = _festivalEntityBase.GetData<ComponentJobQueueData>();
        queueJob.AddJob(Player.Current.Quests.festivalTime);
        Close();
    }

    /// <summary>
    /// Before repair, a failed task list check gives the sorry message; otherwise the repair window
    /// opens with the repair items.
    /// </summary>
    public override bool Open(EntityBase _entity) {
        if (!Player.Current.Quests.FestivalIsRepaired) {
            if (!Player.Current.Quests.CheckTaskList()) {
                SoaringText.instance.Init(Language.Get("festival_sorry"));
                return false;
            }
            UIRepairFestival.Show(Player.Current.Quests.FestivalRepairItems,
                () => Player.Current.Quests.TryRepairFestival(false));
            return false;
        }
        _festivalEntityBase = _entity;
        var queueJob = _festivalEntityBase.GetData<ComponentJobQueueData>();
        // A job already in the queue means the festival is running, so the progress window opens
        // instead.
        if (queueJob.GetCurrentJob() != null) {
            Open<UIProgressFestival>(_festivalEntityBase);
            return false;
        }
        OtherQuestInfo questInfo = Player.Current.Quests.FestivalQuest;
        if (!Player.Current.Quests.CheckTaskList()) {
            SoaringText.instance.Init(Language.Get("festival_sorry"));
            return false;
        }
        // Shows the multiplier as a percentage, for example 1.25 gives "+ 25%".
        bonusText.text = "+ " + (Player.Current.Quests.festivalMultiplier - 1f) * 100f + "%";
        SetItems(questInfo);
        return true;
    }

    public override void OkButtonClick() {
        Payment.Pay(Player.Current.Quests.FestivalQuest.NeededItemQuest(), StartFestival, null, null, "Start: Festival");
    }
}
