/*
 * Provides the abstract base for game entities as ScriptableObjects. Each entity owns a list of
 * component assets, a parallel list of per-entity component data, and an optional on-screen
 * EntityView. The static Create builds an entity from its data asset, registers it with an
 * EntitiesController and raises OnEntityCreate. The JSON overload instead reuses an existing
 * entity with the same ID, or builds a new one, and then calls Deserialize. State changes, view
 * creation and teardown, and serialization all pass through every component data object. The view
 * is spawned and removed on demand, and a cached local position keeps the entity's place between
 * spawns.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using JetBrains.Annotations;
using Prime31;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    public abstract class EntityBase : ScriptableObject, ISerializable<JsonObject>
    {
        public ushort ID;
        /// <summary>
        /// Hides ScriptableObject.name: reading always returns ToString(), which is the data name
        /// plus the ID, while writing still sets the underlying Unity object name.
        /// </summary>
        new public string name
        {
            get { return ToString(); }
            set { base.name = value; }
        }
        
        public override string ToString()
        {
            return EntityData.name + " - " + ID;
        }
        /// <summary>
        /// Both values come from ID through EntityID helpers; Serialize writes sId only when
        /// IsDefault is false.
        /// </summary>
        public bool IsDefault {get { return EntityID.GetDefault(ID); }}
        public ushort IDLocal {get { return EntityID.GetID(ID); }}
		
        public bool IsTemporary { get; protected set; }
        
        
        protected EntityType entityType;
        byte m_level;
        
        [CanBeNull]
        public GameObject ViewGameObject
        {
            get { return ViewObject != null ? ViewObject.gameObject : null; }
        }
        
        /// <summary>
        /// Cached local position used while no view exists, so the entity keeps its place between
        /// view spawns and can be serialized without one.
        /// </summary>
        Vector3 viewObjectPosition;
        public Vector3 ViewObjectPosition
        {
            get
            {
                if (ViewObject != null)
                {
                    return ViewObject.Transform.localPosition;
                }
                
                return viewObjectPosition;
            }
            // Always updates the cache, and also moves the live view when there is one.
            set
            {
                viewObjectPosition = value;
                if (ViewObject != null)
                {
                    ViewObject.Transform.localPosition = value;
                }
            }
        }
        public Vector3 ViewObjectWorldPosition
        {
            get
            {
                if (ViewObject != null)
                {
                    return ViewObject.Transform.position;
                }
                
                return viewObjectPosition;
            }
            // Without a view this setter does nothing, because converting world to local needs the
            // view's transform; with a view, the cache is refreshed from the resulting local
            // position.
            set
            {
                if (ViewObject != null)
                {
                    ViewObject.Transform.position = value;
                    viewObjectPosition = ViewObject.Transform.localPosition;
                }
            }
        }
        
        [CanBeNull]
        public EntityView ViewObject;
        [CanBeNull]
        public Transform ViewObjectTransform
        {
            get { return ViewObject != null ? ViewObject.Transform : null; }
        }
        [CanBeNull]
        public Transform BubbleNode
        {
            get { return ViewObject != null ? ViewObject.BubbleNode : null; }
        }
        
        public EntitiesController Controller;
        /// <summary>
        /// Reads through Controller, which Create assigns, so this needs an entity built by Create.
        /// </summary>
        public Player Player
        {
            get { return Controller.Player; }
        }

        
        private EntityBase parent;
        /// <summary>
        /// Entity parent. Parent changes the position of the ViewObject into the parent's Transform
        /// </summary>
        public EntityBase Parent
        {
            get { return parent; }
            // Setting the parent reparents an existing view at once; with no view,
            // ViewObjectCreate applies the parent later.
            set
            {
                parent = value;
                ViewObjectUpdateParent();
            }
        }
        
        #region jsondata
        /// <summary>
        /// Holds the last JSON this entity was built from or serialized to; Create(JsonObject) and
        /// Serialize both overwrite it.
        /// </summary>
        public JsonObject JSONData { get; set; }
        #endregion
        
        #region Level
        public static event Action<EntityBase> OnEntityCreate;
        public static event Action<EntityBase, bool> OnEntityDestroy;
        public static event Action<EntityView, bool> OnEntityVisibility;
        
        public event Action<bool> OnThisEntityDestroy;
        public event Action<EntityView, bool> OnThisEntityVisibility;


        public byte Level
        {
            get { return m_level; }
            set { m_level = value; }
        }
        #endregion

        public virtual EntityData EntityData
        {
            get { return entityData; }
        }
        private EntityData entityData;
        
        #region State
        public EntityState CurrentEntityState
        {
            get
            {
                return m_currentEntityState;
            }
            set
            {
                StateChange( value);
            }
        }
        /// <summary>
        /// The subclass hook runs first and may replace the requested state. Components then
        /// receive the final value as a byte while CurrentEntityState still returns the old state,
        /// and only then is the field updated and OnAfterStateChanged called.
        /// </summary>
        public void StateChange(EntityState _newState)
        {
            _newState = OnStateChanged(_newState);
            
            foreach (var comp in componentData)
                comp.OnStateChanged((byte) _newState);
            
            m_currentEntityState = _newState;
            OnAfterStateChanged(_newState);
        }
        
        
        /// <summary>
        /// The sender is not used; this overload goes through the property into the same
        /// StateChange path.
        /// </summary>
        public void StateChange(iComponentData _sender, EntityState _newState)
        {
            CurrentEntityState = _newState;
        }
        public void StateReset(iComponentData _sender)
        {
            StateChange(_sender, EntityState.Default);
        }
        protected virtual EntityState OnStateChanged(EntityState _newState)
        {
            return _newState;
        }
        
        protected virtual void OnAfterStateChanged(EntityState _newState)
        {}
        
        EntityState m_currentEntityState;
        #endregion
        
        
        /// <summary>
        /// Shared component assets from EntityData, plus one data object per asset in the same
        /// order; both lists are set only in Create, so methods that loop over componentData expect
        /// an entity made by Create.
        /// </summary>
        List<ScriptableObject>   components;
        List<iComponentData> componentData;

        protected virtual void OnLevelChanged(EntityLevelData _levelData) {}
        protected virtual void Init() {}
        public virtual void Start() {}


        #region Create Destroy
        /// <summary>
        /// Returns null for null data. The runtime type comes from _data.GetBehaviour(), so the
        /// data asset decides which EntityBase subclass is built. A missing id becomes 0, and a
        /// missing controller falls back to Player.Current.Entities.
        /// </summary>
        public static EntityBase Create(EntityData _data, Vector3 _position, ushort? _id = null, EntitiesController _controller = null)
        {
            if (_data == null)
            {
                return null;
            }

            var entity = (EntityBase) ScriptableObject.CreateInstance(_data.GetBehaviour());
            entity.entityData = _data;


            entity.ID = _id.HasValue ? _id.Value : (ushort) 0;
            
            if (_controller == null)
            {
                _controller = Player.Current.Entities;
            }
            
            // MultiplyVector applies only the rotation and scale of the controller's
            // world-to-local matrix, not its translation, before the result is stored as the
            // cached local position.
            _position = _controller.Transform.worldToLocalMatrix.MultiplyVector(_position);
            entity.ViewObjectPosition = _position;
            
            var comps       = _data.ComponentList();
            entity.components      = comps;

            
            
            // Each component asset makes its own data object for this entity, so componentData[i]
            // belongs to comps[i].
            entity.componentData = new List<iComponentData>(comps.Count);
            foreach (iComponent comp in comps)
                entity.componentData.Add(comp.MakeData(entity));
            
            // Controller must be set before AddEntity, Init and any parenting, since these read
            // it; OnEntityCreate fires last, so listeners see a registered and initialized entity.
            entity.Controller = _controller;
            _controller.AddEntity(entity);
            
            entity.Init();
            _controller.RegisterStart(entity);

            if (OnEntityCreate != null)
            {
                OnEntityCreate(entity);
            }
            return entity;
        }

        /// <summary>
        /// Creates an entity from json data (no need to deserialize after)
        /// </summary>
        [CanBeNull]
        public static EntityBase Create(JsonObject _data, [NotNull] EntitiesController _controller)
        {
            // A missing eId reads as 0. If the controller already holds an entity with that id, it
            // is updated in place instead of duplicated.
            var eId  = JSONHelper.Get<ushort>(_data, "eId", 0);
            
            var entity = _controller.GetEntityByID(eId);
            
            // Missing x or z keep the existing entity's values, and y is never read from JSON. For
            // a new entity with {x:4, z:-2}, the position becomes (4, 0, -2).
            var lastPosition = entity == null ? Vector3.zero : entity.ViewObjectPosition;
            
            var position = new Vector3(
                                       JSONHelper.Get(_data, "x", lastPosition.x),
                                       lastPosition.y,
                                       JSONHelper.Get(_data, "z", lastPosition.z)
                                      );
            if (entity == null)
            {
                // If the database gives no data for sId (-1 when absent), null is returned and
                // nothing is created.
                int sId  = JSONHelper.Get(_data, "sId", -1);
                
                var data = EntityDatabase.instance[sId];
                if (data == null)
                {
                    return null;
                }

                
                // A new entity gets the saved eId, and its position goes through the
                // world-to-local conversion in the other Create; an existing entity below gets the
                // position assigned directly as local.
                entity = Create(data, position, eId, _controller);
            }
            else
            {
                entity.ViewObjectPosition = position;
            }
            
            // Deserialize runs on both paths, so components and state are restored from the same
            // JSON that is kept in JSONData.
            entity.JSONData = _data;
            entity.Deserialize(_data);

            return entity;
        }
        
        
        /// <summary>
        /// Listeners are told first, while the view and components still exist. Then the view is
        /// removed or detached, the controller drops the entity, component data is destroyed, and
        /// finally the ScriptableObject itself is destroyed. _isClearing is passed through to
        /// listeners and the controller.
        /// </summary>
        public virtual void Destroy(bool _isClearing = false, bool _removeViewObject = true)
        {
            // Unity's overloaded equality makes a destroyed object compare equal to null, so a
            // second Destroy call logs an error and returns.
            if (this == null)
            {
                Debug.LogError("Trying to destroy already destroyed object");
                
                return;
            }
            
            if (this.OnThisEntityDestroy != null)
                this.OnThisEntityDestroy(_isClearing);
            
            if (OnEntityDestroy != null)
                OnEntityDestroy(this, _isClearing);
            
            if (_removeViewObject)
            {
                ViewObjectDestroy();
            }
            else 
                if (ViewObject != null)
                {
                    // When the view is kept, components are told it is gone for them and the
                    // view's Entity link is cleared, but the GameObject stays in the scene.
                    foreach (var comp in componentData)
                        comp.OnViewDisable();
                    
                    ViewObject.Entity = null;
                }
            
            Controller.RemoveEntity(this, _isClearing);
            
            

            foreach (var comp in componentData)
                comp.Destroy();
            
            UnityEngine.Object.DestroyObject(this);
        }
        #endregion
        
        public virtual void BeforeSerialize() {}
        /// <summary>
        /// Always writes eId, x and z. It writes sId only for non-default entities and st only when
        /// the state is not Default. It writes cm only when at least one component returns non-null
        /// JSON, keyed by that component's NameShort(). y is not written, which matches
        /// Create(JsonObject) never reading it.
        /// </summary>
        public virtual JsonObject Serialize()
        {
            var pos = ViewObjectPosition;
            var entity = new JsonObject
            {
                {"eId", ID},
                {"x",   pos.x},
                {"z",   pos.z}
            };
            
            if (!IsDefault)
            {
                entity["sId"] = EntityData.id;
            }
            
            if (CurrentEntityState != EntityState.Default)
            {
                entity["st"]  = (byte) CurrentEntityState;
            }

            JsonObject components = null;
            foreach (var comp in componentData)
            {
                var json = comp.Serialize();
                if (json != null)
                {
                    if (components == null)
                    {
                        components = new JsonObject();
                    }
                    
                    components[comp.NameShort()] = json;
                }
            }
            
            if (components != null)
            {
                entity["cm"] = components;
            }
            
            JSONData = entity;
            
            
            return entity;
        }

        /// <summary>
        /// Component entries are matched by NameShort(); unknown keys are skipped, and components
        /// absent from cm keep their current values. State is applied after the components, so
        /// their OnStateChanged sees already-loaded data; a missing st gives state 0.
        /// </summary>
        public virtual void Deserialize(JsonObject _data)
        {
            var components = JSONHelper.Get<JsonObject>(_data, "cm", null);
            
            if (components != null)
            {
                foreach (var pair in components)
                {
                    iComponentData component = this.componentData.Find(t => t.NameShort() == pair.Key);
                    if (component == null)
                    {
                        continue;
                    }
                    component.Deserialize((JsonObject) pair.Value);
                }
            }
            CurrentEntityState = (EntityState)JSONHelper.Get(_data, "st", (byte) 0);
        }

        public virtual void AfterDeserialize(JsonObject _data) {}
        
        public EntityView ViewObjectCreate(Vector3 _position)
        {
            ViewObjectPosition = _position;
            return ViewObjectCreate();
        }
        
        public EntityView ViewObjectCreate()
        {
            return ViewObjectCreate(EntityData);
        }
        
        /// <summary>
        /// Returns the existing view unchanged if one is present, so repeated calls never spawn a
        /// second view and ignore _entity.
        /// </summary>
        public EntityView ViewObjectCreate([NotNull] EntityData _entity)
        {
            if (ViewObject != null)
            {
                return ViewObject;
            }
            
            if (_entity == null)
            {
                Debug.LogError("EntityData is null! Cannot create object");
                return null;
            }

            // ViewObjectInstantiate returns an inactive clone, so EntityView.Awake, which fills
            // its Transform field, has not run yet; that is why the position below is set through
            // the built-in transform.
            var instance = ViewObjectInstantiate(_entity);
            if (instance == null)
            {
                return null;
            }
                
            instance.name = _entity.name;

            var entityView = instance.GetComponent<EntityView>() ?? instance.AddComponent<EntityView>();
            entityView.transform.localPosition = ViewObjectPosition;
            entityView.Entity = this;
            
            ViewObject = entityView;

            
            // Activation runs Awake and fills EntityView.Transform, which ViewObjectUpdateParent
            // reads, so these two steps cannot be swapped.
            instance.SetActive(true);
            ViewObjectUpdateParent();
            
            foreach (var comp in componentData)
                comp.OnViewEnable(ViewObject);
            
            
            OnViewEnable();
            
            
            foreach (IEntityView viewInterface in entityView.ViewInterfaces)
            {
                viewInterface.Init(this, _entity);
            }
            // Reassigning the current state reruns StateChange, so hooks and components apply it
            // to the new view.
            CurrentEntityState = CurrentEntityState;

            
            // Visibility events fire only after components, subclass hooks and view interfaces are
            // initialized.
            if (OnThisEntityVisibility != null)
                OnThisEntityVisibility(ViewObject, true);
            
            if (OnEntityVisibility != null)
                OnEntityVisibility(ViewObject, true);
                
            return ViewObject;
        }
        
        /// <summary>
        /// With no parent, the view sits under the controller's transform. Otherwise the parent's
        /// view is created if needed and this view goes under its ChildNode. worldPositionStays is
        /// false, so the local position is kept relative to the new parent.
        /// </summary>
        void ViewObjectUpdateParent()
        {
            if (this.ViewObject == null) return;
                
            this.ViewObject.Transform.SetParent(this.parent == null ? Controller.Transform : this.parent.ViewObjectCreate().ChildNode, false);
        }

        /// <summary>
        /// The prefab is deactivated around Instantiate so the clone starts inactive and none of
        /// its scripts wake before ViewObjectCreate has wired up the EntityView; the prefab is then
        /// switched back on.
        /// </summary>
        protected virtual GameObject ViewObjectInstantiate([NotNull] EntityData _entity)
        {
            _entity.prefab.SetActive(false);
            var instance = (GameObject) UnityEngine.Object.Instantiate(_entity.prefab);
            _entity.prefab.SetActive(true);

            return instance;
        }
        protected virtual void OnViewEnable() {}
        
        /// <summary>
        /// Listeners are told while ViewObject is still set, then components and the subclass hook.
        /// After that the GameObject is destroyed and the reference cleared, so a later
        /// ViewObjectCreate spawns a fresh view.
        /// </summary>
        public void ViewObjectDestroy()
        {
            if (ViewObject == null) return;
            
            ViewObjectPosition = ViewObject.Transform.localPosition;
            
            if (this.OnThisEntityVisibility != null)
                OnThisEntityVisibility(ViewObject, false);
            
            if (OnEntityVisibility != null)
                OnEntityVisibility(ViewObject, false);
            
            foreach (var comp in componentData)
                comp.OnViewDisable();
            
            OnViewDisable();
            ViewObjectDestructor();
            ViewObject = null;
        }

        /// <summary>
        /// Unity's Destroy takes effect at the end of the frame, so the GameObject briefly outlives
        /// the cleared ViewObject reference.
        /// </summary>
        protected virtual void ViewObjectDestructor()
        {
            UnityEngine.Object.Destroy(ViewObject.gameObject);
        }
        
        
        protected virtual void OnViewDisable() {}
        

        #region Data
        /// <summary>
        /// Returns the live list, not a copy, so changes made by callers affect this entity.
        /// </summary>
        public List<iComponentData> GetData()
        {
            return componentData;
        }
        

        
        /// <summary>
        /// Finds the first component asset of type TComp in EntityData order, or null when none
        /// matches.
        /// </summary>
        protected TComp GetComponent<TComp>() where TComp : ScriptableObject, iComponent
        {
            return components.Find(t => t is TComp) as TComp;
        }
        
        public TData GetData<TData>() where TData : class, iComponentData
        {
            return componentData.Find(t => t is TData) as TData;
        }

        /// <summary>
        /// IsInstanceOfType also matches subclasses and implementations of _type.
        /// </summary>
        public iComponentData GetData(Type _type)
        {
            return componentData.Find(_type.IsInstanceOfType);
        }
        
        
        /// <summary>
        /// Returns the settings of the first component whose settings are of the requested type
        /// </summary>
        public TSettings GetSettings<TSettings>() where TSettings : class, iComponentSettings
        {
            // Only the first matching component counts, even if later ones also carry settings of
            // that type.
            var settings = componentData.Find(t => t.GetSettings is TSettings);

            return settings != null
                ? settings.GetSettings as TSettings
                : null;
        }
        #endregion
        
    }
}
