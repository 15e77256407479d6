/*
 * Stores the filters chosen for an entity as two lists: global filter data paired with its filter,
 * and per-entity local data. The lookups scan these lists and return the first entry that casts to
 * the requested type, so when several entries share a type only the earliest is found. On destroy,
 * local data is always destroyed, while global data is destroyed only when this object is the
 * owner's default settings for its category.
 */
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using JetBrains.Annotations;
using UnityEngine;

public class ComponentFilterSettings : ComponentSettingsBase
{
	[SerializeField]
	[SettingCategoryGlobal]
	protected List<FilterWithData> CurrentFilters = new List<FilterWithData>();
	[SerializeField]
	protected List<FilterLocalData> FilterDataLocal = new List<FilterLocalData>();

	protected List<FilterBase> Filters { get { return OwnerCast.Filters; } }
	protected ComponentFilter OwnerCast { get { return (ComponentFilter)Owner; } }

	private void OnDestroy()
	{
		foreach (var local in FilterDataLocal)
		{
			local.Destroy ();
		}

		// Global entries are destroyed only from the owner's default settings object for this
		// category; any other settings instance leaves them in place.
		if (ReferenceEquals(this, Owner.GetDefaults(this.GetCategory())))
		{
			foreach (var filterWithData in CurrentFilters)
			{
				filterWithData.Global.Destroy();
			}
		}
	}

	[CanBeNull]
	public TFilterSettings GetGlobal<TFilterSettings>() where TFilterSettings : FilterGlobalData
	{
		foreach (var current in CurrentFilters)
		{
			var cast = current.Global as TFilterSettings;
			if (cast != null) { return cast; }
		}

		return null;
	}

	[CanBeNull]
	public TFilterData GetValue<TFilterData>() where TFilterData : FilterLocalData
	{
		foreach (var localData in FilterDataLocal)
		{
			var cast = localData as TFilterData;
			if (cast != null) { return cast; }
		}

		return null;
	}

    public FilterLocalData[] GetValues()
    {
        return FilterDataLocal.ToArray();
    }

    public FilterGlobalData[] GetGlobals()
    {
        // Builds a new array whose order matches CurrentFilters.
        var filterGlobalDatas = new FilterGlobalData[CurrentFilters.Count];
        for (var i = CurrentFilters.Count - 1; i >= 0; i--)
        {
            filterGlobalDatas[i] = CurrentFilters[i].Global;
        }
        return filterGlobalDatas;
    }


	/// <summary>
	/// Walks backward so null entries can be removed in place without shifting indices still to be
	/// visited; returns the index of the local data owned by the filter, or -1 when there is none.
	/// </summary>
	private int FindLocalIndex(FilterBase _filter)
	{
		for (int i = FilterDataLocal.Count - 1; i >= 0; i--)
		{
			var entityFilter = FilterDataLocal[i];
			if (entityFilter == null)
			{
				FilterDataLocal.RemoveAt(i);
				continue;
			}
			if (FilterDataLocal[i].Owner == _filter)
			{
				return i;
			}
		}
		return -1;
	}

	[System.Serializable]
	protected class FilterWithData
	{
		public FilterBase Filter;
		public FilterGlobalData Global;

		public FilterWithData(FilterBase _filter, FilterGlobalData _data)
		{
			Filter = _filter;
			Global = _data;
		}
	}

}

public class FilterByBehaviour : FilterClass<EntityBase>
{}
