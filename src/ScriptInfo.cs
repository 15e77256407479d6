using System;
using System.Collections.Generic;

/// <summary>
/// Reflection info about a script type: its concrete subtypes in the game assembly, ordered by name.
/// </summary>
public class ScriptInfo
{
	private static readonly Dictionary<Type, ScriptInfo> Cache = new Dictionary<Type, ScriptInfo>();

	public readonly List<Type> Subtypes = new List<Type>();

	private ScriptInfo(Type _type)
	{
		foreach (var type in _type.Assembly.GetTypes())
		{
			if (!type.IsAbstract && type != _type && _type.IsAssignableFrom(type))
				Subtypes.Add(type);
		}
		Subtypes.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
	}

	public static ScriptInfo Get(Type _type)
	{
		ScriptInfo info;
		lock (Cache)
		{
			if (!Cache.TryGetValue(_type, out info))
				Cache.Add(_type, info = new ScriptInfo(_type));
		}
		return info;
	}
}
