/*
 * Looks up the component assets set for an entity category in EntityDatabase. It returns a new
 * empty list when the database instance is missing, after logging an error, or when the category
 * has no settings entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	public static class EntityConnections
	{
		public static List<ScriptableObject> CategoryComponentList(EntityCategory category)
		{
			if (EntityDatabase.instance == null)
			{
				Debug.LogError("EntityDatabase not found!");
				return new List<ScriptableObject>();
			}
			
			var component = EntityDatabase.instance.categorySettings.Find((e) => e.category == category);			
			if (component == null)
				return new List<ScriptableObject>();
			
			return component.Components;
		}
	}
}
