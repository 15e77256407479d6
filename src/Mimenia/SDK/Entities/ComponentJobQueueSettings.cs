using System.Collections.Generic;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// Production settings of an entity: its recipes and the size of its job queue.
	/// </summary>
	public class ComponentJobQueueSettings : ComponentSettingsBase
	{
		public List<ItemCraftData> RecipeList = new List<ItemCraftData>();
		public byte queueSlotsBasic;
		public byte queueSlotsMax;

		public ItemCraftData GetRecipe(int _itemId)
		{
			return RecipeList.Find(t => t.Item != null && t.Item.id == _itemId);
		}

		public ItemCraftData GetRecipe(ItemData _item)
		{
			return _item != null ? GetRecipe(_item.id) : null;
		}

		public bool GotRecipe(ItemData _item)
		{
			return GetRecipe(_item) != null;
		}
	}
}
