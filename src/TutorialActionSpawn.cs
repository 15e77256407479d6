/*
 * Ensures at least Count entities of the given type exist, creating the shortfall at Position and
 * moving the view of each existing one there, or instantiates Count copies of a GameObject. With
 * SetTarget, the results replace both target lists.
 */
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Entities;
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;


public class TutorialActionSpawn : TutorialAction
{
	public const string Name = "Entities/Spawn";

	public enum Option : int
	{
		Entity,
		GameObject
	}

	/// <summary>
	/// Тип спавна: сущности или геймобъекта
	/// </summary>
	public Option SpawnType = Option.Entity;

	/// <summary>
	/// Сделать ли созданное целью для последующих действий
	/// </summary>
	public bool SetTarget = false;

	/// <summary>
	/// Если тип спавна - сущность, то создастся сущность с указанным типом. Если не указано - ничего не будет создано!
	/// </summary>
	[DatabaseEntryFilter]
	public EntityData Entity;

	/// <summary>
	/// Если тип спавна - геймобъект, то создасться соответствующий геймобъект. Если не указано - ничего не будет создано!
	/// </summary>
	public GameObject Object;


	/// <summary>
	/// Позиция, в которой создастся сущность или геймобъект.
	/// </summary>
	[VectorPositioner]
	public Vector3 Position;

	/// <summary>
	/// Количество сущностей, которые должны быть на карте.
	/// </summary>
	[Tooltip("Количество сущностей, которые должны быть на карте.")]
	public byte Count = 1;

	protected override void Begin()
	{
		Vector3 position = Position;
		// SetTarget clears both lists first so that only this step's results remain as targets.
		if (SetTarget)
		{
			Owner.Targets.Clear();
			Owner.UITargets.Clear();
		}
		switch (SpawnType)
		{
		case Option.Entity:
			var existing = Player.Current.Entities.GetEntities(Entity);
			// Creates Count minus the existing number: Count 3 with one existing gives i = 2 and
			// 1, which is two new entities; none are created when enough exist already.
			for (int i = Count - 1; i >= existing.Count; i--) {
				var entity = EntityBase.Create(Entity, position);
				if (SetTarget) Owner.Targets.Add(entity);
				entity.ViewObjectCreate();
			}
			foreach (EntityBase existingEntity in existing)
			{
				existingEntity.ViewObjectCreate(position);
				if (SetTarget) Owner.Targets.Add(existingEntity);
			}

			break;
		case Option.GameObject:
			// GameObjects are always created Count times, regardless of how many are already
			// present.
			for (int i = Count - 1; i >= 0; i--) {
				var go = GameObject.Instantiate(Object);
				go.transform.position = position;
				if (SetTarget) Owner.UITargets.Add(go);
			}

			break;
		}
		Complete();
	}

}
