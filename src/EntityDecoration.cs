/*
 * Reads a decoration's coin and goods bonuses from its filter values, stored as whole percents: a
 * "coins" value of 15 gives CoinBonus 0.15, and a missing key gives 0.
 */
using UnityEngine;

public class EntityDecoration : Mimenia.SDK.Entities.EntityBase
{
    public float CoinBonus { get; private set; }
    public float GoodsBonus { get; private set; }

    protected override void Init()
    {
        base.Init();

        var filter = Filter<FilterValuesGlobalData, FilterValuesLocalData>.GetLocals(EntityData);
        CoinBonus = filter.GetValue<short>("coins", 0) / 100f;
        GoodsBonus = filter.GetValue<short>("goods", 0) / 100f;
    }
}
