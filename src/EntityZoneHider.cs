/*
 * Entity whose map object is made unclickable on init; Suicide, when passed true, unsubscribes
 * from the area's unlock event and destroys the entity.
 */
using Mimenia.SDK.Entities;

[HideEntities]
public class EntityZoneHider : EntityBase
{
	private Area Owner;

	protected override void Init ()
	{
		this.GetData<ComponentMapObjectData>().IsClickableSet(this, false, 5);

		var bounds = ComponentMapObject.GetBounds(this);
		if (bounds == null) { return; }
	}

	private void Suicide(bool _b)
	{
		if (!_b) { return;}
		Owner.OnUnlocked -= Suicide;
		Destroy ();
	}
}
