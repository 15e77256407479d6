/*
 * Entity that can't be dragged and saves nothing while it sits within about 0.22 units of its
 * default position (squared distance under 0.05).
 */
using Mimenia.SDK.Entities;
using Prime31;

public class EntityStatic : EntityBase
{
	protected ComponentMapObjectData Map;

	protected override void Init ()
	{
		base.Init ();

		Map = this.GetData<ComponentMapObjectData>();

		if (Map != null)
		{
			Map.IsDraggable = false;
		}
	}

	public override JsonObject Serialize ()
	{
		var def = EntitiesController.GetDefaultPosition(ID);

		if (def != null)
		{
			if ((def.Value - ViewObjectPosition).sqrMagnitude < 0.05f)
			{
				return null;
			}
		}

		return base.Serialize ();
	}
}
