/*
 * Filter over a field of a Unity object type, pairing field-name global data with a local record
 * that holds the target.
 */
using UnityEngine;

public abstract class FilterSerialized<TClass, TLocal> : Filter<FilterSerializedGlobalData, TLocal> where TClass : Object where TLocal : FilterSerializedLocalData<TClass>
{
}
