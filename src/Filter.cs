using System.Collections.Generic;
using UnityEngine;

public abstract class Filter<TGlobal, TLocal> : FilterBase where TGlobal : FilterGlobalData where TLocal : FilterLocalData
{
  [SerializeField]
  private List<TGlobal> globals = new List<TGlobal>();
  [SerializeField]
  private List<TLocal> locals = new List<TLocal>();

  public static TLocal GetLocals(DatabaseEntry _data)
  {
    ComponentFilterSettings settings = _data.GetSettings<ComponentFilterSettings>();
    if ((Object) settings == (Object) null)
      return (TLocal) null;
    return settings.GetValue<TLocal>();
  }

  public static TGlobal GetGlobals(DatabaseEntry _data)
  {
    ComponentFilterSettings settings = _data.GetSettings<ComponentFilterSettings>();
    if ((Object) settings == (Object) null)
      return (TGlobal) null;
    return settings.GetGlobal<TGlobal>();
  }

  private TGlobal CreateGlobal()
  {
    if (typeof (TGlobal) == typeof (FilterGlobalData))
      return (TGlobal) null;
    TGlobal instance = ScriptableObject.CreateInstance<TGlobal>();
    if ((Object) instance == (Object) null)
    {
      Debug.LogError((object) "Unable to create global filter data");
      return (TGlobal) null;
    }
    Debug.Log((object) "New global filter data");
    instance.name = "FGData_" + typeof (TGlobal).Name;
    instance.hideFlags = HideFlags.HideInHierarchy;
    EditorTools.AddObjectToAsset((ScriptableObject) instance, (ScriptableObject) this);
    this.globals.Add(instance);
    instance.Init((FilterBase) this);
    return instance;
  }

  private TLocal CreateLocal()
  {
    TLocal instance = ScriptableObject.CreateInstance<TLocal>();
    if ((Object) instance == (Object) null)
    {
      Debug.LogError((object) "Unable to create local filter data");
      return (TLocal) null;
    }
    Debug.Log((object) "New local filter data");
    instance.name = "FLData_" + typeof (TLocal).Name;
    instance.hideFlags = HideFlags.HideInHierarchy;
    EditorTools.AddObjectToAsset((ScriptableObject) instance, (ScriptableObject) this);
    this.locals.Add(instance);
    instance.Init((FilterBase) this);
    return instance;
  }

  private void DestroyGlobal(TGlobal _data)
  {
    this.globals.Remove(_data);
    UnityEngine.Object.DestroyImmediate((UnityEngine.Object) _data, true);
    Debug.Log((object) "Destroying global filter data");
  }

  private void DestroyLocal(TLocal _data)
  {
    this.locals.Remove(_data);
    UnityEngine.Object.DestroyImmediate((UnityEngine.Object) _data, true);
    Debug.Log((object) "Destroying local filter data");
  }

  public void Destroy()
  {
    UnityEngine.Object.DestroyImmediate((UnityEngine.Object) this, true);
    Debug.Log((object) "Destroying filter");
  }

  private void OnDestroy()
  {
    while (this.globals.Count > 0)
      this.DestroyGlobal(this.globals[0]);
    while (this.locals.Count > 0)
      this.DestroyLocal(this.locals[0]);
  }

  public override void Destroy(ScriptableObject _object)
  {
    if ((UnityEngine.Object) _object == (UnityEngine.Object) null)
      return;
    if (_object is TGlobal)
      this.DestroyGlobal((TGlobal) _object);
    else if (_object is TLocal)
    {
      this.DestroyLocal((TLocal) _object);
    }
    else
    {
      UnityEngine.Object.DestroyImmediate((UnityEngine.Object) _object, true);
      Debug.LogError((object) "Trying to delete unknown filter data.");
    }
  }
}
