using System;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// Marks an entity behaviour that is kept out of entity lists.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class HideEntities : Attribute
	{
	}
}
