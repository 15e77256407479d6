/*
 * Quest objective types that count game events toward a target and complete their quest when the
 * count is reached. Each one subscribes to a global or manager event when the quest begins or
 * starts, filters for matching events, bumps a counter, raises onProgressUpdate and calls Complete
 * once the counter reaches Count. It unsubscribes in OnEnd. Progress is saved under a short JSON
 * key, so after loading, OnStart completes the objective at once if the saved count already meets
 * the target. GetObjectivesInfo builds the UI line with text, icon and progress, and Show points
 * the player at a matching object in the world.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;

using Prime31;

/// <summary>
/// Counts completed quests whose owner is the Target generator.
/// </summary>
public class QuestLogicCompleteTasks : QuestLogic
{
    public const string Name = "Quests/CompleteTasks";
    public GeneratorData Target;
    /// <summary>
    /// When set, citizens from Target that raise the global sold event are handed GiveQuest(null).
    /// </summary>
    public bool IgnoreTimeouts;
    public int Count = 1;

    /// <summary>
    /// Saved under "p". A value of 3 with Count 3 means the objective is complete.
    /// </summary>
    int Progress;

    protected override void OnQuestBegin()
    {
        QuestManagerBasic.OnGlobalQuestComplete += CheckComplete;
        if (IgnoreTimeouts)
            EntityCitizen.OnGlobalSold += Refresh;
    }

    /// <summary>
    /// Unsubscribes under the same IgnoreTimeouts test used to subscribe, so the flag must not
    /// change between begin and end or the sold handler stays attached.
    /// </summary>
    protected override void OnEnd()
    {
        QuestManagerBasic.OnGlobalQuestComplete -= CheckComplete;
        if (IgnoreTimeouts)
            EntityCitizen.OnGlobalSold -= Refresh;
    }

    void Refresh(EntityCitizen _entityCitizen, QuestInfo _questInfo)
    {
        if (_entityCitizen.Generator == Target)
            _entityCitizen.GiveQuest(null);
    }

    /// <summary>
    /// Only completions owned by Target count. Example: with Count 3, the third matching completion
    /// takes Progress from 2 to 3 and calls Complete. onProgressUpdate runs before Complete here.
    /// </summary>
    void CheckComplete(QuestManagerBasic _questManagerBasic, QuestInfo _questInfo)
    {
        if (_questInfo.Owner != Target)
            return;
        ++Progress;
        onProgressUpdate?.Invoke();
        if (Progress >= Count)
            Complete();
    }

    /// <summary>
    /// Covers restored saves: a deserialized Progress of at least Count completes the objective
    /// without waiting for another event.
    /// </summary>
    protected override void OnStart()
    {
        if (Progress >= Count)
            Complete();
    }

    public override QuestActions.Objective GetObjectivesInfo()
    {
        // Reads Target.name and Target.icon, so Target must be assigned.
        return new QuestActions.Objective(this, Language.Get("QuestCompleteTasks", Target.name.CapitalLocalize()), Target.icon, Progress, Count);
    }

    /// <summary>
    /// Highlights only the first citizen created by Target. If no such citizen exists, nothing is
    /// shown.
    /// </summary>
    public override void Show()
    {
        List<EntityCitizen> entities = Player.Active.Entities.GetEntities<EntityCitizen>();
        foreach (EntityCitizen ent in entities)
        {
            if (ent.Generator == Target)
            {
                ShowObject(ent, false);
                break;
            }
        }
    }

    #region Serialization

    public override JsonObject Serialize()
    {
        JsonObject data = base.Serialize();
        data["p"] = Progress;
        return data;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        // A save without "p" restarts the count at 0.
        Progress = _data.Get("p", 0);
    }

    #endregion

}

/// <summary>
/// Completes once the boat quest manager reports a full load; the flag is saved under "d".
/// </summary>
public class QuestLogicLoadShip : QuestLogic
{
    public const string Name = "Quests/LoadShip";
    public const string Description = "Полностью загрузить корабль и отправить его";

    bool done;

    QuestManagerBoat mng;

    protected override void OnStart()
    {
        mng = Player.Current.GetComponent<QuestManagerBoat>();
        // Completes at once when a restored save already has done set, or when the current player
        // has no QuestManagerBoat, so the quest cannot stall on a missing manager.
        if (done || mng == null)
            Complete();
        else
            mng.onFullLoad += OnFullLoad;
    }

    void OnFullLoad()
    {
        done = true;
        Complete();
    }

    protected override void OnEnd()
    {
        // Unsubscribes only when OnStart found a manager; mng stays null otherwise.
        if (mng != null)
            mng.onFullLoad -= OnFullLoad;
    }

    #region Serialize

    public override JsonObject Serialize()
    {
        JsonObject data = base.Serialize();
        data["d"] = done;
        return data;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        done = _data.Get("d", false);
    }

    #endregion

    public override QuestActions.Objective GetObjectivesInfo()
    {
        // Done/not-done objective: it passes the bool instead of a progress/count pair.
        return new QuestActions.Objective(this,
            Language.Get("QuestLoadShip"),
            Language.Get("QuestLoadShip_hint"),
            done);
    }

    public override void Show()
    {
        // Always points at the entity registered as "Desk_ship".
        ShowObject(Player.Current.Entities.GetEntity("Desk_ship"), false);
    }
}

/// <summary>
/// Counts completed quests of any owner whose type equals Type.
/// </summary>
public class QuestLogicQuestsComplete : QuestLogic
{
    public const string Name = "Quests/CompleteQuests";
    public const string Description = "Завершить определенное количество квестов указанного вида";

    public QuestType Type = QuestType.Citizen;
    public int Count = 5;

    int progress;

    protected override string Autoname()
    {
        // For the defaults this gives "CompleteQuests: Citizen x 5".
        return $"CompleteQuests: {Type} x {Count}";
    }

    protected override void OnQuestBegin()
    {
        base.OnQuestBegin();
        QuestManagerBasic.OnGlobalQuestComplete += CompleteCheck;
    }

    protected override void OnStart()
    {
        if (progress >= Count)
            Complete();
    }

    protected override void OnEnd()
    {
        QuestManagerBasic.OnGlobalQuestComplete -= CompleteCheck;
    }

    void CompleteCheck(QuestManagerBasic _questManagerBasic, QuestInfo _questInfo)
    {
        // Null quest infos and other quest types are ignored.
        if (_questInfo == null || _questInfo.type != Type)
            return;

        // Example with Count 5: the fifth Citizen completion makes progress 5 and calls Complete.
        // onProgressUpdate then fires after Complete, the reverse order of
        // QuestLogicCompleteTasks.
        if (++progress >= Count)
            Complete();

        onProgressUpdate?.Invoke();
    }

    public override QuestActions.Objective GetObjectivesInfo()
    {
        return new QuestActions.Objective(this,
            Language.Get("QuestCompleteQuests")+": " + Type.ToString().CapitalLocalize() + " x " + Count,
            Language.Get("QuestCompleteQuests_hint"),
            Icons.citizen.GetSprite(),
            progress, Count);
    }

    public override void Show()
    {
        QuestManagerBasic mng = null;
        // Picks the manager component for Type. Any type not listed leaves mng null, and Show does
        // nothing.
        switch (Type)
        {
            case QuestType.Board:
                mng = Player.Current.GetComponent<QuestManagerBoard>();
                break;
            case QuestType.Boat:
                mng = Player.Current.GetComponent<QuestManagerBoat>();
                break;
            case QuestType.Citizen:
                mng = Player.Current.GetComponent<QuestManagerCitizen>();
                break;
        }

        if (mng == null)
            return;

        ShowObject(mng.GetTarget(), false);
    }

    #region Serialize

    public override JsonObject Serialize()
    {
        JsonObject data = base.Serialize();
        data["p"] = progress;
        return data;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        progress = _data.Get("p", 0);
    }

    #endregion


}

/// <summary>
/// Counts clicks on clicker groups whose index is listed in ClickerTypes.
/// </summary>
public class QuestLogicUseClicker : QuestLogic
{
    public const string Name = "Quests/UseClicker";
    public const string Description = "Использовать кликеры указанных типов нужное число раз";

    public List<int> ClickerTypes = new List<int>();
    public int Count = 10;
    public Sprite Icon;
    public StringLocale ClickerName = "Clickers";
    public StringLocale ClickerHint = string.Empty;

    int progress;

    protected override void OnQuestBegin()
    {
        base.OnQuestBegin();
        ClickerManager.OnClicked += OnClick;
    }

    protected override void OnStart()
    {
        if (progress >= Count)
            Complete();
    }

    protected override void OnEnd()
    {
        ClickerManager.OnClicked -= OnClick;
    }

    bool OnClick(ClickerManager.ClickerGroup _clickerGroup, object _element, GameObject _gameObject)
    {
        // Clicks on groups not in ClickerTypes are skipped without counting. The handler returns
        // true for every click, matching or not.
        if (ClickerTypes.IndexOf(_clickerGroup.index) < 0)
            return true;

        if (++progress >= Count)
            Complete();

        onProgressUpdate?.Invoke();

        return true;
    }

    #region Serialize

    public override JsonObject Serialize()
    {
        JsonObject data = base.Serialize();
        data["p"] = progress;
        return data;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        progress = _data.Get("p", 0);
    }

    #endregion

    public override QuestActions.Objective GetObjectivesInfo()
    {
        // Hint precedence: the localized ClickerHint when its tag is non-empty. Otherwise the item
        // hint of the first drop of the first listed clicker type. Otherwise null.
        string hint = string.IsNullOrEmpty(ClickerHint.Tag) ? null : (string)ClickerHint;
        if (hint == null)
        {
            Item[] drops = ToolsDropper.GetAllDropItems(ClickerTypes.Get(0));
            if (drops != null && drops.Length > 0)
                hint = GetItemHint(drops[0].Data);
        }

        return new QuestActions.Objective(this,
            Language.Get("QuestUseClicker") + ": " + ClickerName.Tag.CapitalLocalize() + " x " + Count,
            hint,
            Icon,
            progress, Count);
    }

    public override void Show()
    {
        if (ClickerManager.Instance == null)
            return;

        // Prefers entities from GetGroupEntities(ClickerTypes), then retries with the false flag.
        // Only when both are empty does it fall back to spawner areas.
        List<GameObject> gameObjects = ClickerManager.Instance.GetGroupEntities(ClickerTypes);
        if (gameObjects.Count == 0)
            gameObjects = ClickerManager.Instance.GetGroupEntities(ClickerTypes, false);

        if (gameObjects.Count > 0)
            ShowObject(gameObjects);
        else
        {
            // Uses the first listed type that has any non-null spawner area, shows a floating
            // "found here" text, and points at a random area of that type.
            foreach (int type in ClickerTypes)
            {
                List<ClickerArea> areas = new List<ClickerArea>(ClickerManager.Instance.GetSpawner(type));
                areas.Remove(null);
                if (areas.Count == 0)
                    continue;

                SoaringText.instance.Init(ClickerName.Tag.CapitalLocalize() + " " + Language.Get("clickerFoundHere"));
                ShowObject(areas.GetRandom().gameObject);
                break;
            }
        }
    }
}

/// <summary>
/// Counts production jobs queued for Item. A job counts when it is enqueued, not when it finishes.
/// </summary>
public class QuestLogicUseRecipe : QuestLogic
{
    public const string Name = "Quests/UseRecipe";
    public const string Description = "Запустить рецепт для указанного предмета указанное число раз.";

    [Tooltip("Запуск рецепта для указанного предмета")]
    public ItemData Item;
    public int Count;

    EntityData producer;
    int progress;

    protected override string Autoname()
    {
        return "Use Recipe: " + (Item != null ? Item.name : "null");
    }

    protected override void OnQuestBegin()
    {
        base.OnQuestBegin();
        // The producer entity is resolved once at quest begin from Item.id, so Item must be set
        // before the quest begins.
        producer = EntityDatabase.instance.GetProducer(Item.id);
        ComponentJobQueueData.OnGlobalProduceEnqueue += CheckBegin;
    }

    protected override void OnStart()
    {
        if (progress >= Count)
            Complete();
    }

    protected override void OnEnd()
    {
        ComponentJobQueueData.OnGlobalProduceEnqueue -= CheckBegin;
    }

    void CheckBegin(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        // Jobs producing any other item are ignored.
        if (_entityJob.AsItem != Item)
            return;
        ++progress;
        onProgressUpdate?.Invoke();
        if (progress >= Count)
            Complete();
    }

        public override QuestActions.Objective GetObjectivesInfo()
    {
        return new QuestActions.Objective(this,
            Language.Get("QuestUseRecipe") + ": " + Item.name.CapitalLocalize() + " x " + Count,
            GetItemHint(Item),
            Item.icon,
            progress, Count);
    }

    public override void Show()
    {
        // Points at the producer found at begin. Without one, shows a "producer not found"
        // floating text instead.
        if (producer != null)
            ShowObject(producer, true);
        else
            SoaringText.instance.Init(Language.Get("QuestProducerNotFound"));
    }

    #region Serialization

    public override JsonObject Serialize()
    {
        JsonObject data = base.Serialize();
        data["p"] = progress;
        return data;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        progress = _data.Get("p", 0);
    }

    #endregion
}
