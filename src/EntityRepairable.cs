using System.Linq;
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Prime31;
using System;

/// <summary>
/// Класс для сущностей, требующих ремонта. Имеет защиту - к примеру, может нельзя начать ремонт, если игрок уже ремонтирует
/// другой объект того же типа.
/// Например, загоны или треназер не могут отремонтированы одновременно
/// </summary>
[RequireComponent(typeof(ComponentJobQueueData))]
public class EntityRepairable : EntityBase, TentGenerator.ITent
{
	#region Variables

	/// <summary>
	/// Сделан ли ремонт, или все еще нужно подождать
	/// </summary>
	protected bool isRepaired;

	/// <summary>
	/// Данные ремонта для текущего объекта
	/// </summary>
	protected ComponentJobQueueData Job;

	/// <summary>
	/// Данные о координатах и т.п. для объекта
	/// </summary>
	protected ComponentMapObjectData Map;

	#endregion

	#region Properties

    /// <summary> Сделан ли ремонт, или все еще нужно подождать </summary>
	public bool IsRepaired
	{
		get { return isRepaired; }
		protected set
		{
			var oldValue = isRepaired;
			isRepaired = value;
			if (oldValue != value)
			{
				Refresh();
			}
			if (value)
			{
				Extensions.Execute<EntityBase>(OnEntityRepaired, this);
			}
		}
	}

    /// <summary> Данные для текущего рецепта ремонта объекта </summary>
    public ItemCraftData RepairInfo { get; protected set; }

    /// <summary> Идёт ли ремонт </summary>
    public bool IsRepairing { get { return (Job != null && (Job.GotJob() || Job.GotDrop())); } }

	#endregion

	#region Public methods

    /// <summary> Попытаться начать ремонт здания </summary>
    /// <param name="_forced"> Если нужно реально отремонтировать здание, а не просто списать кристалл или проверить хватает ли ремонтных предметов</param>
    /// <returns></returns>
    public bool TryRepair(bool _forced = false)
	{
	    if (isRepaired || IsRepairing || RepairInfo == null) return false;
        if (!_forced && !Player.Items.RemoveItems(RepairInfo.Components, null, "repair"))
        {
            Payment.Pay(RepairInfo.Components, () => TryRepair(true), null, null, "Repair: Building");
            return false;
        }

	    if (RepairInfo.Time > 0)
	    {
            Job.AddJob(RepairInfo);
            if (ViewObject != null)
            {
                ViewObjectDestroy();
                ViewObjectCreate();
                Extensions.Execute<bool>(OnConfirm, true);
            }
	    }
	    else
	    {
            Player.Items.AddItem(RepairInfo.Item, null, ProcessMethod.Set, DisplayType.Normal);
            IsRepaired = true;
	    }

	    return true;
	}

	#endregion

	#region Private methods

    /// <summary> Инициализация здания </summary>
	protected override void Init()
	{
		base.Init();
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

				if (Player.level < level)
				{
					SoaringText.instance.Init(level);
				}
				else
				{
					WindowBase.Open<UIDefaultNeedItem>().Set(RepairInfo.Components, () => TryRepair(true), null, "mansion_title",
						"mansion_text", "mansion_button");
				}

				return true;
			};
		}
	}
	
	#endregion

	/// <summary>
    /// Возвращает объекту начальный вид - без палатки, если он сломан и неремонтирован сейчас 
	/// </summary>
	private void Refresh()
	{
		if (ViewObject == null)
		{
			return;
		}

		var switcher = ViewObject.GetComponent<EntityModeSwitcher>();
		if (switcher != null)
		{
			switcher.Mode = isRepaired ? 1 : 0;
		}
	}
	
	#region Overrides

	protected override GameObject ViewObjectInstantiate(EntityData _entity)
	{
		return base.ViewObjectInstantiate(IsRepairing ? EntityBuilder.DatabaseEntry : _entity);
	}

	protected override void OnViewEnable()
	{
		if (!IsRepairing)
		{
			Refresh();
			return;
		}

		var generator = ViewObject.GetComponent<TentGenerator>();
		if (generator != null)
		{
			generator.Size = Map.Settings.WorldSize;
			generator.RibbonVisible = !Job.GotJob();
		}
	}
	
	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
        IsRepaired = _data.Get<bool>("r", false);
	}

	public override JsonObject Serialize()
	{
		if (!isRepaired && !IsRepairing)
		{
			var pos = EntitiesController.GetDefaultPosition(ID);
			if (pos != null)
			{
				if ((pos.Value - ViewObjectPosition).sqrMagnitude < 0.05f)
				{
					return null;
				}
			}
		}
		
		var ret = base.Serialize();
		if (isRepaired) ret["r"] = true;
		return ret;
	}
	#endregion
	
	#region TentGenerator.ITent implementstion

    /// <summary> Построить объект </summary>
    public void Build()
    {
	    ViewObject = null;
        ViewObjectCreate();
        Map.IsClickableReset(this);
    }
    
    #endregion

	public event Action<bool> OnConfirm;
	public virtual event Action OnFinalClick;

    /// <summary> Подписаться при изменении статуса повреждённости / отремонтированности объекта </summary>
    public static event Action<EntityBase> OnEntityRepaired;
}
