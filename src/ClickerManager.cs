using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Tappable clickers of the map. Each group has a reward, a daily number of clicks that come back one
/// by one (ClickerSavedata counts them), clickers that the ClickerAreas under this object spawn, and
/// clicker entities.
/// </summary>
public class ClickerManager : MonoBehaviour
{
	[Serializable]
	public class ClickerObjectInfo
	{
		public Object Object;
		public Sprite Icon;
	}

	[Serializable]
	public class ClickerGroup
	{
		public int index;
		[Tooltip("Minutes until a click comes back")]
		[SerializeField]
		private int restoreSpeed;
		[Tooltip("Clicks a day")]
		public int Limit;
		public List<Item> Drop = new List<Item>();
		[Tooltip("Ids of the clicker entities of the group")]
		public List<int> Entities = new List<int>();

		[NonSerialized]
		public int Usages;

		public int Index
		{
			get { return index; }
		}

		public int? RestoreSpeed
		{
			get { return restoreSpeed; }
		}

		/// <summary>
		/// Clicks left today that are not out on the map yet.
		/// </summary>
		public int AvailableCount
		{
			get { return Limit - Usages - Player.Current.Clickers.GetClicks(this); }
		}
	}

	[Serializable]
	public class PrefabGroup : ClickerGroup
	{
		public List<ClickerObjectInfo> Clickers = new List<ClickerObjectInfo>();
	}

	public static ClickerManager Instance { get; private set; }

	/// <summary>
	/// Runs on every click before it is paid; a handler that returns false refuses it.
	/// </summary>
	public static event Func<ClickerGroup, object, GameObject, bool> OnClicked;

	public GameObject DefaultObject;
	public List<PrefabGroup> Groups = new List<PrefabGroup>();

	[SerializeField]
	[HideInInspector]
	private int nextId;

	private ClickerArea[] Areas
	{
		get { return GetComponentsInChildren<ClickerArea>(true); }
	}

	private void Awake()
	{
		Instance = this;
	}

	public int GetNextId()
	{
		return nextId++;
	}

	public T FindGroup<T>(int _index) where T : ClickerGroup
	{
		return Groups.Find(t => t.Index == _index) as T;
	}

	/// <summary>
	/// Spawns clickers wherever the day's clicks allow it.
	/// </summary>
	public void Activate()
	{
		foreach (var group in Groups)
		{
			group.Usages = ClickerObject.Existing.FindAll(t => t.Group == group).Count;
			foreach (var entity in GetEntities(group))
			{
				if (entity.IsActive)
					group.Usages++;
			}
		}
		foreach (var area in Areas)
			area.Activate();
		foreach (var group in Groups)
			ActivateEntities(group);
	}

	/// <summary>
	/// Spawns again in the areas of a group whose clicks came back.
	/// </summary>
	public void ActivateAuto(ClickerGroup _group)
	{
		foreach (var area in GetSpawner(_group.Index))
			area.Activate(true);
		ActivateEntities(_group);
	}

	private void ActivateEntities(ClickerGroup _group)
	{
		foreach (var entity in GetEntities(_group))
		{
			if (entity.IsActive || !entity.IsAvailable || _group.AvailableCount <= 0)
				continue;
			entity.IsActive = true;
			_group.Usages++;
		}
	}

	private List<EntityClicker> GetEntities(ClickerGroup _group)
	{
		return Player.Current.Entities.GetEntities<EntityClicker>().FindAll(t => _group.Entities.Contains(t.EntityData.id));
	}

	/// <summary>
	/// Pays the reward of a tapped ClickerObject or EntityClicker and counts the click; false when refused.
	/// </summary>
	public bool DoClick(object _clicker)
	{
		var clickerObject = _clicker as ClickerObject;
		var clickerEntity = _clicker as EntityClicker;
		var group = clickerObject != null
			? clickerObject.Group
			: clickerEntity != null ? Groups.Find(t => t.Entities.Contains(clickerEntity.EntityData.id)) : null;
		if (group == null)
			return false;

		var view = clickerObject != null ? clickerObject.gameObject : clickerEntity.ViewGameObject;
		var items = Player.Current.Items;
		if (!items.CanAddItems(group.Drop, ProcessMethod.Reject))
		{
			UIExtendStorageInterface.Show();
			return false;
		}
		if (OnClicked != null)
		{
			foreach (Func<ClickerGroup, object, GameObject, bool> handler in OnClicked.GetInvocationList())
			{
				if (!handler(group, _clicker, view))
					return false;
			}
		}

		items.AddItems(group.Drop, view);
		Player.Current.Clickers.AddClick(group);
		group.Usages--;
		if (clickerObject != null && clickerObject.Area != null)
			clickerObject.Area.Deactivate(clickerObject);
		return true;
	}

	/// <summary>
	/// Clickers of the groups on the map; with _onlyActive only clicker entities that can be tapped now.
	/// </summary>
	public List<GameObject> GetGroupEntities(ICollection<int> _types, bool _onlyActive = true)
	{
		var found = new List<GameObject>();
		foreach (var clicker in ClickerObject.Existing)
		{
			if (clicker.Group != null && _types.Contains(clicker.Group.Index))
				found.Add(clicker.gameObject);
		}
		foreach (var group in Groups)
		{
			if (!_types.Contains(group.Index))
				continue;
			foreach (var entity in GetEntities(group))
			{
				if ((entity.IsActive || !_onlyActive) && entity.ViewGameObject != null)
					found.Add(entity.ViewGameObject);
			}
		}
		return found;
	}

	public ClickerArea[] GetSpawner(int _type)
	{
		return Array.FindAll(Areas, t => t.Groups.Exists(g => g.GroupIndex == _type));
	}

	/// <summary>
	/// Indexes of the groups whose reward holds the item.
	/// </summary>
	public int[] GetProducer(int _itemId)
	{
		return Groups.FindAll(t => t.Drop.Exists(i => i.id == _itemId)).ConvertAll(t => t.Index).ToArray();
	}
}
