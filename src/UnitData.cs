/*
 * Unit entry with an appearance transform and per-level data, reporting no components and one
 * fixed category key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitData : DatabaseEntry
{
	public Transform appearance;
	public List<UnitLevelData> levels = new List<UnitLevelData>();

	public override List<ScriptableObject> ComponentList()
	{
		return null;
	}

	public override string GetCategoryKey()
	{
		return "none";
	}

	public override void SetCategory(Byte _categoryID)
	{
	}
}
