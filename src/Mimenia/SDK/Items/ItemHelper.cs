/*
 * Turns a list of fractional item amounts into Items. Each count is multiplied, then rounded to
 * the nearest whole number, and kept at the same index. A null list yields an empty array.
 */
namespace Mimenia.SDK.Items
{
	using System.Collections.Generic;

	public static class ItemHelper
	{
		public static Item[] Convert(this IList<ItemFloat> _original, float _multiplier = 1.0f)
		{
			Item[] clone = new Item[_original != null ? _original.Count : 0];
			if (_original == null) return clone;
			
			for (int i = _original.Count - 1; i >= 0; i--)
			{
				clone[i] = (_original[i]*_multiplier).Round();
			}
			return clone;
		}
	}
}
