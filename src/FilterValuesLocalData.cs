/*
 * Local record holding one value per named slot of a FilterValuesGlobalData, kept at runtime in a
 * string-keyed dictionary that Unity does not serialize. Before serialization, Unity's callback
 * splits the dictionary into typed lists plus a Reference table of type, key and list position.
 * After loading, the table is replayed to rebuild the dictionary and then dropped. Both
 * directions, and the bulk get and set methods, need Globals to be a FilterValuesGlobalData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class FilterValuesLocalData : FilterLocalData, ISerializationCallbackReceiver
{
  [SerializeField]
  private List<int> ints;
  [SerializeField]
  private List<string> strings;
  [SerializeField]
  private List<bool> bools;
  [SerializeField]
  private List<float> floats;
  [SerializeField]
  private List<UnityEngine.Object> objects;
  [SerializeField]
  private FilterValuesLocalData.Reference[] refs;
  private Dictionary<string, object> ValuesDict;

  public FilterValuesLocalData()
  {
    this.ValuesDict = new Dictionary<string, object>();
  }

  /// <summary>
  /// An omitted default is default(T). A present key whose value is cast gets default(T) as the
  /// Cast fallback, not _default.
  /// </summary>
  public T GetValue<T>(string _key, [Optional] T _default)
  {
    if (this.ValuesDict.ContainsKey(_key))
      return this.ValuesDict[_key].Cast<T>(default (T));
    return _default;
  }

  public void SetValue<T>(string _key, T _value)
  {
    this.ValuesDict.Replace<string, object>(_key, _value);
  }

  /// <summary>
  /// Produces one entry per slot in schema order, using the slot's Default for names that were
  /// never set.
  /// </summary>
  public List<object> GetValues()
  {
    List<object> objectList = new List<object>();
    FilterValuesGlobalData globals = (FilterValuesGlobalData) this.Globals;
    using (List<FilterValuesGlobalData.ValueSetting>.Enumerator enumerator = globals.ValueNames.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        FilterValuesGlobalData.ValueSetting current = enumerator.Current;
        objectList.Add(this.GetValue<object>(current.Name, current.Default));
      }
    }
    return objectList;
  }

  /// <summary>
  /// Positional counterpart of GetValues: _list[i] goes to the i-th slot, so _list needs at least
  /// as many items as there are slots, and a repeated slot name makes Add throw.
  /// </summary>
  public void SetValues(List<object> _list)
  {
    this.ValuesDict.Clear();
    FilterValuesGlobalData globals = (FilterValuesGlobalData) this.Globals;
    int index = 0;
    using (List<FilterValuesGlobalData.ValueSetting>.Enumerator enumerator = globals.ValueNames.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        FilterValuesGlobalData.ValueSetting current = enumerator.Current;
        this.ValuesDict.Add(current.Name, _list[index++]);
      }
    }
  }

  private IList GetList(FilterValuesGlobalData.ValueType _type)
  {
    IList list = null;
    switch (_type)
    {
      case FilterValuesGlobalData.ValueType.Int:
        list = this.ints;
        break;
      case FilterValuesGlobalData.ValueType.String:
        list = this.strings;
        break;
      case FilterValuesGlobalData.ValueType.Item:
      // The three reference kinds share the objects list, and each Reference entry records which
      // kind its value was.
      case FilterValuesGlobalData.ValueType.Entity:
      case FilterValuesGlobalData.ValueType.Object:
        list = this.objects;
        break;
      case FilterValuesGlobalData.ValueType.Bool:
        list = this.bools;
        break;
      case FilterValuesGlobalData.ValueType.Float:
        list = this.floats;
        break;
    }
    return list;
  }

  private void Serialize()
  {
    (this.ints ?? (this.ints = new List<int>())).Clear();
    (this.strings ?? (this.strings = new List<string>())).Clear();
    (this.objects ?? (this.objects = new List<UnityEngine.Object>())).Clear();
    (this.bools ?? (this.bools = new List<bool>())).Clear();
    (this.floats ?? (this.floats = new List<float>())).Clear();
    FilterValuesGlobalData globals = (FilterValuesGlobalData) this.Globals;
    // The table gets one entry per slot, and slots that are skipped below stay null.
    this.refs = new FilterValuesLocalData.Reference[globals.ValueNames.Count];
    int index = -1;
    using (List<FilterValuesGlobalData.ValueSetting>.Enumerator enumerator = globals.ValueNames.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        FilterValuesGlobalData.ValueSetting current = enumerator.Current;
        ++index;
        object defaultValue = current.Default;
        // Value and default are compared by reference. A missing key returns the very default
        // object passed in and is skipped, while any stored value, even a stored 0, is a different
        // box and gets written.
        object value = this.GetValue<object>(current.Name, defaultValue);
        if (value != defaultValue)
        {
          IList list = this.GetList(current.Type);
          if (list != null)
          {
            // Pos is the value's index in its typed list. For example, slots a:Int, b:String and
            // c:Int holding a=5 and c=7 make the ints list [5, 7], and c's entry gets Pos 1.
            // Reference keeps Pos as a byte.
            this.refs[index] = new FilterValuesLocalData.Reference(current.Type, current.Name, list.Count);
            list.Add(value);
          }
        }
      }
    }
  }

  private void Deserialize()
  {
    // With no table, the current dictionary is left as it is.
    if (this.refs == null || this.refs.Length == 0)
      return;
    this.ValuesDict = new Dictionary<string, object>(this.refs.Length);
    for (int index = this.refs.Length - 1; index >= 0; --index)
    {
      FilterValuesLocalData.Reference reference = this.refs[index];
      // Keyless entries, and positions past the end of their list, are skipped rather than failing
      // the load.
      if (!string.IsNullOrEmpty(reference.Key))
      {
        IList list = this.GetList(reference.Type);
        if (list != null && list.Count > reference.Pos)
          this.ValuesDict.Add(reference.Key, list[reference.Pos]);
      }
    }
    // The table is only a transfer format, so it is released once the dictionary is rebuilt.
    this.refs = null;
  }

  public void OnBeforeSerialize()
  {
    this.Serialize();
  }

  public void OnAfterDeserialize()
  {
    this.Deserialize();
  }

  [Serializable]
  private class Reference
  {
    public FilterValuesGlobalData.ValueType Type;
    public string Key;
    public byte Pos;

    public Reference(FilterValuesGlobalData.ValueType _type, string _key, int _pos)
    {
      this.Type = _type;
      this.Key = _key;
      this.Pos = (byte) _pos;
    }
  }
}
