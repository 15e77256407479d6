/*
 * Base data record tied to an owning filter; Destroy needs Init to have set Owner, because it
 * calls straight into it.
 */
using UnityEngine;

public class FilterData : ScriptableObject
{
  public FilterBase Owner;
  public bool IsNew;

  public FilterData()
  {
    this.IsNew = true;
  }

  public virtual void Init(FilterBase _owner)
  {
    this.Owner = _owner;
  }

  public virtual void Destroy()
  {
    this.Owner.Destroy(this);
  }
}
