/*
 * Drops the configured Item as an item object at Position and completes; the editor name shows the
 * item's name and count when both are set.
 */
using UnityEngine;
using Mimenia.SDK.Entities;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;


public class TutorialActionSpawnItem : TutorialAction
{
	public const string Name = "Misc/SpawnItem";

	/// <summary>
	/// Предмет для выдачи
	/// </summary>
	public Item Item;

	/// <summary>
	/// Позиция, в которой будет создано выдеаваемое
	/// </summary>
	[VectorPositioner]
	public Vector3 Position;

	protected override string Autoname()
	{
		return base.Autoname() + (Item != null && Item.Data != null ? " " + Item.Data.name + " x " + Item.Count : string.Empty);
	}

	protected override void Begin()
	{
		ItemObject.Create(Item, Position);
		Complete();
	}
}
