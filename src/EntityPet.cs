/*
 * Sets up a pet entity whose repair runs as a job: finishing the job shows the tent ribbon and
 * marks the pet repaired. A first tap on its map object claims the finished drop, shows repair
 * progress, activates a locked area, or opens a taming window priced with the recipe's components.
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;

[RequireComponent(typeof(ComponentJobQueue))]
public class EntityPet : EntityRepairable
{
	protected override void Init()
	{
		Job = GetData<ComponentJobQueueData>();
		if (Job != null)
		{
			Job.OnProduceFinish += delegate(ComponentJobQueueData _data, EntityJob _job)
			{
				if (ViewObject != null)
				{
					var generator = ViewObject.GetComponent<TentGenerator>();
					if (generator != null)
					{
						generator.RibbonVisible = true;
					}
				}

				IsRepaired = true;
			};

			// Uses the recipe found for expId, or else the first one in the recipe list.
			RepairInfo = Job.Settings.GetRecipe(ItemDatabase.instance.expId) ?? Extensions.First(Job.Settings.RecipeList, null);
		}

		Map = GetData<ComponentMapObjectData>();
		if (Map != null)
		{
			Map.IsDraggable = false;
			var curArea = AreaManager.FindArea(ViewObjectPosition);
			if (curArea == null) return;

			Map.IsClickableSet(this, true, 2);
			Map.OnSelectFirst += delegate(bool _b)
			{
				if (!_b || RepairInfo == null) return true;
				if (IsRepairing)
				{
					if (Job.GotDrop())
					{
						Map.IsClickableSet(this, false, 200);
						Job.ClaimDropAll();
						// Sets the field directly, so the IsRepaired setter's refresh and its
						// repaired event do not run here.
						isRepaired = true;
						Extensions.Execute(OnFinalClick);
					}
					else
					{
						WindowBase.Open<UIProgressInterface>()
							.Open(this);
					}
					return false;
				}

				if (isRepaired) return false;

				// The required level is the higher of the area and recipe levels: area 5 with
				// recipe 8 needs player level 8.
				var level = Mathf.Max(curArea.Level, RepairInfo.Level);
				if (!curArea.Unlocked)
				{
					if (curArea.ZoneBorder.enabled)
					{
						AreaManager.instance.Activate(curArea.Index);
						GUIManager.Instance.OnAreaSelect(curArea);
						if (Player.level < level)
						{
							SoaringText.instance.Init(level);
						}
					}
					return true;
				}

				var pet = ViewObject.GetComponent<IPet>();
				if (Player.level < level)
				{
					SoaringText.instance.Init(level);
				}
				else
				{
					WindowBase.Open<UITamePets>().Init(pet.Image, pet.Name,
						RepairInfo.Components, () => TryRepair(true), null);
				}

				return true;
			};
		}
	}

	public override event Action OnFinalClick;
}
