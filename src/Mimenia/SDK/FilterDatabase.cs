/*
 * Filter selecting a database entry, pairing global database data with the entries each entity
 * picks.
 */
using Mimenia.SDK.Entities;
using UnityEngine;

namespace Mimenia.SDK
{
	public class FilterDatabase : Filter<FilterDatabaseGlobalData, FilterDatabaseLocalData>
	{
		public override string GetFilterName() { return "Database Entry"; }
		public override string GetFilterDescription() { return "Filters by certain entry of database"; }
	}
}
