using System;
using Pathfinding;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// Map settings of an entity: footprint, entrance, object type, placement rule and the window a tap opens.
	/// </summary>
	public class ComponentMapObjectSettings : ComponentSettingsBase
	{
		public Vector3 Size = Vector3.one;
		public float TentHeight = 1f;
		public MapObject.Type ObjectType;
		public bool SpecifyEntrance;
		public Vector3 EntrancePosition;
		public Vector3 PreEntrancePosition;
		/// <summary>
		/// Name of the WindowBase class that a tap on the entity opens.
		/// </summary>
		public string Window;

		public Vector3 WorldSize
		{
			get { return new Vector3(Size.x, TentHeight, Size.z); }
		}

		public Type GetWindow()
		{
			return string.IsNullOrEmpty(Window) ? null : GetType().Assembly.GetType(Window);
		}

		/// <summary>
		/// Placement rule while dragging: a fence can only be dropped on a house.
		/// </summary>
		public Func<MapObject, EntityData, GraphNode, bool> GetDragLogic()
		{
			if (GetCategory() != EntityCategory.Fence.ToString())
				return null;

			return (_object, _data, _node) =>
			{
				var house = _node.mapObject;
				if (house == null || house.data.Entity.EntityData.Category != EntityCategory.House)
					house = _node.GetMapObjectBySafetyNode();
				return house != null && house.data.Entity.EntityData.Category == EntityCategory.House;
			};
		}
	}
}
