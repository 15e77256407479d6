/*
 * Global schema for value filters: an ordered list of named slots, each with a type that fixes its
 * default value and its runtime type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FilterValuesGlobalData : FilterGlobalData
{
  /// <summary>
  /// Order matters here, because FilterValuesLocalData maps positional value lists onto these
  /// entries in this order.
  /// </summary>
  public List<FilterValuesGlobalData.ValueSetting> ValueNames = new List<FilterValuesGlobalData.ValueSetting>();

  [Serializable]
  public class ValueSetting
  {
    public string Name;
    [SerializeField]
    private FilterValuesGlobalData.ValueType type;

    public ValueSetting()
    {
      this.Name = string.Empty;
      this.Type = FilterValuesGlobalData.ValueType.Int;
    }

    public FilterValuesGlobalData.ValueType Type
    {
      get
      {
        return this.type;
      }
      set
      {
        this.type = value;
      }
    }

    /// <summary>
    /// Value used when a local record holds nothing under this name; String, Item, Entity and
    /// Object all give null. Each call boxes a new object for Int, Bool and Float.
    /// </summary>
    public object Default
    {
      get
      {
        switch (this.Type)
        {
          case FilterValuesGlobalData.ValueType.Int:
            return 0;
          case FilterValuesGlobalData.ValueType.String:
            return null;
          case FilterValuesGlobalData.ValueType.Bool:
            return false;
          case FilterValuesGlobalData.ValueType.Float:
            return 0.0f;
          default:
            return null;
        }
      }
    }

    /// <summary>
    /// Item and Entity map to ItemData and EntityData, and Object maps to UnityEngine.Object; an
    /// unlisted enum value gives null.
    /// </summary>
    public Type CastType
    {
      get
      {
        switch (this.Type)
        {
          case FilterValuesGlobalData.ValueType.Int:
            return typeof (int);
          case FilterValuesGlobalData.ValueType.String:
            return typeof (string);
          case FilterValuesGlobalData.ValueType.Item:
            return typeof (ItemData);
          case FilterValuesGlobalData.ValueType.Entity:
            return typeof (EntityData);
          case FilterValuesGlobalData.ValueType.Bool:
            return typeof (bool);
          case FilterValuesGlobalData.ValueType.Float:
            return typeof (float);
          case FilterValuesGlobalData.ValueType.Object:
            return typeof (UnityEngine.Object);
          default:
            return null;
        }
      }
    }
  }

  /// <summary>
  /// Stored values of Item, Entity and Object all share one list in FilterValuesLocalData.
  /// </summary>
  public enum ValueType
  {
    Int,
    String,
    Item,
    Entity,
    Bool,
    Float,
    Object,
  }
}
