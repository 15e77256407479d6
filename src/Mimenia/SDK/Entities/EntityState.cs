namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// State of an entity. Busy is the state of a running job queue, the same as PRODUCE.
	/// </summary>
	public enum EntityState : byte
	{
		Default,
		IDLE,
		PRODUCE,
		Busy = PRODUCE,
		MOVE,
		STORE,
		BROKEN,
		UPGRADE
	}
}
