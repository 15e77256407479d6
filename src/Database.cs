using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Container of database entries (items, entities, quests...) with lookup by id.
/// </summary>
public abstract class Database : ScriptableObject
{
	public List<DatabaseEntry> entries = new List<DatabaseEntry>();

	private readonly Dictionary<int, DatabaseEntry> byId = new Dictionary<int, DatabaseEntry>();
	private int cachedCount = -1;

	/// <summary>
	/// Entry with the given id, or null when there is none.
	/// </summary>
	public virtual DatabaseEntry this[int id]
	{
		get
		{
			if (cachedCount != entries.Count)
			{
				byId.Clear();
				foreach (var entry in entries)
				{
					if (entry != null)
						byId[entry.id] = entry;
				}
				cachedCount = entries.Count;
			}
			DatabaseEntry result;
			return byId.TryGetValue(id, out result) ? result : null;
		}
	}

	public int maxID
	{
		get
		{
			int max = -1;
			foreach (var entry in entries)
			{
				if (entry != null && entry.id > max)
					max = entry.id;
			}
			return max;
		}
	}

	public int count
	{
		get { return entries.Count; }
	}

	public abstract string GetCategory(byte _index);
}
