/*
 * Drives a car entity whose map role and view follow its state. MOVE makes it a free walker with
 * its TownUnit enabled. Other states make it a normal map object and trigger a broken, repair or
 * ready appearance. The TownUnit reference exists only while the view is enabled, so the facing
 * flag IsReversed is copied from the view on disable and on save, and pushed back into the view on
 * enable. On load it is read from the "r" key.
 */
using UnityEngine;

public class EntityCadillac : Mimenia.SDK.Entities.EntityBase
{
    Mimenia.SDK.Entities.ComponentMapObjectData map;
    TownUnit unit;
    /// <summary>
    /// Facing kept while no view exists; while a view is enabled, its appearance holds the live
    /// value.
    /// </summary>
    bool IsReversed;

    protected override void Init()
    {
        map = GetData<Mimenia.SDK.Entities.ComponentMapObjectData>();
        map.IsDraggable = false;

        CurrentEntityState = Mimenia.SDK.Entities.EntityState.MOVE;
    }

    protected override Mimenia.SDK.Entities.EntityState OnStateChanged(Mimenia.SDK.Entities.EntityState _newState)
    {
        // The previous type is kept so the map object is reapplied only when the type actually
        // changes and a view is present.
        var type = map.ObjectType;
        map.ObjectType = (_newState == Mimenia.SDK.Entities.EntityState.MOVE) ? MapObject.Type.FreeWalker : MapObject.Type.Normal;

        if (type != map.ObjectType && ViewObject != null)
            map.mapObject.ApplyToMap();

        if (unit != null)
        {
            unit.enabled = _newState == Mimenia.SDK.Entities.EntityState.MOVE;

            switch (_newState)
            {
                case Mimenia.SDK.Entities.EntityState.BROKEN:
                    // Yields "broken_1" when entering BROKEN from a different current state, and
                    // "broken_2" when _newState already equals CurrentEntityState.
                    unit.appearance.TriggerState("broken_" + (_newState != CurrentEntityState ? "1" : "2"));
                    break;

                case Mimenia.SDK.Entities.EntityState.UPGRADE:
                    unit.appearance.TriggerState("repair");
                    break;

                case Mimenia.SDK.Entities.EntityState.IDLE:
                    unit.appearance.TriggerState("ready");
                    break;

                case Mimenia.SDK.Entities.EntityState.MOVE:

                    break;
            }
        }

        return _newState;
    }

    protected override void OnViewEnable()
    {
        base.OnViewEnable();

        unit = ViewObject.GetComponent<TownUnit>();
        unit.appearance.Reverted = IsReversed;
        unit.appearance.PlayAppearance();
    }

    protected override void OnViewDisable()
    {
        base.OnViewDisable();

        if (unit != null)
        {
            IsReversed = unit.appearance.Reverted;
        }

        unit = null;
    }

    public override Prime31.JsonObject Serialize()
    {
        var result = base.Serialize();

        if (unit != null)
        {
            IsReversed = unit.appearance.Reverted;
        }

        // Stored as 1 or 0; Deserialize treats any non-zero value as reversed and a missing key as
        // not reversed.
        result["r"] = IsReversed ? 1 : 0;

        return result;
    }

    public override void Deserialize(Prime31.JsonObject _data)
    {
        base.Deserialize(_data);

        IsReversed = Mimenia.SDK.JSONHelper.Get<int>(_data, "r", 0) != 0;
    }
}
