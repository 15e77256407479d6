/*
 * Item count callbacks: plain, with the player for global listeners, and visual ones adding source
 * object, display type and first flag.
 */
namespace Mimenia.SDK.Items
{
	public delegate void PlayerItemsHandler(int _id, int _count);

	public delegate void PlayerItemsHandlerGlobal(Player _player, int _id, int _count);

	public delegate void PlayerItemsHandlerVisual(int _id, int _count, UnityEngine.GameObject _source, DisplayType _type, bool _isFirst);

	public delegate void PlayerItemsHandlerVisualGlobal(Player _player, int _id, int _count, UnityEngine.GameObject _source, DisplayType _type, bool _isFirst);
}
