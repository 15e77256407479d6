using System;
using UnityEngine;

/// <summary>
/// Marks an int field (or list of ints) as an id into the given database.
/// </summary>
public class IdAttribute : PropertyAttribute
{
	public readonly Type Database;

	public IdAttribute(Type _database)
	{
		Database = _database;
	}
}
