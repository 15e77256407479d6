using UnityEngine;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// Places an entity on the map grid through the MapObject of its view.
	/// </summary>
	public class ComponentMapObject : ComponentBase<ComponentMapObjectSettings, ComponentMapObjectData>
	{
		public override string NameShort() { return "MAP"; }
		public override string NameFull() { return "Map Object"; }

		/// <summary>
		/// World bounds of the entity footprint, or null when the entity is not on the map.
		/// </summary>
		public static Bounds? GetBounds(EntityBase _entity)
		{
			var data = _entity.GetData<ComponentMapObjectData>();
			if (data == null)
				return null;

			var size = data.MapSize;
			return new Bounds(_entity.ViewObjectWorldPosition + Vector3.up * (size.y * 0.5f), size);
		}
	}
}
