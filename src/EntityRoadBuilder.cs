/*
 * Places a draggable road-building preview that, once dropped, hands its position to the highway
 * or path builder and then destroys itself. CreateDraggable finds the road-builder database entry
 * whose name matches the given entity and spawns it snapped to the navigation grid under the
 * pointer. It then copies the target entity's size, price pack and drag placement logic onto the
 * preview and starts a drag: a drop builds and a cancel destroys. TakeMoney charges per tile and
 * falls back to a payment request when the player's items fall short.
 */
using System;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Road;
using UnityEngine;

[RequireComponent(typeof(ComponentJobQueue), typeof(ComponentMapObject))]
public class EntityRoadBuilder : EntityBase
{
	public int EntityID;

	public EntityData Entity
	{
		get { return EntityDatabase.instance [EntityID]; }
		set { EntityID = value.id; }
	}

	public EntityBuildData Pack { get; private set; }

	public event Action OnPlaced;

	public static EntityRoadBuilder CreateDraggable(EntityData _entity)
	{
		var roadBuilders = EntityDatabase.instance.GetByBehaviour<EntityRoadBuilder>();

		if (roadBuilders == null || roadBuilders.Count == 0)
		{
			Debug.LogError("Can't find object with EntityRoadBuilder behaviour in the database!");
			return null;
		}

		DatabaseEntry toCreate = null;
		// The loop doesn't break, so when several entries share the name, the last one wins.
		foreach (var entry in roadBuilders)
		{
			if (entry.name == _entity.name)
			{
				toCreate = entry;
			}
		}

		var roadBuilderData = (EntityData)toCreate;

		Vector3 navCoord = GameCamera.instance.ScreenPointToNavCoord();
		// Snaps using the road builder's own map size rounded up, not the target entity's size.
		navCoord = Map.SnapToNavGrid (navCoord, roadBuilderData.GetSettings<ComponentMapObjectSettings>().Size.Ceil());
		var roadBuilder = (EntityRoadBuilder)Create(roadBuilderData, navCoord);

		roadBuilder.ApplyEntity(_entity);

		var viewObject = roadBuilder.ViewObjectCreate(_entity);
		var mapObject = viewObject.GetComponent<MapObject>();
		mapObject.StartDrag(
			() => { roadBuilder.BuildRoad();},
			() => { roadBuilder.Destroy();});

		roadBuilder.OnPlaced.Execute();

		return roadBuilder;
	}

	public void ApplyEntity(EntityData _entity)
	{
		Entity = _entity;
		Pack = _entity.GetPack(Player);
		var mapObjectData = this.GetData<ComponentMapObjectData>();
		var mapSettings = _entity.GetSettings<ComponentMapObjectSettings> ();
		// Footprint width and depth come from the target's size, and TentHeight is used as the
		// height.
		mapObjectData.CustomMapSize = new Vector3(mapSettings.Size.x, mapSettings.TentHeight, mapSettings.Size.z);

		ApplyLogic ();
	}

	private void ApplyLogic()
	{
		var mapObjectSettings = Entity.GetSettings<ComponentMapObjectSettings> ();
		if (mapObjectSettings != null)
		{
			var logic = mapObjectSettings.GetDragLogic ();
			if (logic != null)
			{
				// Wraps the drag logic so it is evaluated against the target entity instead of the
				// data passed in.
				this.GetData<ComponentMapObjectData> ().IsNodeAvailable = (_o, _data, _arg3) => logic(_o, Entity, _arg3);
			}
		}
	}

	/// <summary>
	/// Cost is Pack.price times tileCount; for example, price 5 over 4 tiles costs 20. When the
	/// items can't be removed, the view is destroyed, the same amount goes through Payment with the
	/// caller's callbacks, and false is returned.
	/// </summary>
	public bool TakeMoney(int tileCount, Payment.EventHandler payAccepted, Payment.EventHandler payDenied)
	{
		if (!Player.Items.RemoveItem(Pack.itemType.id, Pack.price * tileCount, ViewGameObject, "shopbuy"))
		{
			ViewObjectDestroy ();
			Payment.Pay(new Item(Pack.itemType, Pack.price * tileCount), payAccepted, payDenied, ViewGameObject, "shopbuy");
			return false;
		}
		return true;
	}

	public void BuildRoad()
	{
		if (EntityID < 0) { Debug.LogError("Can't start constuction. Entity is not assigned!"); Destroy (); return;	}

		ViewObjectDestroy ();

		// "Highway" or "Path" decides which road singleton receives the builder and the start
		// point; any other name builds nothing, and the builder is destroyed in every case.
		switch (Entity.name)
		{
			case "Highway":
				TheRoad.Instance.RoadBuilder = this;
				TheRoad.Instance.AddPoint(ViewObjectPosition);

				break;
			case "Path":
				Path.Instance.RoadBuilder = this;
				Path.Instance.AddPoint(ViewObjectPosition);

				break;
			default:
				break;
		}

		Destroy ();
	}
}
