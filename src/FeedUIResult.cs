using System.Collections.Generic;

/// <summary>
/// What a feed window shows, filled in by UIFeedBase.SetUIInfo.
/// </summary>
public struct FeedUIResult
{
	public List<ItemCraftData> Receipes;
}
