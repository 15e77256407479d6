namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// A stack of produced items: item id and count.
	/// </summary>
	public class EntityProduction
	{
		public int ID { get; protected set; }
		public int Count { get; set; }

		public ItemData AsItem
		{
			get { return ItemDatabase.instance[ID]; }
		}
	}
}
