using System;
using System.Collections.Generic;
using Mimenia.SDK.Quests;

/// <summary>
/// Database of quest generators and the generation settings of each quest type.
/// </summary>
public class GeneratorDatabase : Database
{
	[Serializable]
	public class CategorySettings
	{
		public QuestType category;
		public byte minElements = 1;
		public int maxElements = 3;
		public QuestTaskType taskType;
		public int bonusProb;
		public QuestKindPickMode PickMode;
		public QuestRewardVisibility showSpecReward;
		public int minRequestCount = 1;
		public int maxRequestCount = 5;
		public float MoneyKoef = 1f;
		public float ExpKoef = 1f;
	}

	public List<CategorySettings> categorySettings = new List<CategorySettings>();

	public static GeneratorDatabase instance
	{
		get { return DataManager.generators; }
	}

	public new GeneratorData this[int id]
	{
		get { return (GeneratorData)base[id]; }
	}

	public List<DatabaseEntry> GetByCategory(QuestType _category)
	{
		return entries.FindAll(e => ((GeneratorData)e).Category == _category);
	}

	/// <summary>
	/// Settings of the quest type, or default settings when the database has none for it.
	/// </summary>
	public CategorySettings GetSettings(QuestType _category)
	{
		return categorySettings.Find(e => e.category == _category) ?? new CategorySettings { category = _category };
	}

	public override string GetCategory(byte _index)
	{
		return ((QuestType)_index).ToString();
	}
}
