/*
 * Promo badge kinds for bank offers; NONE is the zero default.
 */
namespace Mimenia.SDK.IAP
{
	public enum bankPromoIcons
	{
		NONE,
		NEW,
		HOT,
		HIT,
		BEST
	}
}
