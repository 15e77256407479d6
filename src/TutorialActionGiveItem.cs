/*
 * Adds or removes a configured set of items for the current player and completes immediately. The
 * first entity target with a view object, or else the first non-null UI target, is passed as the
 * source object.
 */
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;

public class TutorialActionGiveItem: TutorialAction
{
	public const string Name = "Player/Items";

	[UnityEngine.TooltipAttribute("Если истина - предметы добавятся игроку. Ложь - отнимутся")]
	public bool AddMode = true;

	[UnityEngine.TooltipAttribute("Предметы. Игнорируются любые ограничения или нехватка")]
	public Item[] Items = new Item[1];

	protected override void Begin()
	{
		UnityEngine.GameObject source = null;
		foreach (var entity in Owner.Targets)
		{
			if (entity != null && entity.ViewObject!=null)
			{
				source = entity.ViewGameObject;
				break;
			}
		}

		if (source == null)
			foreach (var ui in Owner.UITargets)
			{
				if (ui != null)
				{
					source = ui;
					break;
				}
			}

		if (AddMode)
		{
			Player.Current.Items.AddItems(Items, source, ProcessMethod.NoCheck);
		}
		else
		{
			// Removals are built in a new array, each clamped to what the player holds: asking for
			// 5 of an item the player has 3 of removes 3, and the configured Items array is not
			// changed.
			var copy = new Item[Items.Length];
			for (var i = copy.Length - 1; i >= 0; i--)
			{
				copy[i] = new Item(Items[i].id,
				                   UnityEngine.Mathf.Min(Items[i].Count, Player.Current.Items.ItemCount(Items[i].id)));
			}

			// The "tutorialTaken" string is passed along with the removal.
			Player.Current.Items.RemoveItems(copy, source, "tutorialTaken");
		}
		Complete();
	}
}
