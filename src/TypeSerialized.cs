using System;
using UnityEngine;

/// <summary>
/// A System.Type kept as its assembly-qualified name, so it can be serialized.
/// </summary>
[Serializable]
public class TypeSerialized
{
	[SerializeField]
	private string typeName;

	private Type type;

	public TypeSerialized()
	{
	}

	public TypeSerialized(Type _type)
	{
		type = _type;
		typeName = _type != null ? _type.AssemblyQualifiedName : null;
	}

	public static implicit operator Type(TypeSerialized _value)
	{
		if (_value == null || string.IsNullOrEmpty(_value.typeName))
			return null;
		return _value.type ?? (_value.type = Type.GetType(_value.typeName));
	}

	public override string ToString()
	{
		return typeName;
	}
}
