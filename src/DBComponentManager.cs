using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

/// <summary>
/// Storage of components
/// </summary>
public class DBComponentManager : ScriptableObject
{
    [Serializable]
    public class ComponentLink
    {
        [SerializeField]
        private Type componentType;
        public ScriptableObject Component;

        public ComponentLink(ScriptableObject _owner, Type _componentType)
        {
            ComponentType = _componentType;
            Component = CreateInstance(_componentType);

            Component.hideFlags = HideFlags.HideInHierarchy;
            var comp = (iComponent)Component;
            Component.name = comp.NameShort();

            Component.SetDirtySafe();

            Debug.Log("Component " + comp.NameFull() + " created.");

            EditorTools.AddObjectToAsset(Component, _owner);

            comp.OnCreate();
        }

        public Type ComponentType {
            get {
                if (componentType == null)
                    componentType = Component.GetType();
                return componentType;
            } 
            set { componentType = value; }
        }

        public void Destroy()
        {
            Debug.Log("Component " + ((iComponent)Component).NameFull() + " destroyed.");
            UnityEngine.Object.DestroyImmediate(Component, true);

        }
    }

    [SerializeField]
    private List<ComponentLink> _components = new List<ComponentLink>();
    
    private DBComponentManager() { }

    /// <summary>
    /// Create asset and embed it to provided object
    /// </summary>
    /// <param name="_db">Storage for contents</param>
    /// <returns>Created asset</returns>
    public static DBComponentManager Create(Database _db)
    {
        DBComponentManager manager = CreateInstance<DBComponentManager>();

        manager.name = "components";
        manager.hideFlags = HideFlags.HideInHierarchy;

        EditorTools.AddObjectToAsset(manager, _db);

        return manager;
    }

    /// <summary>
    /// Creates component of specified type and add it as part of database.
    /// Do nothing if there do not component of provided type
    /// </summary>
    /// <param name="_type">Type of component</param>
    /// <returns>Created component</returns>
    public iComponent AddComponent(Type _type)
    {
        if (_GetComponent(_type) != null)
        {
            Debug.LogWarning("Component " + _GetComponent(_type).ComponentType.Name + " do already exist.");
            return _GetComponent(_type).Component as iComponent;
        }

        ComponentLink comp = new ComponentLink(this, _type);

        _components.Add(comp);
        this.SetDirtySafe();
        return comp.Component as iComponent;
    }

    /// <summary>
    /// Removes component from database and from all its depended entities
    /// </summary>
    /// <typeparam name="TComp">Type of component</typeparam>
    public void RemoveComponent<TComp>() where TComp : iComponent
    {
        RemoveComponent(_GetComponent<TComp>());
    }

    /// <summary>
    /// Removes component from database and from all its depended entities
    /// </summary>
    /// <param name="_component">Component itself</param>
    public void RemoveComponent(iComponent _component)
    {
        RemoveComponent(_GetComponent(_component));
    }

    public void RemoveComponent(ComponentLink _component)
    {
        if (_component == null)
            return;

        _component.Destroy();
        _components.Remove(_component);
        
        this.SetDirtySafe();
    }

    private ComponentLink _GetComponent(iComponent _component)
    {
        return _components.Find(t => (iComponent) t.Component == _component);
    }
    private ComponentLink _GetComponent(Type _componentType)
    {
        return _components.Find(t => t.ComponentType == _componentType);
    }
    private ComponentLink _GetComponent<TComp>() where TComp : iComponent
    {

        return _components.Find(t => t.Component.GetType() == typeof(TComp));
    }

    public void CheckSelector(List<ScriptableObject> _selected)
    {
        for (int i = 0; i < _selected.Count; i++)
        {
            ScriptableObject comp = _selected[i];
            if (_components.Find(t => t.Component == comp) == null || comp == null)
                _selected.RemoveAt(i--);
        }
    }

    public List<iComponent> GetComponents()
    {
        List<iComponent> result = new List<iComponent>();

        foreach (ComponentLink comp in _components)
            result.Add(comp.Component as iComponent);

        return result;
    }

    /// <summary>
    /// Returns component of specified type if it is exists
    /// </summary>
    /// <typeparam name="TComp">Type of component</typeparam>
    /// <returns>Carried component</returns>
    public TComp GetComponent<TComp>() where TComp : ScriptableObject, iComponent
    {
        ComponentLink comp = _GetComponent<TComp>();
        return comp != null ? (TComp) comp.Component : default(TComp);
    }

    /// <summary>
    /// Trys to return specified component. If there are no component with specified type create one and returns its
    /// </summary>
    /// <param name="_type">Type if component</param>
    /// <returns>Carried or created component</returns>
    public iComponent RequestComponent(Type _type)
    {
        ComponentLink comp = _GetComponent(_type);
        if (comp == null)
            return AddComponent(_type);

        return comp.Component as iComponent;
    }
}
