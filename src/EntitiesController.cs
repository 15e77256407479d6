/*
 * Keeps the player's placed entities, assigns their packed IDs, holds the storage of packed-away
 * entity data, and saves and restores all of it. Creation runs through AddEntity, which assigns an
 * ID, then RegisterStart, which queues the entity for a Start call after the frame and for view
 * creation five per frame, after which OnLoaded fires. Removal goes through RemoveEntity: a
 * non-default entity's local ID is recycled, and a removed default entity is remembered so it is
 * not recreated. Deserialize expects BeforeDeserialize to have run first, and it rebuilds the
 * preset defaults, the storage and the saved entities in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Prime31;
using UnityEngine;

public class EntitiesController : PlayerStored
{
    /// <summary>
    /// A preset map entity. It is recreated on every load unless its ID is in the removed list.
    /// </summary>
    [Serializable]
    private class EntityDefault
    {
        public ushort ID;
        public EntityData Entity;
        public Vector3 Position;
        public Transform HierarchyParent;
        /// <summary>
        /// IDs of other defaults that are created when this default is destroyed outside of
        /// clearing, unless they were removed themselves.
        /// </summary>
        public ushort[] Owns;
        /// <summary>
        /// A non-zero value means this default is created at load only after the default with this
        /// ID has been removed.
        /// </summary>
        public ushort Parent;
    }

	public const ushort START_ID = 10;

	public const string NameShort = "en";
	public const string NameFull = "Entities";

    [HideInInspector] public Transform Transform;
    [HideInInspector] [SerializeField] private EntityDefault[] defaults;

    /// <summary>
    /// Next local ID for player-placed entities (maxId) and for defaults (maxIdDef). Only maxId is
    /// written to the save, under "max".
    /// </summary>
    [SerializeField, HideInInspector] private ushort maxId = START_ID;
    [SerializeField, HideInInspector] private ushort maxIdDef = START_ID;
    /// <summary>
    /// Local (unpacked) IDs of removed non-default entities. They are reused oldest first before
    /// maxId grows.
    /// </summary>
    private readonly List<ushort> freeIDs = new List<ushort>(32);

    
    /// <summary>
    /// Only the EntityData is kept for stored entities, so any per-instance state is gone once an
    /// entity is stored.
    /// </summary>
    private readonly List<EntityData> entitiesInStorage = new List<EntityData>();

    
    private readonly List<EntityBase> entities = new List<EntityBase>();
    /// <summary>
    /// Packed IDs of default entities the player removed. Deserialize and UpdateHiddens check this
    /// list before recreating a default.
    /// </summary>
    private readonly List<ushort> removed = new List<ushort>();

    private List<iComponent> components;
    private List<EntityBase> entitiesToStart = new List<EntityBase>(100);
    private Coroutine startRoutine;
    private List<EntityBase> entitiesToShow = new List<EntityBase>(100);
    private Coroutine showRoutine;
    /// <summary>
    /// While true, newly registered entities are appended to the show queue rather than put at its
    /// front.
    /// </summary>
    private bool noInsert;
    /// <summary>
    /// Static lookup shared by every instance. It is built once on first use and never rebuilt.
    /// </summary>
    private static Dictionary<ushort, EntityDefault> defaultsSearch = null;


    /// <summary>
    /// Returns a packed ID. Defaults always take the next maxIdDef value and never reuse IDs. Other
    /// entities first take the oldest recycled ID, and fall back to maxId only when none are free.
    /// </summary>
    public ushort GetNextID(bool _isDefault)
    {
        ushort id;
        if (_isDefault)
        {
            id = maxIdDef++;
        }
        else
        {
            // A recycled ID is checked against the live non-default entities so that two entities
            // cannot end up sharing one local ID.
            if (freeIDs.Count > 0)
            {
                id = freeIDs[0];
                freeIDs.RemoveAt(0);

                foreach (var entityBase in entities)
                {
                    if (!entityBase.IsDefault && entityBase.IDLocal == id)
                    {
                        Debug.LogError(
                            $"Entity with ID {id} already exists ({entityBase.EntityData.name}). Searching for another free ID...");

                        // The colliding ID was already taken off freeIDs, so the recursive call
                        // moves on to the next free ID or to maxId.
                        return GetNextID(false);
                    }
                }
            }
            else
            {
                id = maxId++;
            }
        }

        // The counters and freeIDs hold plain local IDs. Only the returned value carries the
        // default flag.
        return EntityID.GetValue(id, _isDefault);
    }

    public override string GetNameShort()
    {
        return NameShort;
    }

    public override string GetNameFull()
    {
        return NameFull;
    }

    public int storageCount()
    {
        return this.entitiesInStorage.Count;
    }

    public List<EntityData> GetEntitiesInStorage(EntityCategory _category)
    {
        return this.entitiesInStorage.FindAll((EntityData _e) => _e.Category == _category);
    }
    public List<EntityData> GetEntitiesInStorage(int id)
    {
        return this.entitiesInStorage.FindAll((EntityData _e) => _e.id == id );
    }

    /// <summary>
    /// When storage is full and the call is not forced, the extend-storage UI is shown and the
    /// entity is left in place, untouched.
    /// </summary>
    public void AddEntityInStorage(EntityBase entity, bool _forced = false)
    {
        if (!_forced && Mimenia.SDK.Player.Current.Items.StorageItemsCount() + 1 > Mimenia.SDK.Player.Current.Items.Size)
        {
            UIExtendStorageInterface.Show();
            return;
        }

        // The entity is destroyed without the clearing flag, which is the path where removal is
        // recorded, and only then is its data stored.
        entity.Destroy(false, true);
        this.entitiesInStorage.Add(entity.EntityData);
    }

    public void RemoveEntityFromStorage(EntityBase entity)
    {
        this.entitiesInStorage.Remove(entity.EntityData);
    }

    public void RemoveEntityFromStorage(EntityData entity)
    {
        this.entitiesInStorage.Remove(entity);
    }

    /// <summary>
    /// The entity is destroyed first, and only then is the price item credited to the player, with
    /// rounding applied.
    /// </summary>
    public void SaleEntity(EntityBase entity, Mimenia.SDK.Items.Item priceItem, bool isClearing = false)
    {
        entity.Destroy(isClearing, true);
        Player.Items.AddItem(priceItem, null, Mimenia.SDK.Items.ProcessMethod.Round, Mimenia.SDK.Items.DisplayType.Normal);
    }

    /// <summary>
    /// An ID of zero means the entity has none yet. An entity that already has an ID, such as one
    /// restored from a save, keeps it.
    /// </summary>
    public void AddEntity(EntityBase _entity)
    {
        if (_entity.ID == 0)
        {
            _entity.ID = GetNextID(_entity.IsDefault);
        }

        entities.Add(_entity);
    }

    /// <summary>
    /// With _isClearing set, nothing is recorded: removed defaults are not remembered and local IDs
    /// are not freed.
    /// </summary>
    public void RemoveEntity(EntityBase _entity, bool _isClearing = false)
    {
        if (!_isClearing)
        {
            if (_entity.IsDefault)
            {
                removed.Add(_entity.ID);
            }
        }

        if (!_entity.IsDefault)
        {
            if (!_isClearing)
            {
                var id = EntityID.GetID(_entity.ID);
                // AddOnce keeps a local ID from being queued twice when the same entity is removed
                // more than once.
                freeIDs.AddOnce(id);
            }
        }
        entities.Remove(_entity);
    }

    public EntityBase GetEntityByID(ushort _id)
    {
        return entities.Find(_e => _e.ID == _id);
    }

    public List<EntityBase> GetEntities()
    {
        return entities;
    }

    public EntityBase GetEntity(string _name)
    {
        return entities.Find(t => t.EntityData.name == _name);
    }

    public EntityBase GetEntity(EntityData _data)
    {
        return entities.Find(t => t.EntityData == _data);
    }

    public EntityBase GetEntity(EntityCategory _category)
    {
        return entities.Find(t => t.EntityData.Category == _category);
    }

    public EntityBase GetEntity<T>() where T : EntityBase
    {
        return entities.Find(t => t is T);
    }

    public EntityBase GetEntity<T>(EntityCategory _category) where T : EntityBase
    {
        return entities.Find(t => t.EntityData.Category == _category && t is T);
    }

    public List<EntityBase> GetEntities(int id)
    {
        return entities.FindAll((EntityBase _e) => _e.EntityData.id == id);
    }

    public List<EntityBase> GetEntities(EntityCategory _category)
    {
        return entities.FindAll((EntityBase _e) => _e.EntityData.Category == _category);
    }

    /// <summary>
    /// Matches entities whose job queue has any recipe item sharing a tag bit with _tagMask. For
    /// example, mask 0b0110 matches tag 0b0100. The job queue data is read only for entities whose
    /// category already matches.
    /// </summary>
    public List<EntityBase> GetEntities(EntityCategory _category, int _tagMask)
    {
        return entities.FindAll(_e => _e.EntityData.Category == _category
            && _e.GetData<ComponentJobQueueData>().Settings.RecipeList.Find(t => (t.Item.Data.TagMask & _tagMask) > 0) != null
        );
    }

    public List<EntityBase> GetEntities(DatabaseEntry _shopItem)
    {
        if (_shopItem == null) return new List<EntityBase>(0);
        return entities.FindAll(_e => _e.EntityData == _shopItem);
    }

    public List<TBehaviour> GetEntities<TBehaviour>(DatabaseEntry _shopItem) where TBehaviour : EntityBase
    {
        var found = new List<TBehaviour>();
        foreach (var entityBase in entities)
        {
            if (entityBase.EntityData != _shopItem) continue;

            var t = entityBase as TBehaviour;
            if (t != null) found.Add(t);
        }

        return found;
    }

    public List<TBehaviour> GetEntities<TBehaviour>(EntityCategory _category) where TBehaviour : EntityBase
    {
        var found = new List<TBehaviour>();
        foreach (var entityBase in entities)
        {
            if (entityBase.EntityData.Category != _category) continue;

            var t = entityBase as TBehaviour;
            if (t != null) found.Add(t);
        }

        return found;
    }

    public List<TBehaviour> GetEntities<TBehaviour>() where TBehaviour : EntityBase
    {
        var found = new List<TBehaviour>();
        foreach (var entityBase in entities)
        {
            var t = entityBase as TBehaviour;
            if (t != null) found.Add(t);
        }

        return found;
    }

    public List<EntityBase> GetEntities(Type _type)
    {
        return entities.FindAll(_type.IsInstanceOfType);
    }
    public List<EntityBase> GetEntities(Predicate<EntityBase> _match)
    {
        return entities.FindAll(_match);
    }


    /// <summary>
    /// Components come from the entity database and are initialised once here. Update and
    /// ForceUpdate then drive them every frame.
    /// </summary>
    void Awake()
    {
        this.Transform = this.transform;
        components = EntityDatabase.instance.Components.GetComponents();
        foreach (var c in components)
        {
            c.Init();
        };
    }
    /// <summary>
    /// Both coroutines are started lazily, one run per batch. Each clears its own handle when done,
    /// so the next registration starts a new run.
    /// </summary>
    public void RegisterStart(EntityBase _entity)
    {
        if (showRoutine == null)
        {
            showRoutine = StartCoroutine(CallShow());
        }

        if (startRoutine == null)
        {
            startRoutine = StartCoroutine(CallStart());
        }

        entitiesToStart.Add(_entity);

        // Before the show loop begins, non-default entities and category-0 defaults go to the
        // front, so they appear before other defaults. Once the loop is running, inserting at
        // index 0 would shift items under the running index, so new entities are appended.
        if (noInsert || _entity.IsDefault && _entity.EntityData.Category != EntityCategory.None)
        {
            entitiesToShow.Add(_entity);
        }
        else
        {
            entitiesToShow.Insert(0, _entity);
        }
    }

    /// <summary>
    /// Waits past the end of the current frame plus one more frame, so every entity registered in
    /// that frame is started together.
    /// </summary>
    IEnumerator CallStart()
    {
        yield return new WaitForEndOfFrame();
        yield return null;
        // The count is read on every pass, so entities queued while others start are started in
        // the same run.
        for (int i = 0; i < entitiesToStart.Count; i++)
        {
            if (entitiesToStart[i] != null)
            {
                entitiesToStart[i].Start();
            }
        }

        entitiesToStart.Clear();
        startRoutine = null;
    }

    /// <summary>
    /// Creates five views per frame. For example, 12 queued entities are shown 5, 5 and then 2 over
    /// three frames, and OnLoaded fires right after the last 2.
    /// </summary>
    IEnumerator CallShow()
    {
        noInsert = false;
        yield return null;
        // After the first yield the initial batch is fixed in order, and later registrations are
        // appended.
        noInsert = true;
        int cnt = 0;
        for (int i = 0; i < entitiesToShow.Count; i++)
        {
            if (entitiesToShow[i] == null) continue;

            entitiesToShow[i].ViewObjectCreate();

            if (++cnt >= 5)
            {
                cnt = 0;
                yield return null;
            }
        }

        entitiesToShow.Clear();
        showRoutine = null;
        noInsert = false;
        // Fires only once the show queue has been drained, so listeners see every queued view
        // created.
        OnLoaded.Execute(this);
    }

    void Update()
    {
        foreach (var component in components)
        {
            component.Update();
        }
    }

    void ForceUpdate()
    {
        foreach (var component in components)
        {
            component.ForceUpdate();
        }
    }


    public static event Action<EntitiesController> OnLoaded;

    /// <summary>
    /// Reads the defaults of the current player's controller, not of this instance.
    /// </summary>
    private static EntityDefault[] Defaults
    {
        get { return Player.Current.Entities.defaults; }
    }
    
    /// <summary>
    /// Writes "max", the serialized entities ("list"), the database IDs of stored entities
    /// ("stlist"), removed default IDs ("rem"), free local IDs ("fid") and the format version 3.
    /// </summary>
    public override JsonObject Serialize()
    {
        JsonObject _json = new JsonObject();

        _json["max"] = maxId;

        var temporaryIds = new List<ushort>();
        var entitiesArr = new JsonArray(entities.Count);
        foreach (var entityBase in entities)
        {
            // Temporary entities are never saved. Their local IDs are collected so they can be
            // written as free IDs.
            if (entityBase.IsTemporary)
            {
                temporaryIds.Add(EntityID.GetID(entityBase.ID));
                continue;
            }
            entityBase.BeforeSerialize();
        }
        // Every BeforeSerialize call finishes before the first Serialize call. A null result from
        // Serialize is skipped.
        foreach (var entity in entities)
        {
            if (entity.IsTemporary) continue;
            var e = entity.Serialize();
            if (e != null) entitiesArr.Add(e);
        }

        _json["list"] = entitiesArr;

        entitiesArr = new JsonArray(entitiesInStorage.Count);
        foreach (var entity in entitiesInStorage)
        {
            // Only the database ID of stored data is saved. Deserialize looks the data up again by
            // this ID.
            entitiesArr.Add(entity.id);
        }
        _json["stlist"] = entitiesArr;

        entitiesArr = new JsonArray(removed.Count);
        foreach (var id in removed)
        {
            entitiesArr.Add(id);
        }
        _json["rem"] = entitiesArr;

        entitiesArr = new JsonArray(freeIDs.Count);

        freeIDs.ForEach(id => entitiesArr.Add(id));
        // Free IDs are written first, then the IDs of temporary entities, so a reload hands those
        // IDs out again.
        temporaryIds.ForEach(id => entitiesArr.Add(id));

        _json["fid"] = entitiesArr;

        _json["v"] = 3;

        return _json;
    }

    public override void Deserialize(JsonObject _data)
    {
        // A save without "v" counts as version 1 and takes the older-format path.
        var ver = _data.Get("v", 1);

        maxId = _data.Get<ushort>("max", START_ID);


        JsonArray idsArr;
        // Before version 3, "fid" and "rem" could hold duplicates, so AddOnce drops them. Version
        // 3 lists are added as they are.
        if (ver < 3)
        {
            idsArr = _data.GetForced<JsonArray>("fid");
            foreach (var id in idsArr)
            {
                freeIDs.AddOnce(id.Cast<ushort>());
            }

            idsArr = _data.GetForced<JsonArray>("rem");
            foreach (var id in idsArr)
            {
                removed.AddOnce(id.Cast<ushort>());
            }
        }
        else
        {
            idsArr = _data.GetForced<JsonArray>("fid");
            foreach (var id in idsArr)
            {
                freeIDs.Add(id.Cast<ushort>());
            }

            idsArr = _data.GetForced<JsonArray>("rem");
            foreach (var id in idsArr)
            {
                removed.Add(id.Cast<ushort>());
            }
        }

        // A default is skipped if it was removed, or if it has a parent that has not been removed
        // yet. UpdateHiddens creates such a default later, when its owner is destroyed.
        foreach (var _def in Defaults)
        {
            if (removed.Contains(_def.ID) || _def.Parent > 0 && !removed.Contains(_def.Parent))
                continue;
            EntityBase.Create(_def.Entity, _def.Position, _def.ID, this);
        }
        
        var stList = _data.Get<JsonArray>("stlist");
        if (stList != null)
        {
            foreach (var storedId in stList)
            {
                // A stored ID with no database entry, or a missing one read as -1, is dropped
                // silently.
                var storedData = EntityDatabase.instance[storedId.Cast(-1)];
                if (storedData != null)
                {
                    entitiesInStorage.Add(storedData);
                }
            }
        }
        
        JsonArray list = _data.Get<JsonArray>("list");
        if (list != null)
        {
            // Older saves could list a live entity's local ID as free. That ID is taken off
            // freeIDs so GetNextID cannot hand it out twice.
            if (ver < 3) //fix existing ids
            {
                foreach (JsonObject _value in list)
                {
                    ushort oldId = _value.Get<ushort>("eId");

                    ushort id = EntityID.GetID(oldId);

                    var idx = freeIDs.IndexOf(id);
                    if (idx >= 0)
                    {
                        // The entity data is looked up only to name the entity in the log message.
                        var shopID = _value.Get<int>("sId", -1);
                        var entitydata = EntityDatabase.instance[shopID];
                        if (entitydata == null)
                        {
                            var foundInstance = GetEntityByID(oldId);
                            if (foundInstance != null)
                            {
                                entitydata = foundInstance.EntityData;
                            }
                        }
                        Debug.LogError($"Fixing existing ID found in FreeIDs: {id} for entity {(entitydata != null ? entitydata.name : "null")}");
                        freeIDs.RemoveAt(idx);
                    }
                }
            }

            foreach (JsonObject _value in list)
            {
                EntityBase.Create(_value, this);
            }

            // Runs only after every saved entity has been created, and only for entities that
            // carry JSON data.
            foreach (var entityBase in entities)
            {
                if (entityBase.JSONData != null)
                {
                    entityBase.AfterDeserialize(entityBase.JSONData);
                }
            }
        }
        
        // Gives every component an immediate update once all entities are back in place.
        ForceUpdate();
    }

    public override void BeforeDeserialize()
    {
        // A copy is iterated, so the loop stays valid if destroying an entity takes it out of the
        // entities list.
        var tmp = entities.ToArray();
        foreach (var entityBase in tmp)
        {
            entityBase.Destroy(true, true);
        }

        entities.Clear();
        removed.Clear();
        freeIDs.Clear();
        entitiesInStorage.Clear();
    }

    void OnDestroy()
    {
        BeforeDeserialize();
    }

    public override void OnDeactivated()
    {
        foreach (var entityBase in entities)
        {
            entityBase.ViewObjectDestroy();
        }
    }

    public override void OnActivated()
    {
    }

    void OnDisable()
    {
        if (!Application.isPlaying) return;
        // Outside play mode the handler is never subscribed, so there is nothing to remove.
        EntityBase.OnEntityDestroy -= UpdateHiddens;
    }

    void OnEnable()
    {
        if (!Application.isPlaying) return;
        // Unsubscribing first means the handler is never attached twice, however often the
        // component is re-enabled.
        EntityBase.OnEntityDestroy -= UpdateHiddens;
        EntityBase.OnEntityDestroy += UpdateHiddens;
    }

    /// <summary>
    /// Ignores destroys with the clearing flag, so a full teardown never recreates the entities a
    /// default owns.
    /// </summary>
    void UpdateHiddens(EntityBase _entityBase, bool _isClearing)
    {
        if (_isClearing) return;
        var def = GetDefaults(_entityBase.ID);
        UpdateHiddens(def);
    }

    void UpdateHiddens(EntityDefault _def)
    {
        // Owned IDs that are in the removed list are skipped. Each of the others is created at its
        // preset position under its own ID.
        if (_def == null || _def.Owns.CountSafe() == 0) return;
        foreach (var ownID in _def.Owns)
        {
            if (removed.Contains(ownID)) continue;

            var owned = GetDefaults(ownID);
            EntityBase.Create(owned.Entity, owned.Position, ownID, this);
        }
    }

    public static Vector3? GetDefaultPosition(ushort _id)
    {
        var def = GetDefaults(_id);
        return def == null ? (Vector3?) null : def.Position;
    }

    public static Transform GetOriginalParent(ushort _id)
    {
        var def = GetDefaults(_id);
        return def == null ? null : def.HierarchyParent;
    }

    /// <summary>
    /// Returns null for an ID with no preset default, and callers treat null as having no default
    /// position or parent.
    /// </summary>
    private static EntityDefault GetDefaults(ushort _id)
    {
        if (defaultsSearch == null)
        {
            var tmp = Defaults;
            defaultsSearch = new Dictionary<ushort, EntityDefault>(tmp.Length);

            // Dictionary.Add throws on a repeated ID, so every default must have a distinct ID.
            for (var i = tmp.Length - 1; i >= 0; i--)
            {
                defaultsSearch.Add(tmp[i].ID, tmp[i]);
            }
        }

        EntityDefault def;
        if (defaultsSearch.TryGetValue(_id, out def))
        {
            return def;
        }

        return null;
    }
}
