/// <summary>
/// Base of the UI elements of one kind (T): subclasses report opening and closing through
/// MarkOpened and MarkClosed, which raise OnThisOpened and OnThisClosed.
/// </summary>
public abstract class GUIElement<T> : GUIElementBase where T : GUIElement<T>
{
	protected void MarkOpened()
	{
		if (onThisOpened != null)
			onThisOpened();
	}

	protected void MarkClosed()
	{
		if (onThisClosed != null)
			onThisClosed();
	}
}
