/*
 * Filter that stores named values per entity. The static GetValue reads the entity's local values
 * for this filter and returns the default when the entity has none. The extension method lets
 * callers write entry.GetValue(key, default).
 */
using Mimenia.SDK.Entities;
using JetBrains.Annotations;

namespace Mimenia.SDK
{
	public class FilterValues : Filter<FilterValuesGlobalData, FilterValuesLocalData>
	{
		public override string GetFilterName() { return "Values"; }
		public override string GetFilterDescription() { return "Allows to store values by names"; }

		public static T GetValue<T>(
			DatabaseEntry _entity, string _key, [System.Runtime.InteropServices.Optional] T _default)
		{
			var locals = GetLocals (_entity);

			if (locals == null) { return _default; }

			return locals.GetValue(_key, _default);
		}
	}

	public static class _FilterValuesHelper
	{
		public static T GetValue<T>(
			this DatabaseEntry _entity, string _key, [System.Runtime.InteropServices.Optional] T _default)
		{
			return FilterValues.GetValue(_entity, _key, _default);
		}
	}
}
