/*
 * Serializable shop catalogue data: each category has an icon, entity categories and
 * sub-categories whose entetys arrays hold entity ids.
 */
using UnityEngine;
using System;
using Mimenia.SDK.Entities;

[Serializable]
public class ShopSubCategory
{
    public string name;
    public Sprite icon;
    [Id(typeof(EntityDatabase))]
    public int[] entetys;
}
[Serializable]
public class ShopCategory
{
    [HideInInspector]
    public string name;
    public Sprite icon;
    public EntityCategory[] Category;
    public ShopSubCategory[] SubCategories;
}
