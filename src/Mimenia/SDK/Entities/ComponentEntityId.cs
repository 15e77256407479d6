/*
 * Declares the ID component, with ID as both short and full name.
 */
namespace Mimenia.SDK.Entities
{
	public class ComponentEntityId : ComponentBase<ComponentEntityIdSettings, ComponentEntityIdData>
	{
		public override string NameShort() { return "ID"; }
		public override string NameFull() { return "ID"; }
	}
}
