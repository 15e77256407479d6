namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// Script on an entity view that is told which entity it shows once the view is created.
	/// </summary>
	public interface IEntityView
	{
		void Init(EntityBase _base, EntityData _data);
	}
}
