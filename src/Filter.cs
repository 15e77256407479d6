/*
 * Generic filter asset that owns its data objects: global and local records of the two parameter
 * types are created as hidden ScriptableObjects, attached to this filter through
 * EditorTools.AddObjectToAsset, kept in serialized lists and pointed back here with Init. Removal
 * goes through the typed destroy helpers so the lists and the objects stay in step. Destroying the
 * filter itself empties both lists in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Filter<TGlobal, TLocal> : FilterBase where TGlobal : FilterGlobalData where TLocal : FilterLocalData
{
  [SerializeField]
  private List<TGlobal> globals = new List<TGlobal>();
  [SerializeField]
  private List<TLocal> locals = new List<TLocal>();

  /// <summary>
  /// Static lookup that needs no filter instance; it returns null when the entry has no
  /// ComponentFilterSettings.
  /// </summary>
  public static TLocal GetLocals(DatabaseEntry _data)
  {
    ComponentFilterSettings settings = _data.GetSettings<ComponentFilterSettings>();
    if (settings == null)
      return null;
    return settings.GetValue<TLocal>();
  }

  public static TGlobal GetGlobals(DatabaseEntry _data)
  {
    ComponentFilterSettings settings = _data.GetSettings<ComponentFilterSettings>();
    if (settings == null)
      return null;
    return settings.GetGlobal<TGlobal>();
  }

  private TGlobal CreateGlobal()
  {
    // Filters whose global type is the bare FilterGlobalData have no global fields, so no object
    // is made for them and null comes back.
    if (typeof (TGlobal) == typeof (FilterGlobalData))
      return null;
    TGlobal instance = ScriptableObject.CreateInstance<TGlobal>();
    if ((Object) instance == (Object) null)
    {
      Debug.LogError("Unable to create global filter data");
      return null;
    }
    Debug.Log("New global filter data");
    instance.name = "FGData_" + typeof (TGlobal).Name;
    instance.hideFlags = HideFlags.HideInHierarchy;
    EditorTools.AddObjectToAsset(instance, this);
    this.globals.Add(instance);
    instance.Init(this);
    return instance;
  }

  private TLocal CreateLocal()
  {
    TLocal instance = ScriptableObject.CreateInstance<TLocal>();
    if ((Object) instance == (Object) null)
    {
      Debug.LogError("Unable to create local filter data");
      return null;
    }
    Debug.Log("New local filter data");
    instance.name = "FLData_" + typeof (TLocal).Name;
    instance.hideFlags = HideFlags.HideInHierarchy;
    EditorTools.AddObjectToAsset(instance, this);
    this.locals.Add(instance);
    instance.Init(this);
    return instance;
  }

  private void DestroyGlobal(TGlobal _data)
  {
    this.globals.Remove(_data);
    // The true argument lets Unity destroy the object even when it is stored as an asset.
    UnityEngine.Object.DestroyImmediate(_data, true);
    Debug.Log("Destroying global filter data");
  }

  private void DestroyLocal(TLocal _data)
  {
    this.locals.Remove(_data);
    UnityEngine.Object.DestroyImmediate(_data, true);
    Debug.Log("Destroying local filter data");
  }

  public void Destroy()
  {
    UnityEngine.Object.DestroyImmediate(this, true);
    Debug.Log("Destroying filter");
  }

  private void OnDestroy()
  {
    // Each pass removes index 0 through DestroyGlobal, so the loop ends only because that helper
    // shrinks the list.
    while (this.globals.Count > 0)
      this.DestroyGlobal(this.globals[0]);
    while (this.locals.Count > 0)
      this.DestroyLocal(this.locals[0]);
  }

  public override void Destroy(ScriptableObject _object)
  {
    if (_object == null)
      return;
    // The global type is tested first. An object that matches neither type is still destroyed and
    // then reported as an error.
    if (_object is TGlobal)
      this.DestroyGlobal((TGlobal) _object);
    else if (_object is TLocal)
    {
      this.DestroyLocal((TLocal) _object);
    }
    else
    {
      UnityEngine.Object.DestroyImmediate(_object, true);
      Debug.LogError("Trying to delete unknown filter data.");
    }
  }
}
