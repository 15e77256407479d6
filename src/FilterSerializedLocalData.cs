/*
 * Local record binding a target object whose field, named in the global record, is read lazily
 * through reflection.
 */
using Candlelight;
using System.Reflection;
using UnityEngine;

public class FilterSerializedLocalData<TClass> : FilterLocalData where TClass : Object
{
  [SerializeField]
  public TClass Target;
  [SerializeField]
  private object value;

  public object Value
  {
    get
    {
      // The read result is cached: a non-null value is returned as it is on later calls, while
      // null is looked up again. Globals must be a FilterSerializedGlobalData, or the cast throws.
      if (this.value == null)
      {
        if (this.Globals == null)
          return null;
        string fieldName = ((FilterSerializedGlobalData) this.Globals).FieldName;
        this.value = ObjectX.GetFieldValue<object>(this.Target, fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
      }
      return this.value;
    }
  }
}
