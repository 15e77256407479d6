/*
 * Extension shortcuts that evaluate an entity's data against the current player: build time,
 * reward, prices, buy checks, limits and minimum level. Price returns a zero amount of the basic
 * currency for null data. Count counts only placed entities that use this data, not stored ones.
 */
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;

internal static class EntityHelper
{
    public static int BuildTime(this EntityData _data)
    {
        return _data.GetBuildTime(Player.Current);        
    }

    public static int BuildReward(this EntityData _data)
    {
        return _data.GetBuildReward(Player.Current);
    }

    public static Item Price(this EntityData _data)
    {
        if (_data == null) return new Item(ItemDatabase.instance.basicCurrency, 0);
        return _data.GetPrice(Player.Current);
    }

    public static Item SellPrice(this EntityData _data)
    {
        return _data.GetSellPrice(Player.Current);
    }

    public static int Count(this EntityData _data)
    {
        return Player.Current.Entities.GetEntities(_data).Count;
    }

    public static EntityData.CanBuyInfo Buyable(this EntityData _data)
    {
        return _data.CanBuy(Player.Current);
    }

    public static int MaxCount(this EntityData _data)
    {
        return _data.GetMaximum(Player.Current);
    }
    
    public static int MinLevel(this EntityData _data)
    {
        return _data.GetMinLevel();
    }
}
