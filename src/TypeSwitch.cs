using System;
using UnityEngine;

/// <summary>
/// Marks a field whose meaning depends on an entry of the given database.
/// </summary>
public class TypeSwitch : PropertyAttribute
{
	public readonly Type Database;

	public TypeSwitch(Type _database)
	{
		Database = _database;
	}
}
