/*
 * Non-generic filter root, so data objects can ask their owner to destroy them without knowing its
 * type parameters.
 */
using UnityEngine;

public abstract class FilterBase : ScriptableObject
{
  public abstract string GetFilterName();

  public abstract string GetFilterDescription();

  public abstract void Destroy(ScriptableObject _object);
}
