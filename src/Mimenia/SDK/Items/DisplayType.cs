/*
 * How an item change is shown, passed to the visual item handlers.
 */
namespace Mimenia.SDK.Items
{
	public enum DisplayType
	{
		Normal,
		Popup
	}
}
