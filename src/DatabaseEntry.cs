using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

/// <summary>
/// Row of a database: id, icon, owner database and the component settings attached to it.
/// </summary>
public abstract class DatabaseEntry : ScriptableObject
{
	public int id;
	public Sprite icon;

	[SerializeField]
	private Database owner;

	[SerializeField]
	private List<ComponentSettingsBase> settings = new List<ComponentSettingsBase>();

	public Database Owner
	{
		get { return owner; }
		set { owner = value; }
	}

	public abstract List<ScriptableObject> ComponentList();

	public abstract string GetCategoryKey();

	public abstract void SetCategory(byte _categoryID);

	public virtual DatabaseEntry Duplicate(int _id)
	{
		var copy = Instantiate(this);
		copy.id = _id;
		copy.owner = owner;
		copy.settings = new List<ComponentSettingsBase>();
		return copy;
	}

	/// <summary>
	/// Attaches settings of a component to this entry.
	/// </summary>
	public void AddSettings(iComponent _component, ComponentSettingsBase _settings)
	{
		_settings.Init(_component, this, GetCategoryKey());
		settings.Add(_settings);
	}

	/// <summary>
	/// Settings of the component for this entry, or the component's defaults for its category.
	/// </summary>
	public ComponentSettingsBase GetSettings(iComponent _component)
	{
		var own = settings.Find(t => t != null && t.Owner == _component);
		return own != null ? own : _component.GetDefaults(GetCategoryKey());
	}

	public T GetSettings<T>() where T : ComponentSettingsBase
	{
		foreach (var own in settings)
		{
			var cast = own as T;
			if (cast != null)
				return cast;
		}
		var comps = ComponentList();
		if (comps == null)
			return null;
		foreach (var comp in comps)
		{
			var cast = GetSettings((iComponent)(object)comp) as T;
			if (cast != null)
				return cast;
		}
		return null;
	}

	public void SettingsFree()
	{
		settings.Clear();
	}

	public void SetChanged()
	{
		this.SetDirtySafe();
	}
}
