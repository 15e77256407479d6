/*
 * Enum for entity types; it declares no named members at all.
 */
namespace Mimenia.SDK.Entities
{
	public enum EntityType
	{
	}
}
