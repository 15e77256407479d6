/*
 * Turns every target back into a finished builder at its current spot: the entity's state is
 * serialized, the entity is destroyed, and a builder of the same EntityData is created with that
 * state attached as JSONData.
 */
using UnityEngine;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;


public class TutorialActionPackEntity : TutorialAction
{
	public const string Name = "Entities/Pack";

	protected override void Begin()
	{
		foreach (var entity in Owner.Targets)
		{
			PackEntity(entity);
		}
		Complete();
	}

	private void PackEntity(EntityBase _entity)
	{
		Vector3 position = _entity.ViewObjectWorldPosition;
		var data = _entity.Serialize();
		_entity.Destroy(false, true);
		EntityBuilder builder = EntityBuilder.CreateStatic(_entity.EntityData, position, false);
		builder.BuildTimerComplete();
		builder.JSONData = data;
	}
}
