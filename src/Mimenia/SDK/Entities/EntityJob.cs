using Mimenia.SDK.Tools;
using Prime31;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// A job in the queue of an entity. ID is the produced item, or -1 for a job without product.
	/// </summary>
	public class EntityJob : EntityProduction
	{
		public long endingTime;

		/// <summary>
		/// Seconds from the moment the job was queued to its end.
		/// </summary>
		public int Length { get; private set; }

		/// <summary>
		/// Seconds left.
		/// </summary>
		public int Timer
		{
			get { return (int) System.Math.Max(0L, endingTime - Clocks.time); }
		}

		public EntityJob(int _itemId, int _count, long _endingTime)
		{
			ID = _itemId;
			Count = _count;
			endingTime = _endingTime;
			Length = (int) (_endingTime - Clocks.time);
		}

		public EntityJob(JsonObject _data)
		{
			ID = _data.Get("id", -1);
			Count = _data.Get("c", 0);
			endingTime = _data.Get("e", 0L);
			Length = _data.Get("l", 0);
		}

		public bool CheckJobDone()
		{
			return endingTime <= Clocks.time;
		}

		public JsonObject Serialize()
		{
			return new JsonObject
			{
				{"id", ID},
				{"c", Count},
				{"e", endingTime},
				{"l", Length}
			};
		}
	}
}
