/*
 * One stage of a quest, run as a tutorial stage. Its QuestLogic array holds the goals the player
 * must meet; a stage with no logic is a plain scripted sequence. The stage gathers goal
 * descriptions and rewards from that logic, keeps the reward-collecting stage last, and adjusts
 * the camera: it saves the zoom when it starts and restores it when it stops. Progress is saved as
 * one JSON entry per logic element. A structure hash lets old saves be rejected once the stage
 * layout changes. QuestActionsOrder sets Orders when it starts the stage.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Serialization.Editor;
using Mimenia.SDK.Tutorial;
using JetBrains.Annotations;
using Prime31;
using UnityEngine;
using Math=System.Math;

/// <summary>
/// Стадия квеста
/// </summary>
[ExecuteInEditMode]
public class QuestActions : TutorialBase, ISerializable<JsonObject>
{
    /// <summary>
    /// Player level fixed for this stage. It is saved and restored with the stage and defaults to
    /// the player's current level on load.
    /// </summary>
    [NonSerialized ] public int LevelFixed;
    public QuestData OwnerQuest;
    [SerializeField]
    private QuestLogic[] logic;
    [SerializeField]
    private bool easyModeAllowed;

    [CanBeNull]
    [HideInInspector]
    public QuestActionsOrder Orders;

    /// <summary>
    /// True while any active tutorial stage is not a quest stage with goals. This means a scripted
    /// sequence is running, and goal Show calls are suppressed during it.
    /// </summary>
    public static bool IsCutsceneActive()
    {
        if (Active.Count == 0)
            return false;

        foreach (TutorialBase active in Active)
        {
            var quest = active as QuestActions;
            if (quest == null || !quest.IsConditionalStage)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Turning this off also clears EasyMode, so easy mode cannot stay on while it is disallowed.
    /// </summary>
    public bool EasyModeAllowed
    {
        get { return easyModeAllowed; }
        set
        {
            easyModeAllowed = value;
            if (!easyModeAllowed)
                EasyMode = false;
        }
    }

    public QuestLogic[] AllObjectives
    {
        get { return logic; }
    }

    public bool IsConditionalStage
    {
        get { return logic != null && logic.Length > 0; }
    }

    /// <summary>
    /// Builds the reward list from the quest's Reward without duplicates and adds room for four
    /// bonus entries. Experience entries with a count of zero or less become the experience the
    /// current player still needs for the next level. Bonus rewards from each logic element are
    /// added after that step, so bonus experience is not adjusted.
    /// </summary>
    public List<Item> GetReward()
    {
        var result = new List<Item>(OwnerQuest.Reward.Length + 4);
        PlayerItems.AddItemsToListWithoutDuplicates(OwnerQuest.Reward, result);

        foreach (Item item in result)
        {
            if (item.id == ItemDatabase.instance.expId && item.Count <= 0)
                item.Count = _PlayerExperience.ExpNeedToLevel(Player.Current);
        }

        foreach (QuestLogic questLogic in logic)
        {
            Item[] bonusReward = questLogic.GetBonusReward();
            if (bonusReward != null)
                PlayerItems.AddItemsToListWithoutDuplicates(bonusReward, result);
        }

        return result;
    }

    [SerializeField] private bool easyMode;

    public bool EasyMode
    {
        get { return easyMode; }
        set
        {
            easyMode = value;
        }
    }

    [SerializeField] private AutoCollectMode autoCollect;
    private float lastZoom = -1;

    public AutoCollectMode AutoCollect
    {
        get { return autoCollect; }
        // Assigning the current value does nothing; any other value rearranges the
        // reward-collecting stage.
        set
        {
            if(autoCollect==value)
                return;

            autoCollect = value;
            AutoCollectRefresh();
        }
    }

    /// <summary>
    /// For a stage without goals, the reward-collecting stage is removed and destroyed, with asset
    /// destruction allowed. Otherwise an existing reward stage is moved to the end of Stages so it
    /// runs last, and it takes the current collect mode.
    /// </summary>
    private void AutoCollectRefresh()
    {
        var collectAction = Stages.Find(t => t is QuestActionPutReward) as QuestActionPutReward;
        if (logic.Length == 0)
        {
            if (collectAction != null)
            {
                Stages.Remove(collectAction);
                DestroyImmediate(collectAction, true);
            }
        }
        else
        {
            if(collectAction == null)
                return;

            if (Stages.IndexOf(collectAction) != Stages.Count - 1)
            {
                Stages.Remove(collectAction);
                Stages.Add(collectAction);
            }
            collectAction.CollectMode = autoCollect;
        }

    }

    public enum AutoCollectMode
    {
        Manual,
        AutoOpen,
        AutoComplete
    }

    /// <summary>
    /// Все ли цели квеста выполнены?
    /// </summary>
    public bool IsComplete()
    {
        List<Objective> objectives = GetObjectives();
        foreach (Objective objective in objectives)
        {
            if (!objective.IsComplete)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Описывает цель квеста
    /// </summary>
    public class Objective
    {
        public QuestLogic Owner;

        [NotNull] public string Text;
        public int Progress;
        public int MaxProgress;
        [CanBeNull] public string Hint;
        private Sprite icon;

        [CanBeNull]
        public Sprite Icon
        {
            // With no icon set, this falls back to the owning quest's icon and caches it. The
            // fallback applies only when the logic's root is a QuestActions that has a quest.
            get
            {
                if (icon != null)
                    return icon;

                var action = Owner.Root as QuestActions;
                if (action != null && action.OwnerQuest != null)
                    icon = action.OwnerQuest.icon;

                return icon;
            }
            set { icon = value; }
        }

        public Objective(QuestLogic _owner, string _text, int _progress, int _maxProgress)
        {
            Owner = _owner;
            Text = _text;

            Progress = _progress;
            MaxProgress = _maxProgress;
        }

        public Objective(QuestLogic _owner, string _text, Sprite _icon, int _progress, int _maxProgress)
        {
            Owner = _owner;
            Text = _text;

            Icon = _icon;

            Progress = _progress;
            MaxProgress = _maxProgress;
        }

        /// <summary>
        /// A yes/no goal counts as progress 1 of 1 when done, or 0 of 1 otherwise.
        /// </summary>
        public Objective(QuestLogic _owner, string _text, bool _isDone)
        {
            Owner = _owner;
            Text = _text;

            Progress = _isDone ? 1 : 0;
            MaxProgress = 1;
        }

        public Objective(QuestLogic _owner, string _text, string _hint, int _progress, int _maxProgress) :
            this(_owner, _text, _progress, _maxProgress)
        {
            Hint = _hint;
        }

        public Objective(QuestLogic _owner, string _text, string _hint, Sprite _icon, int _progress, int _maxProgress) :
            this(_owner, _text, _icon, _progress, _maxProgress)
        {
            Hint = _hint;
        }
        public Objective(QuestLogic _owner, string _text, string _hint, bool _isDone) : this(_owner, _text, _isDone)
        {
            Hint = _hint;
        }
        public Objective(QuestLogic _owner, string _text, string _hint, Sprite _icon, bool _isDone) : this(_owner, _text, _hint, _isDone)
        {
            Icon = _icon;
        }

        public bool IsComplete
        {
            // Skipping the owning logic also counts as completion, whatever the progress.
            get { return Progress >= MaxProgress || Owner.IsSkipped; }
        }

        public bool IsSkipped
        {
            get { return Owner.IsSkipped;}
        }

        public void Skip()
        {
            Owner.Skip();
        }
        public void Show()
        {
            if (IsCutsceneActive())return; 
            Owner.Show();
        }

        /// <summary>
        /// Scales a price by the share of progress still missing, rounds up and never returns less
        /// than 1. For example, price 100 at progress 3 of 10 gives 70, and a finished goal gives
        /// 1.
        /// </summary>
        public int ScalePrice(int _price)
        {
            return Math.Max(1, Mathf.CeilToInt(_price * Mathf.Clamp01(((float)MaxProgress - Progress) / MaxProgress)));
        }
    }

    protected override void OnBegin()
    {
        // The zoom is recorded before the base start runs, so the value restored at stop is the
        // one from before the stage.
        lastZoom = GameCamera.instance.zoom;
        base.OnBegin();
    }

    protected override void OnStop()
    {
        FloatingGUI.ClearVisible(this);
        // Only stages without goals restore the zoom; stages with goals leave the camera where it
        // is.
        if (!IsConditionalStage)
            GameCamera.instance.Zoom(lastZoom);

        base.OnStop();
    }

    public override string ToString()
    {
        // Label such as the quest name followed by the stage index within its order, or "?" when
        // no order is set.
        return OwnerQuest.name + " STG[" + (Orders != null ? Orders.Acts.IndexOf(this).ToString() : "?") + "]";
    }

    /// <summary>
    /// Structure fingerprint: 3 stages and 2 logic elements give 203. A save made with a different
    /// layout fails the check in Deserialize.
    /// </summary>
    private int GetSaveHash()
    {
        return Stages.Count + logic.Length * 100;
    }

    /// <summary>
    /// Информация о целях квеста
    /// </summary>
    public List<Objective> GetObjectives()
    {
        // Logic elements that return no description are left out, so the list can be shorter than
        // the logic array.
        var result = new List<Objective>(logic.Length);

        foreach (QuestLogic action in logic)
        {
            Objective objectivesInfo = action.GetObjectivesInfo();
            if (objectivesInfo != null)
                result.Add(objectivesInfo);
        }

        return result;
    }

    public QuestLogic[] GetTasks()
    {
        return logic;
    }

    /// <summary>
    /// Prefers the current stage when it is a logic element. Otherwise it uses the first logic
    /// element that is playing, and if there is none it only logs a warning.
    /// </summary>
    public void Show()
    {
        var showObject = Stage as QuestLogic;
        if (showObject != null)
        {
            showObject.Show();
            return;
        }

        foreach (QuestLogic showAction in logic)
        {
            if (showAction.IsPlaying)
            {
                showAction.Show();
                return;
            }
        }

        Debug.LogWarning("No targets or logic. Can't say what to show");
    }

    public void ShowObject(Transform _trans)
    {
        GameCamera.instance.ShowObject(_trans, this);
    }

    public JsonObject Serialize()
    {
        // Stages without goals save nothing and return null.
        if (logic.Length == 0)
            return null;

        var logicData = new JsonArray(logic.Length);
        foreach (QuestLogic questLogic in logic)
            logicData.Add(questLogic.Serialize());

        if (logicData.Count == 0)
            return null;

        return new JsonObject {{"d", logicData }, { "h", GetSaveHash() }, { "l", LevelFixed } };
    }

    public void Deserialize(JsonObject _data)
    {
        // The level is restored before the data and hash checks, so it is applied even when the
        // rest of the save is rejected.
        LevelFixed = _data.Get("l", Player.Current.level);
        var logicData = _data.Get<JsonArray>("d");
        if (logicData == null)
            return;

        // On a hash mismatch the logic elements keep their fresh state and the old save is
        // ignored.
        if(_data.Get("h", 0)!=GetSaveHash())
        {
            Debug.LogWarning("Quest was modified. Old savedata does not work");
            return;
        }

        // Save entries are matched to logic elements by position, which the hash check keeps
        // aligned.
        for (int i = 0; i < logic.Length; i++)
        {
            var questLogic = logic[i];
            var data = logicData[i] as JsonObject;
            questLogic.Deserialize(data);
        }
    }
}
