/*
 * Reads farm settings from filter values: an animator name and whether the farm holds animals. Its
 * yard size comes from the x and z of the map footprint. GetPath returns the unit path found under
 * the view, or null when there is no view or no path component.
 */
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    [RequireComponent(typeof(ComponentFilter))]
    public class EntityFarm : EntityProducer
    {
        public System.String AnimatorName { get; private set; }
        public System.Boolean IsAnimal { get; private set; }
        public Vector2 YardSize;

        FilterValuesLocalData GetFilter()
        {
            var filter = Filter<FilterValuesGlobalData, FilterValuesLocalData>.GetLocals(EntityData);

            if (filter == null)
            {
                Debug.LogError("FilterValues not found!");
                return null;
            }
            return filter;

        }

        protected override void Init()
        {
            base.Init();

            var filter = GetFilter();
            // Without filter values Init stops here, leaving AnimatorName null, IsAnimal false and
            // YardSize at its zero default.
            if (filter == null)
            {
                return;
            }

            AnimatorName = filter.GetValue<System.String>("AnimatorName", string.Empty);
            IsAnimal = filter.GetValue<System.Boolean>("IsAnimal", false);

            var map = GetData<ComponentMapObjectData>();
            YardSize = new Vector2(map.MapSize.x, map.MapSize.z);
        }

        public UnitPath GetPath()
        {
            if (ViewObject == null)
                return null;

            var pathMono = ViewObject.GetComponentInChildren<UnitPathMono>();
            return pathMono != null ? pathMono.Path : null;
        }
    }
}
