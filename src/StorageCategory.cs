/*
 * Serializable configuration for storage tabs. A category names the entity and item categories it
 * covers, and its subcategories list entity and item ids, which the Id attributes mark as keys
 * into EntityDatabase and ItemDatabase.
 */
using System;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using static Mimenia.SDK.Player;
using UnityEngine;

[Serializable]
public class StorageSubCategory
{
    public string name;
    public Sprite icon;
    [Id(typeof(EntityDatabase))]
    public int[] entetys;
    [Id(typeof(ItemDatabase))]
    public int[] items;
}

[Serializable]
public class StorageCategories
{
    public string name;
    public Sprite icon;
    public EntityCategory[] EntityCategory;
    public ItemCategory[] ItemCategory;
    [HideInInspector]
    public StorageSubCategory[] SubCategories;
}
