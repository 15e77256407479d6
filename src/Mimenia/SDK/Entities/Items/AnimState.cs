using System;

namespace Mimenia.SDK.Entities.Items
{
	/// <summary>
	/// Animator state played when the entity enters the state with the given index.
	/// </summary>
	[Serializable]
	public struct AnimState
	{
		public string Name;
		public byte Index;
	}
}
