/*
 * Per-entity filter data listing the chosen database entries; Entry is the first of them, or null
 * when the list is empty.
 */
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

public class FilterDatabaseLocalData : FilterLocalData
{
	public List<DatabaseEntry> entries = new List<DatabaseEntry>();

	public DatabaseEntry Entry { get { return entries.Count > 0 ? entries[0] : null; } }

	public void Init(Database _db)
	{
		entries.Clear();
	}
}
