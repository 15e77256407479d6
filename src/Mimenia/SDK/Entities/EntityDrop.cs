/*
 * A finished stack awaiting collection, copied from a job's id and count, or read from and written
 * to JSON under the keys id and c.
 */
using Prime31;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// A finished production waiting to be collected.
	/// </summary>
	public class EntityDrop : EntityProduction
	{
		public EntityDrop()
		{
		}

		public EntityDrop(EntityJob _job)
		{
			ID = _job.ID;
			Count = _job.Count;
		}

		public EntityDrop(JsonObject _data)
		{
			ID = _data.Get("id", -1);
			Count = _data.Get("c", 0);
		}

		public JsonObject Serialize()
		{
			return new JsonObject
			{
				{"id", ID},
				{"c", Count}
			};
		}
	}
}
