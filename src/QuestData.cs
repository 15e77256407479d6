/*
 * Database entry for one quest. It holds its category, localized title and description, start
 * requirements (player level and earlier quests) and reward items. It also references the scene
 * object and the QuestActionsOrder that hold its stages, and its stage list is the order's Acts.
 */
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Serialization.Editor;
using UnityEngine;


/// <summary>
/// Квест. Содержит квестполсы
/// </summary>
[ExecuteInEditMode]
public class QuestData : DatabaseEntry
{
    public QuestCategory Category;

    public StringLocale Title;

    public StringLocale Description;

    [Tooltip("Иконка моба, дающего квест")]
    public Sprite GiverImage;

    [Tooltip("Уровень игрока с которого данный квест может быть запущен")]
    public int Level = 1;

    [Tooltip("Список квестов, необходимых для завершения прежде чем данный квест может быть запущен")]
    public QuestData[] RequiredQuests = new QuestData[0];

    /// <summary>
    /// Награда за выполнение квеста
    /// </summary>
    [Tooltip("Награда за выполнение квеста")]
    public Item[] Reward = new Item[0];

    [Tooltip("Использовать ли отложенный запуск для квеста.")]
    public bool UsePending = true;

    public int Type;

    [SerializeField]
    private GameObject holder;
    [SerializeField]
    private QuestActionsOrder order;

    public GameObject Holder
    {
        get { return holder; }
    }

    public QuestActionsOrder Order
    {
        get { return order; }
    }

    /// <summary>
    /// Requires the order to be assigned.
    /// </summary>
    public List<QuestActions> Stages
    {
        get { return Order.Acts; }
    }

    public QuestActions GetStage(int _position)
    {
        return Stages.Get(_position, null);
    }

    /// <summary>
    /// The order argument is ignored; the localized title is converted to a string.
    /// </summary>
    public string GetTitle(QuestActionsOrder _order)
    {
        return Title;
    }

    public string GetDescription(QuestActionsOrder _order)
    {
        return Description;
    }

    public override List<ScriptableObject> ComponentList()
    {
        return null;
    }

    public override string GetCategoryKey()
    {
        return Category.ToString();
    }

    /// <summary>
    /// The byte is cast straight to QuestCategory, matching the name QuestDatabase.GetCategory
    /// gives for the same index.
    /// </summary>
    public override void SetCategory(byte _categoryID)
    {
        Category = (QuestCategory)_categoryID;
    }
}
