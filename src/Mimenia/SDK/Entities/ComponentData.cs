/*
 * Holds per-entity runtime state for a component by linking one EntityBase to the shared component
 * and to the settings its EntityData keeps for that component. Init wires these links and
 * subscribes to the component, and Destroy undoes that. When a view appears, OnViewEnable records
 * it and adds any Unity components named by RequireComponent attributes that the view hierarchy
 * lacks. Subclasses hook in through empty virtual methods for setup, teardown, updates, state
 * changes, editor GUI and JSON.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Candlelight;
using Prime31;
using UnityEngine;
using JsonObject = Prime31.JsonObject;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Provide a references to data and settings in short format
    /// </summary>
    /// <typeparam name="TComponent">Type of component</typeparam>
    /// <typeparam name="TSettings">Type of component settings</typeparam>
    [Serializable]
    public class ComponentDataBase<TComponent, TSettings> : ISerializable<JsonObject>, iComponentData where TComponent : iComponent where TSettings : ComponentSettingsBase
    {
        
        [SerializeField]
        private EntityBase entity;
        [SerializeField]
        private TComponent owner;
        [SerializeField]
        private TSettings settings;

        public EntityBase Entity { get { return entity; } }
        public TComponent Owner { get { return owner; } }
        public iComponent GetOwner { get { return owner; } }
        public TSettings Settings { get { return settings; } }

        public iComponentSettings GetSettings { get { return settings; } }

        public void Init(EntityBase _entity, iComponent _component)
        {
            entity = _entity;
            owner = (TComponent)_component;
            // The cast throws if the EntityData returns settings of another type; subscription and
            // OnInit come after all three fields are set, so OnInit can read them.
            settings = (TSettings) _entity.EntityData.GetSettings(_component);
            Owner.Subscribe(this);
            OnInit();
        }

        public void Destroy()
        {
            // OnDestroy runs while still subscribed, so an override can still use Owner before the
            // link is dropped.
            OnDestroy();
            Owner.Unsubscribe(this);
        }

        protected EntityView View;

        private static List<Type> RequiredComponents = null;

        private List<Type> GetRequirements()
        {
            Type compType = GetType();
            // Passing true also reads attributes from base classes. Each attribute names up to
            // three types, and empty slots are null and skipped, so
            // [RequireComponent(typeof(Animator))] yields one type.
            var comRequires = compType.GetCustomAttributes<RequireComponent>(true);
            List<Type> outp = new List<Type>();
            foreach (var comReq in comRequires)
            {

                var types = new[] { comReq.m_Type0, comReq.m_Type1, comReq.m_Type2 };
                foreach (var type in types)
                {
                    if (type != null)
                        outp.Add(type);
                }
            }
            return outp;
        }



        private void ApplyComponents()
        {
            // The list is built on first use and kept in a static field, so later views reuse it
            // without reflection.
            if (RequiredComponents == null)
                RequiredComponents = GetRequirements();
            foreach (var requiredComponent in RequiredComponents)
            {
                // The search covers the whole view object hierarchy, including inactive children,
                // but a missing component is added to the View's own GameObject.
                var comps = Entity.ViewObject.GetComponentsInChildren(requiredComponent, true);

                if (comps.Length == 0)
                    View.gameObject.AddComponent(requiredComponent);
            }
        }

        public TComp GetComponent<TComp>() where TComp : class
        {
            if (View == null)
                return null;
            return View.gameObject.GetComponentInChildren<TComp>(true);
        }

        protected virtual void OnInit() { }
        protected virtual void OnDestroy() { }
        public virtual void UpdateFrame() { }
        public virtual void UpdateSecond(float _delta) { }

        public virtual void OnViewEnable(EntityView _viewObject)
        {
            // View must be set before ApplyComponents, which adds components to View.gameObject.
            View = _viewObject;
            ApplyComponents();
        }

        public virtual void OnViewDisable()
        {
            View = null;
        }

        public virtual void OnEditorGUI() { }

        public virtual void OnStateChanged(byte _stateIndex) { }

        public virtual JsonObject Serialize()
        {
            return null;
        }

        public virtual void Deserialize(JsonObject _data)
        {
            
        }

        /// <summary>
        /// Gets name of entity without loading settings
        /// </summary>
        public string NameShort()
        {
            return Owner.NameShort();
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = false)]
    class ComponentUpdate : Attribute
    {
        public UpdateEvent events;

        public ComponentUpdate(UpdateEvent _events)
        {
            events = _events;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    class SettingCategoryGlobal : Attribute
    {
    }
}
