/*
 * Quest catalogue built on the generic Database. It offers indexed access cast to QuestData,
 * filtering by QuestCategory and a static instance.
 */
using System.Collections.Generic;
using UnityEngine;

#region

using Mimenia.SDK.Serialization.Editor;

#endregion

/// <summary>
/// База представляет собой список квестов.
/// </summary>
[ExecuteInEditMode]
public class QuestDatabase : Database
{
    private static QuestDatabase instance;

    /// <summary>
    /// The first QuestDatabase constructed becomes the static instance; later ones leave it
    /// unchanged.
    /// </summary>
    public QuestDatabase()
    {
        if (instance == null)
            instance = this;
    }
    public new QuestData this[int id]
    {
        get
        {
            return (QuestData)base[id];
        }
    }

    
    #region static methods

    //instance for static access
    public static QuestDatabase Instance
    {
        get
        {
            // With no instance yet, DataManager.quests is used and kept for later calls.
            if (instance == null)
            {
                instance = DataManager.quests;
            }
            return instance;
        }
    }
    #endregion static methods


    /// <summary>
    /// Linear scan of all entries that returns a new list on each call.
    /// </summary>
    public List<QuestData> GetByCategory(QuestCategory _cat)
    {
        var result = new List<QuestData>(10);
        foreach (QuestData quest in entries)
        {
            if (quest.Category == _cat)
                result.Add(quest);
        }
        return result;
    }

    public override string GetCategory(byte _index)
    {
        return ((QuestCategory)(_index)).ToString();
    }
}
