using System;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// How often a component updates the data of its entities (see ComponentUpdate).
	/// </summary>
	[Flags]
	public enum UpdateEvent
	{
		Noone = 0,
		PerFrame = 1,
		PerSecond = 2
	}
}
