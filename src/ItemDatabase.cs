/*
 * Item catalogue built on the generic Database. It holds the items used as basic, bank and
 * secondary currency and as experience, filters entries by ItemCategory, and finds items by tag.
 * The string tag lookup turns a tag's position in the global instance's Tags array into a single
 * bit. It then calls the mask lookup, which scans all entries once per mask and caches the list it
 * builds. Static access goes through DataManager.items.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Serialization.Editor;
using UnityEngine;

[ExecuteInEditMode]
public class ItemDatabase : Database
{
    public ItemData basicCurrency;
    public ItemData bankCurrency;
    public ItemData exp;
    public ItemData secondaryCurrency;

    public int maxComponents;
    public string[] Tags = new string[1];
    public List<CategorySettings> categorySettings = new List<CategorySettings>();
    private List<ItemData> emptyResult = new List<ItemData>(0);

    private readonly Dictionary<int, List<ItemData>> tag2Items = new Dictionary<int, List<ItemData>>();

    /// <summary>
    /// Id of the basic currency item, or -1 when none is assigned. The private setter maps an id
    /// back to an ItemData through the indexer below.
    /// </summary>
    public int basicCurrencyId
    {
        get
        {
            return basicCurrency != null ? basicCurrency.id : -1;
        }
        private set
        {
            basicCurrency = this[value];
        }
    }

    public int bankCurrencyId
    {
        get
        {
            return bankCurrency != null ? bankCurrency.id : -1;
        }
        private set
        {
            bankCurrency = this[value];
        }
    }

    public int expId
    {
        get
        {
            return exp != null ? exp.id : -1;
        }
        private set
        {
            exp = this[value];
        }
    }

    /// <summary>
    /// Inverse of the bank currency's basic price: a price of 4 gives 0.25. The bank currency must
    /// be assigned.
    /// </summary>
    public float SoftToHard
    {
        get
        {
            return 1.0f / bankCurrency.BasicPrice;
        }
    }

    public int HardToSoft
    {
        get
        {
            return bankCurrency.BasicPrice;
        }
    }

    public new ItemData this[int id]
    {
        get
        {
            return (ItemData)base[id];
        }
    }

    public List<DatabaseEntry> getByCategory(ItemCategory cat)
    {
        return entries.FindAll(e => ((e as ItemData)).Category == cat);
    }

    public List<DatabaseEntry> getByCategory(List<ItemCategory> cat)
    {
        return entries.FindAll(e => cat.Contains(((e as ItemData)).Category));
    }

    /// <summary>
    /// Returns the items whose TagMask has every bit of the mask set. For example, mask 6 matches
    /// an item with mask 7 but not one with mask 2. The list is cached per mask, so repeated calls
    /// return the same list instance.
    /// </summary>
    public List<ItemData> GetByTag(int _tagMask)
    {
        // Zero and negative masks all get one shared empty list, with no allocation.
        if (_tagMask <= 0)
            return emptyResult;

        List<ItemData> result;
        if (tag2Items.TryGetValue(_tagMask, out result))
            return result;

        result = new List<ItemData>();

        foreach (ItemData item in entries)
        {
            if ((item.TagMask & _tagMask) == _tagMask)
                result.Add(item);
        }

        tag2Items.Add(_tagMask, result);

        return result;
    }

    public List<ItemData> GetByTag(string _tag)
    {
        if (_tag == null)
            return emptyResult;

        // A tag at index 2 of the global instance's Tags gives mask 4. The Tags of this object are
        // not the ones consulted.
        int bit = 1 << instance.Tags.IndexOf(_tag);
        return GetByTag(bit);
    }


    [Serializable]

    public class CategorySettings
    {
        public ItemCategory category;

        public bool craftProduct;
        public bool craftComponent;
    }



    public static ItemDatabase instance
    {
        get
        {
            return DataManager.items;
        }
    }

    public override string GetCategory(byte _index)
    {
        return ((ItemCategory)_index).ToString();
    }
}
