using System;
using UnityEngine;

/// <summary>
/// Limits a TypeSerialized field to the given base type (and its subtypes).
/// </summary>
public class TypeSerialisedFilter : PropertyAttribute
{
	public readonly Type BaseType;
	public readonly bool IncludeBase;

	public TypeSerialisedFilter(Type _baseType, bool _includeBase = true)
	{
		BaseType = _baseType;
		IncludeBase = _includeBase;
	}
}
