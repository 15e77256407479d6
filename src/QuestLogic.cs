/*
 * Abstract logic for one quest goal, run as a tutorial prefab under a QuestActions stage. When it
 * starts it sets up its goals, then either abandons the quest or runs the subclass's OnStart.
 * While enabled it follows the start and completion of the quest order it belongs to. Every
 * progress update is also sent to the static OnGlobalProgressUpdate. It saves its skipped state
 * and offers helpers that point the camera at game objects or open the shop when none exist.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Serialization;
using Mimenia.SDK.Tutorial;
using JetBrains.Annotations;
using Prime31;
using UnityEngine;

/// <summary>
/// Прототип логики квеста
/// </summary>
public abstract class QuestLogic : TutorialPrefab, ISerializable<JsonObject>
{
   public static event Action<QuestLogic> OnGlobalProgressUpdate;

    protected Action onProgressUpdate;
    /// <summary>
    /// Removal is guarded so that removing from an empty list is a no-op.
    /// </summary>
    public event Action OnProgressUpdate
    {
        add
        {
            onProgressUpdate += value;
        }
        remove
        {
            if (onProgressUpdate != null)
                onProgressUpdate -= value;
        }
    }

    public QuestLogic()
    {
        IsLoaded = false;
        IsSkipped = false;
        // This handler, added first, forwards every local progress update to the global event with
        // this instance.
        onProgressUpdate += delegate
                            {
                                OnGlobalProgressUpdate.Execute(this);
                            };
    }
    protected QuestActions OwnerActions
    {
        get { return Root as QuestActions; }
    }

    
    protected virtual void OnOwnerEnd() { }

    protected virtual void OnQuestEnd() { }

    protected virtual void OnQuestBegin()
    {
        // InitObjectives runs both here and in OnBegin, so it can be called more than once for the
        // same quest.
        InitObjectives();
    }

    protected override void OnBegin()
    {
        base.OnBegin();
        InitObjectives();
        // Subclasses report through ShouldAbandon whether the goal can no longer be reached; if
        // so, the quest is ended instead of started.
        if (ShouldAbandon()) Abandon();
        else OnStart();
    }

    protected abstract void OnStart();

    public abstract QuestActions.Objective GetObjectivesInfo();

    public abstract void Show();

    public virtual JsonObject Serialize()
    {
        return new JsonObject
                   {
                       {"skp", IsSkipped}
                   };
    }

    protected bool IsLoaded { get; private set; }

    public virtual void Deserialize(JsonObject _data)
    {
        // IsLoaded shows whether saved data was supplied at all.
        IsLoaded = _data != null;
        IsSkipped = _data.Get<bool>("skp");
    }

    public bool IsSkipped { get; protected set; }

    /// <summary>
    /// Repeated calls do nothing. The first call marks the goal skipped and completes it, so the
    /// goal reports itself as complete.
    /// </summary>
    public void Skip()
    {
        if (IsSkipped)
            return;

        IsSkipped = true;
        Complete();
    }

    public virtual void InitObjectives(bool _forced = false)
    {
    }

    /// <summary>
    /// Проверка не пора ли завершить квест из-за того что он стал невозможен по причине прокачки самого игрока.
    /// </summary>
    public virtual bool ShouldAbandon()
    {
        return false;
    }

    /// <summary>
    /// Forces to abandon quest.
    /// </summary>
    public void Abandon()
    {
        if (OwnerActions != null)
        {
            if (OwnerActions.Orders != null)
            {
                OwnerActions.Orders.IsComplete = true;
                OwnerActions.Orders.Stop();
            }
            OwnerActions.Stop();
        }

        Complete();
    }

    [CanBeNull]
    public virtual Item[] GetBonusReward()
    {
        return null;
    }

    protected string GetItemHint(ItemData _item)
    {
        if (_item == null)
            return null;
        EntityData producer = EntityDatabase.instance.GetProducer(_item.id);
        // Names the entity that produces the item when there is one; otherwise it uses the item's
        // own localized "_info" text.
        return producer != null ? Language.Get("made_by") + " " + producer.name.CapitalLocalize() : Language.Get(_item.name + "_info");
    }
#region ShowMethods

    /// <summary>
    /// Находит объекты указанных типов, отдает ближайший.
    /// </summary>
    protected void ShowObject(IList<EntityData> _kinds, bool _showShop = true)
    {
        // Gathers the player's entities of every listed kind. If there are none, the shop opens
        // for the first kind.
        if (_kinds == null || _kinds.Count == 0)
            return;

        var list = new List<EntityBase>();
        foreach (EntityData kind in _kinds)
        {
            list.AddRange(Player.Current.Entities.GetEntities(kind));
        }

        if (list.Count == 0)
        {
            if (_showShop)
                ShopWindow.Show(_kinds[0]);

            return;
        }

        ShowObject(list, false);
    }

    /// <summary>
    /// Находит указанный объект, отдает его. Если объекта нет, открывает шоп.
    /// </summary>
    protected void ShowObject(EntityData _kind, bool _showShop = true)
    {
        if (_kind == null)
            return;

        List<EntityBase> list = Player.Current.Entities.GetEntities(_kind);
        if (list.Count == 0)
        {
            if (_showShop)
                ShopWindow.Show(_kind);

            return;
        }

        ShowObject(list, false);
    }


    /// <summary>
    /// Arrow size uses only the height of the object's world size; objects without map settings get
    /// a height of 1.
    /// </summary>
    private static Vector3 ScaledSize(EntityBase _ent)
    {
        var settings = _ent.GetSettings<ComponentMapObjectSettings>();
        if (settings == null)
            return Vector3.up;

        return Vector3.Scale(Vector3.up, settings.WorldSize);
    }

    /// <param name="_showShop">Показывать магазин если нет объектов.</param>
    protected void ShowObject(IList<EntityBase> _entity, bool _showShop = false)
    {
        if (_entity.Count == 0)
        {
            if (_showShop)
                ShopWindow.Show();
            return;
        }
        EntityBase entity;
        // The arrow goes to the entity nearest the camera only when this stage shows no floating
        // marker yet. Otherwise the first entity in the list is shown.
        if (!FloatingGUI.DoesExists(OwnerActions))
        {
            entity = GameCamera.instance.FindNearest(_entity);
            FloatingGUI.ArrowShow(OwnerActions, entity.ViewObjectTransform, ScaledSize(entity));
        }
        else
            entity = _entity[0];

        OwnerActions.ShowObject(entity.ViewObjectTransform);
    }

    protected void ShowObject(EntityBase _entity, bool _showShop = false)
    {
        if(_entity==null)
        {
            if (_showShop)
                ShopWindow.Show();
            return;
        }

        OwnerActions.ShowObject(_entity.ViewObjectTransform);
    }

    protected void ShowObject(IList<GameObject> _objects)
    {
        if (_objects == null) return;
        ShowObject(GameCamera.instance.FindNearest(_objects));
    }

    protected void ShowObject(GameObject _object)
    {
        OwnerActions.ShowObject(_object == null ? null : _object.transform);
    }
    #endregion

    protected override void OnEnable()
    {
        base.OnEnable();
        // Listens for the owning stage to stop, so OnOwnerEnd runs when it does.
        if (Root != null) Root.OnStopEvent += OnStop;

        if (OwnerActions != null)
        {
            CBQuestManager.OnQuestBegin += CheckQuestBegin;
            CBQuestManager.OnQuestComplete += CheckQuestComplete;
            // Quest begin and complete notifications are filtered to this logic's own order. If
            // the quest is already playing when the logic is enabled, OnQuestBegin runs at once.
            if (Player.Current.Quests.IsPlaying(OwnerActions.OwnerQuest))
                OnQuestBegin();
        }
        else OnQuestBegin();
    }

    /// <summary>
    /// Mirrors OnEnable. Logic without a QuestActions owner treats being disabled as the end of its
    /// quest.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (Root != null) Root.OnStopEvent -= OnStop;

        if (OwnerActions != null)
        {
            CBQuestManager.OnQuestBegin -= CheckQuestBegin;
            CBQuestManager.OnQuestComplete -= CheckQuestComplete;
        }
        else OnQuestEnd();

    }

    private void CheckQuestComplete(QuestActionsOrder _questActionsOrder)
    {
        if(_questActionsOrder == OwnerActions.Orders)
            OnQuestEnd();
    }

    private void CheckQuestBegin(QuestActionsOrder _questActionsOrder)
    {
        if (_questActionsOrder == OwnerActions.Orders)
            OnQuestBegin();
    }

    private void OnStop(ITutorialStageController _tutorialStageController)
    {
        OnOwnerEnd();
    }

    /// <summary>
    /// False is returned when the prefab has no content.
    /// </summary>
    protected override bool ContinueOnEmpty()
    {
        return false;
    }

    public virtual void Refresh()
    {
    }
}
