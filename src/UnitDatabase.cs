/*
 * Unit table reached through DataManager.units; the indexer searches entries by id and returns
 * null if absent or not a UnitData.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine;

	[System.Serializable]
	public class UnitLevelData{
		public List<Stat> stats = new List<Stat>();
	}

	public class UnitDatabase : Database
	{
		public UnitData this[Int32 id]
		{
			get { return entries.Find(e => e.id == id) as UnitData; }
		}
		
		public static UnitDatabase instance
		{
			get
			{
				return DataManager.units;
			}
		}
		
		public override string GetCategory(Byte _index)
		{
			return "Main";
		}
}
