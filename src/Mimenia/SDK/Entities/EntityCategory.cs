/*
 * Entity categories, one byte each; Fence and House drive drag placement.
 */
namespace Mimenia.SDK.Entities
{
	public enum EntityCategory : byte
	{
		None,
		House,
		ExtraHouse,
		Residential,
		Factory,
		Farm,
		Production,
		Craft,
		Customer,
		Decoration,
		Fence,
		Road,
		Administration,
		Other
	}
}
