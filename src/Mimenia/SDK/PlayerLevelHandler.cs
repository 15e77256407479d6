/*
 * Callback delegate for player level events; it passes no arguments.
 */
namespace Mimenia.SDK
{
	public delegate void PlayerLevelHandler();
}
