/*
 * Global filter data naming a database, reporting that database's runtime type or null.
 */
using UnityEngine;

public class FilterDatabaseGlobalData : FilterGlobalData
{
	public Database Database;

	public System.Type GetDatabaseType()
	{
		return Database == null ? null : Database.GetType();
	}
}
