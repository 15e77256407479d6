using System;
using Mimenia.SDK.Entities;

/// <summary>
/// UI events shared between windows: dragging a recipe out of a window, and a feed window
/// starting a drag towards the producers of a category.
/// </summary>
public static class UIEventManager
{
	public static Action<int> onReciepeDragStart;
	public static Action onReciepeDragEnd;
	public static Action<EntityBase> OnProducerDragStart;
}
