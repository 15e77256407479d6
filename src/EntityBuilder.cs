/*
 * A builder entity stands in for a building while it is placed, paid for and under construction,
 * and then replaces itself with the real entity. CreateDraggable attaches a preview to the cursor
 * and hooks the map's drag events. Dropping the preview calls BuildTimerStart, which charges the
 * pack price or opens a payment dialog, handles fences by attaching them to a house, and either
 * builds at once or queues a timed job. Leaving the PRODUCE state marks the builder complete, and
 * a later click runs OnFinalClick or BuiltEntity. CreateStatic and Deserialize restore builders
 * that are already set, and static events report every builder's progress to global listeners.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Pathfinding;
using Prime31;
using UnityEngine;

/// <summary>
/// This entity knows it's build pack and handles user and jobqueueid manipulations
/// </summary>
[RequireComponent(typeof(ComponentJobQueue))]
[RequireComponent(typeof(ComponentMapObject))]
public class EntityBuilder : EntityBase, TentGenerator.ITent {
    #region Static stuff

    /// <summary>
    /// Static events fire for every builder, alongside the per-instance events of the same kind.
    /// </summary>
    public static event Action<EntityBuilder> OnGlobalPlaced;
    public static event Action<EntityBuilder, bool> OnGlobalConfirm;
    public static event Action<EntityBase, bool> OnGlobalBuilt;

    /// <summary>
    /// Removes the drag hooks from the map once any builder is confirmed or declined
    /// </summary>
    static EntityBuilder() {
        // The static constructor subscribes this once, so any builder's confirm or decline
        // detaches the drag hooks that CreateDraggable added; unsubscribing a handler that is not
        // attached does nothing.
        OnGlobalConfirm += delegate(EntityBuilder _builder, bool _b) {
            Map.BeforeDragCancel -= TryCancel;
            Map.BeforeDragEnd -= NoConfirm;
        };
    }

    /// <summary>
    /// Database entry that has the builder behaviour
    /// </summary>
    private static EntityData databaseEntry;

    /// <summary>
    /// Lazily finds and caches the first database entry with EntityBuilder behaviour, and every
    /// builder is created from it. When none exists it logs and returns null without caching, so
    /// the lookup is repeated on the next access.
    /// </summary>
    public static EntityData DatabaseEntry {
        get {
            if (databaseEntry != null) {
                return databaseEntry;
            }

            List<DatabaseEntry> entries = EntityDatabase.instance.GetByBehaviour<EntityBuilder>();
            if (entries == null || entries.Count == 0) {
                Debug.LogError("Can't find object with EntityBuilder behaviour in the database!");
                return null;
            }

            databaseEntry = (EntityData) entries[0];
            return databaseEntry;
        }
    }

    /// <summary>
    /// Creates a new builder and attaches the object to cursor
    /// </summary>
    /// <param name="_entity">Entity.</param>
    public static EntityBuilder CreateDraggable(EntityData _entity, bool takeMoney) {
        Map.BeforeDragCancel += TryCancel;
        Map.BeforeDragEnd += NoConfirm;

        // The cursor position is snapped to the nav grid using the target's footprint rounded up.
        Vector3 position = GameCamera.instance.ScreenPointToNavCoord();
        position = Map.SnapToNavGrid(position, _entity.GetSettings<ComponentMapObjectSettings>().Size.Ceil());
        // The entity is created from the builder entry, not the target; ApplyEntity then records
        // the target's id and pack.
        EntityBuilder builder = (EntityBuilder) Create(DatabaseEntry, position);
        builder.ApplyEntity(_entity);

        if (builder.Pack == null)
        {
            Debug.LogError("Object " + builder.EntityData.name + " does not have a shop pack, yet was created!");
        }

        EntityView view = builder.ViewObjectCreate(_entity);        
        // Dropping the preview starts the timer with the pack time, or 0 without a pack;
        // cancelling the drag runs PayDecline, which destroys the builder.
        view.GetComponentInChildren<MapObject>()
            .StartDrag(
                () => { builder.BuildTimerStart((builder.Pack != null) ? builder.Pack.time : 0, false, takeMoney); },
                builder.PayDecline
        );

        // The caller only receives the builder after this returns, so only handlers attached
        // during creation see OnPlaced.
        if (builder.OnPlaced != null) {
            builder.OnPlaced();
        }
        if (OnGlobalPlaced != null) {
            OnGlobalPlaced(builder);
        }
        return builder;
    }

    /// <summary>
    /// Prevents any confirm on Map.
    /// </summary>
    /// <param name="_showConfirm">If set to <c>true</c> show confirm.</param>
    static void NoConfirm(ref bool _showConfirm) {
        // Setting the flag to false suppresses the map's own confirmation step for this drag.
        _showConfirm = false;
    }

    /// <summary>
    /// An open window allows the cancel; a failed accept then forbids it. Example: window open and
    /// _failedToAccept true gives true, then true &amp;&amp; false, so false. With no window, no
    /// restriction and no failure, the value passes through unchanged.
    /// </summary>
    static void TryCancel(ref bool _isAllowed, bool _failedToAccept) {
        if (GUIManager.Instance.AnyWindowsOpened()) {
            _isAllowed = true;
        }
        if ((GameCamera.GetRestrictions() & GameCamera.CAMERA_RESTRICTION.NO_OBJECTS_PLACE) > 0 || _failedToAccept) {
            _isAllowed = _isAllowed && !_failedToAccept;
        }
    }

    /// <summary>
    /// Creates finished building from database
    /// </summary>
    /// <returns>The static.</returns>
    /// <param name="_entity">Entity.</param>
    /// <param name="_position">Position.</param>
    public static EntityBuilder CreateStatic(EntityData _entity, Vector3 _position, bool _doSnap=true) {
        if (_doSnap) {
            _position = Map.SnapToNavGrid(_position, _entity.GetSettings<ComponentMapObjectSettings>().Size.Ceil());
        }

        EntityBuilder builder = (EntityBuilder) Create(DatabaseEntry, _position);
        builder.ApplyEntity(_entity);
        // IsSet is raised before ViewObjectCreate, so ViewObjectInstantiate builds the plain view
        // instead of the inactive preview root.
        builder.IsSet = true;
        if (builder.Pack == null)
        {
            Debug.LogWarning("Building entity that does not have a Shop Pack!");
            // The fallback pack costs 1 basic currency and takes time 1, so later reads of Pack
            // fields do not hit null.
            builder.Pack = new EntityBuildData { time = 1, itemType = ItemDatabase.instance.basicCurrency, price = 1 };
        }
        builder.ViewObjectCreate(_entity);
        // A zero-length job is queued and run at once; BuildTimerStart refuses to start while a
        // job is current.
        builder.jobs.AddJob(0);
        builder.jobs.DoCurrentJob();
        return builder;
    }
    #endregion

    public MapObject MapObject {
        get { return GetData<ComponentMapObjectData>().mapObject; }
    }

    /// <summary>
    /// Once set, the builder reports the target's data; before that, it reports its own database
    /// entry.
    /// </summary>
    public override EntityData EntityData {
        get { return IsSet ? Entity : base.EntityData; }
    }

    /// <summary>
    /// Has the build timer counted down to zero
    /// </summary>
    /// <value><c>true</c> if this instance is completed; otherwise, <c>false</c>.</value>
    bool isComplete;

    /// <summary>
    /// The setter also shows or hides the tent ribbon when the view carries a TentGenerator, so
    /// completion is visible on the map.
    /// </summary>
    public bool IsComplete {
        get { return isComplete; }
        private set {
            isComplete = value;

            if (ViewObject == null) {
                return;
            }
            TentGenerator _tent = ViewObject.GetComponent<TentGenerator>();
            if (_tent == null) {
                return;
            }
            _tent.RibbonVisible = value;
        }
    }

    /// <summary>
    /// IsSet becomes true once construction is confirmed or restored. It selects EntityData, the
    /// view instantiated and whether Serialize writes anything.
    /// </summary>
    bool IsSet;

    #region Properties

    /// <summary>
    /// EntityID is an index into EntityDatabase; BuildTimerStart treats a negative value as
    /// unassigned.
    /// </summary>
    public int EntityID;

    public event Action OnPlaced;
    public event Action<bool> OnConfirm;
    public event Action<bool> OnBuilt;
    public event Action OnFinalClick;

    ComponentJobQueueData jobs;

    /// <summary>
    /// Only the id is stored; the getter looks the entry up on each access.
    /// </summary>
    public EntityData Entity {
        get {
            return EntityDatabase.instance[EntityID];
        }
        set {
            EntityID = value.id;
        }
    }

    public EntityBuildData Pack { get; private set; }

    #endregion

    #region Abstract implementation

    protected override void Init() {
        jobs = GetData<ComponentJobQueueData>();

        IsComplete = false;
    }

    /// <summary>
    /// An unset builder gets an inactive "root" object holding the active model at the origin,
    /// which serves as the drag preview.
    /// </summary>
    protected override GameObject ViewObjectInstantiate(EntityData _entity) {
        if (!IsSet) {
            GameObject view = new GameObject("root");
            view.SetActive(false);
            GameObject obj = base.ViewObjectInstantiate(_entity);
            obj.transform.SetParent(view.transform, false);
            obj.transform.position = Vector3.zero;
            obj.SetActive(true);
            return view;
        }
        return base.ViewObjectInstantiate(base.EntityData);
    }

    /// <summary>
    /// Retrieves incoming entity and sets current pack/entity, maps it to the grid and maps view to the grid onSpawn
    /// </summary>
    /// <param name="_entity"></param>
    public void ApplyEntity(EntityData _entity) {
        Entity = _entity;
        Pack = _entity.GetPack(Player);

        ComponentMapObjectData dataComponent = GetData<ComponentMapObjectData>();
        ComponentMapObjectSettings settings = _entity.GetSettings<ComponentMapObjectSettings>();
        // The map size takes the footprint's x and z and uses TentHeight as its height.
        dataComponent.CustomMapSize = new Vector3(settings.Size.x, settings.TentHeight, settings.Size.z);

        ApplyLogic();
    }

    private void ApplyLogic() {
        ComponentMapObjectSettings settings = Entity.GetSettings<ComponentMapObjectSettings>();
        if (settings != null) {
            ComponentMapObjectData mapObjectData = GetData<ComponentMapObjectData>();

            var logic = settings.GetDragLogic();
            if (logic != null) {
                // The drag logic is wrapped so it always checks against the target Entity,
                // ignoring the data argument the map passes in.
                mapObjectData.IsNodeAvailable = (_o, _data, arg3) => logic(_o, Entity, arg3);
            }
            mapObjectData.ObjectType = settings.ObjectType;
        }
    }

    protected override void OnViewEnable() {
        base.OnViewEnable();

        TentGenerator tent = ViewObject.GetComponent<TentGenerator>();
        // Fences skip tent sizing and click handling; other builders get the tent sized to their
        // map footprint.
        if (tent != null && Entity.Category != EntityCategory.Fence) {
            ComponentMapObjectData objectData = GetData<ComponentMapObjectData>();
            tent.Size = objectData.MapSize;

            objectData.OnSelectFirst += OnSelect;
            tent.RibbonVisible = IsComplete;
        }
    }

    private bool OnSelect(bool _isSelf) {
        // Only clicks on this object after completion are handled; returning true consumes the
        // selection.
        if (!_isSelf || !IsComplete) {
            return false;
        }

        if (OnFinalClick != null) {
            OnFinalClick();
        } else {
            BuiltEntity();
        }
        return true;
    }

    /// <summary>
    /// Starts construction for the given time, paying for it unless forced
    /// </summary>
    /// <param name="_time">Time.</param>
    public void BuildTimerStart(int _time, bool _forced=false, bool takeMoney = true) {
        if (EntityID < 0) {
            Debug.LogError("Can't start constuction. Entity is not assigned!");
            Destroy();
            return;
        }

        // A current job means the countdown is already running.
        if (jobs.GetCurrentJob() != null) {
            Debug.LogWarning("Trying to set build timer even though it's already set.");            
            return;
        }

        // Fences find the first grid node in a 1-unit box at the view position and use its house,
        // or the house from the node's safety node. The preview is removed, and the fence is added
        // only if that house lacks it and payment passes. The builder is destroyed and a positive
        // confirm fires either way.
        if (Entity.Category == EntityCategory.Fence) {
            GridGraph _gridGraph = AstarPath.active.astarData.gridGraph;
            GraphNode _node = Extensions.First(_gridGraph.GetNodesInArea(new Bounds(ViewObjectPosition, Vector3.one)), null);
            MapObject _nodeObject = _node.mapObject;
            if (_nodeObject == null || _nodeObject.data.Entity.EntityData.Category != EntityCategory.House) {
                _nodeObject = _node.GetMapObjectBySafetyNode();
            }
            ViewObjectDestroy();
            if (_nodeObject != null) {
                if (!HouseFenceBuilder.Instance.FenceExists(_nodeObject.data.Entity.ID, Entity.id)) {
                    // Short-circuit order means TakeMoney runs only when the build is neither
                    // forced nor taken from storage.
                    if (_forced || !takeMoney || TakeMoney()) {
                        if (!takeMoney) {
                            Player.Entities.RemoveEntityFromStorage(Entity);
                        }
                        HouseFenceBuilder.Instance.AddFence(Entity, _nodeObject.data.Entity.ID);
                    }
                }
            }
            Destroy(false);

            if (OnGlobalConfirm != null) {
                OnGlobalConfirm(this, true);
            }

            return;
        }

        if (!_forced) {
            // A false result from TakeMoney means a payment dialog was opened; paying there calls
            // BuildTimerStart again with _forced true.
            if (takeMoney && !TakeMoney()) {
                return;
            }
        }

        // Placing from storage consumes the stored entity and builds instantly.
        if (!takeMoney) {
            Player.Entities.RemoveEntityFromStorage(Entity);
            _time = 0;
        }

        // These categories occupy their nav area and get a road path to the entrance.
        // PreEntrancePosition is preferred when it is non-zero, and it is applied as an offset
        // from the view position.
        if (Entity.Category == EntityCategory.Factory 
            || Entity.Category == EntityCategory.Farm 
            || Entity.Category == EntityCategory.House
            || Entity.Category == EntityCategory.Administration) {
            if (ViewObject != null) {
                MapObject _mapObject = ViewObject.Entity.GetData<ComponentMapObjectData>().mapObject;
                Map.ApplyNavArea(_mapObject.BoundingBoxCeiled, _mapObject, false, false);
                var _settings = Entity.GetSettings<ComponentMapObjectSettings>();

                Vector3 _entrance = ViewObjectPosition;
                if (_settings.SpecifyEntrance) {
                    _entrance += (_settings.PreEntrancePosition != Vector3.zero)
                        ? _settings.PreEntrancePosition
                        : _settings.EntrancePosition;
                }
                
                Map.instance.StartCoroutine(Mimenia.SDK.Road.Path.Instance.BuildPathForHouse(_mapObject.Nodes, _entrance));
            }
        }

        // A time of zero or less confirms and builds immediately, with no experience granted.
        if (_time <= 0) {
            IsSet = true;

            if (OnConfirm != null) {
                OnConfirm(true);
            }

            if (OnGlobalConfirm != null) {
                OnGlobalConfirm(this, true);
            }

            BuiltEntity(false, false);
            return;
        }
        // Otherwise the preview is replaced by the set view, at the same position, and a timed job
        // is queued.
        IsSet = true;
        ViewObjectDestroy();
        ViewObjectCreate(ViewObjectPosition);
        jobs.AddJob(_time);

        if (OnConfirm != null) {
            OnConfirm(true);
        }

        if (OnGlobalConfirm != null) {
            OnGlobalConfirm(this, true);
        }
    }

    private bool TakeMoney() {
        // Without a pack the charge is 0 of the basic currency. If removing the items fails, the
        // same amount is offered through Payment, which retries the build as forced on success and
        // runs PayDecline on decline.
        int itemId = (Pack != null) ? Pack.itemType.id : ItemDatabase.instance.basicCurrencyId;
        int itemVal = (Pack != null) ? Pack.price : 0;
        if (!Player.Items.RemoveItem(itemId, itemVal, ViewGameObject, "shopbuy")) {
            Payment.Pay(new Item(itemId, itemVal), () => { BuildTimerStart((Pack != null) ? Pack.time : 0, true); }, PayDecline, ViewGameObject, "shopbuy");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Pay dialog was canceled or dragging was canceled. Resetting.
    /// </summary>
    private void PayDecline() {
        if (OnConfirm != null) {
            OnConfirm(false);
        }

        if (OnGlobalConfirm != null) {
            OnGlobalConfirm(this, false);
        }

        // A zero-time pack would never reach a countdown, so a decline also reports the build as
        // failed.
        if (((Pack != null) ? Pack.time : 0) == 0) {
            if (OnBuilt != null) {
                OnBuilt(false);
            }

            if (OnGlobalBuilt != null) {
                OnGlobalBuilt(this, false);
            }
        }

        ViewObjectDestroy();
        Destroy();
    }

    /// <summary>
    /// Called from ComponentJobQueue after countdown
    /// </summary>
    public void BuildTimerComplete() {
        jobs.DoCurrentJob();
    }

    /// <summary>
    /// Builds a real game object
    /// </summary>
    public void BuiltEntity(bool _leaveObject = false, bool addExp=true) {
        // Any pending job is finished first, so the queue is empty before the real entity is
        // created.
        BuildTimerComplete();

        EntityData entity = Entity;
        if (entity == null) {
            Debug.LogError("Entity with ID " + EntityID + " does not exists. Can't build it");
            Destroy();
            return;
        }

        // create
        EntityBase built = EntityBase.Create(entity, ViewObjectPosition, null, Controller);
        // Saved data from a restored builder is passed on to the real entity.
        if (JSONData != null) {
            built.Deserialize(JSONData);
        }
        built.ViewObjectCreate();
        // add exp
        if (Pack != null && Pack.expOnBuild > 0 && addExp) {
            Mimenia.SDK.Player.Current.Items.AddItem(ItemDatabase.instance.expId, Pack.expOnBuild, ViewGameObject, ProcessMethod.INSERT, DisplayType.Normal);
        }
        // destroy builder
        Destroy(false, !_leaveObject);

        if (OnBuilt != null) {
            OnBuilt(true);
        }

        if (OnGlobalBuilt != null) {
            // Unlike the per-instance event, the global event passes the newly built entity rather
            // than the builder.
            OnGlobalBuilt(built, true);
        }
    }

    /// <summary>
    /// Builds leaving montage object on a map
    /// </summary>
    public void Build() {
        // Clicks on the remaining montage view are disabled before building with _leaveObject
        // true.
        ViewObject.GetComponent<MapObject>().IsClickable = false;
        BuiltEntity(true);
    }

    /// <summary>
    /// Block building in build state
    /// </summary>
    /// <param name="_newState"></param>
    /// <returns></returns>
    protected override EntityState OnStateChanged(EntityState _newState) {
        EntityState _currentState = CurrentEntityState;

        // Any change away from PRODUCE is turned into IDLE and marks construction complete; other
        // transitions pass through unchanged.
        if (_currentState == EntityState.PRODUCE) {
            if (_newState != EntityState.PRODUCE) {
                _newState = EntityState.IDLE;
                IsComplete = true;
            }
        }

        return _newState;
    }

    #endregion

    #region Serialization

    public override JsonObject Serialize() {
        // Unconfirmed previews, or builders whose target is missing, serialize to null and are not
        // saved.
        if (!IsSet || Entity == null) {
            return null;
        }
        JsonObject _object = base.Serialize();
        // "sId" holds the builder's own entry id and "bld" holds the target entity's id.
        _object["sId"] = base.EntityData.id;
        _object["bld"] = EntityID;
        return _object;
    }

    public override void Deserialize(JsonObject _data) {
        base.Deserialize(_data);
        
        EntityID = JSONHelper.Get(_data, "bld", 0);
        // A restored builder counts as complete when no job is left after base deserialization.
        IsComplete = jobs.GetCurrentJob() == null;
        // An unknown target id falls back to the first entity in the Production category.
        if (Entity == null) {
            Entity =
                (EntityData)
                    Extensions.First(EntityDatabase.instance.GetByCategory(EntityCategory.Production), null);
        }
        Pack = Entity.GetPack(Player);
        IsSet = true;

        ApplyLogic();
    }

    public override void AfterDeserialize(JsonObject _data) {
        JSONData = null;
    }
    #endregion
}
