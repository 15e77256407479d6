/*
 * Assigns walking routes to customer entities as they are created. Each UnitPathInfo pairs an
 * EntityData with a route and an optional quest point. FillData is hooked to
 * EntityBase.OnEntityCreate while the component is enabled and hands the matching pair to the new
 * customer. AddLackingNPC adds one entry per customer in EntityDatabase, and the selected-object
 * gizmos draw each route.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using JetBrains.Annotations;
using UnityEngine;

public class CustomerSpawner : MonoBehaviour
{
    [SerializeField]
    private List<UnitPathInfo> Pathes = new List<UnitPathInfo>();

    public UnitPath PlayerBase;

    [System.Serializable]
    class UnitPathInfo
    {
        [Header("NPC")]
        public EntityData Unit;

        [Header("Points")]
        public UnitPath Path;

        [CanBeNull]
        public UnitPath CustomQuestPoint;

        public UnitPathInfo()
        {
            // Creating Path here means a new entry, such as one added by AddLackingNPC, never has
            // a null Path, and the gizmo code uses Path without a null check.
            Path = new UnitPath();
        }
    }

    private void FillData(EntityBase _entity)
    {
        EntityCustomer mob = _entity as EntityCustomer;
        if (mob == null)
            return;

        // Find returns the first match, so if two entries share a Unit only the earlier one is
        // used; with no match the customer gets no path.
        UnitPathInfo info = Pathes.Find(t => t.Unit == mob.EntityData);

        if (info == null)
            return;

        // The quest point is the start only when it is set and not IsEmtpy; otherwise PlayerBase
        // is used, the same choice OnDrawGizmosSelected makes.
        mob.SetPath(info.CustomQuestPoint != null && !info.CustomQuestPoint.IsEmtpy() 
            ? info.CustomQuestPoint 
            : PlayerBase, info.Path);


    }

    void AddLackingNPC()
    {
        List<DatabaseEntry> entries = EntityDatabase.instance.GetByCategory(EntityCategory.Customer);
        foreach (EntityData customer in entries) {
            {
                // Customers that already have an entry are skipped, so routes already set up are
                // kept.
                if (Pathes.Find(t => t.Unit == customer) != null)
                    continue;

                UnitPathInfo item = new UnitPathInfo {Unit = customer};
                Pathes.Add(item);
            }
        }
    }
    
    void OnEnable()
    {
        // This subscription is paired with the removal in OnDisable so the static event does not
        // call into a disabled or destroyed spawner.
        EntityBase.OnEntityCreate += FillData;
    }

    void OnDisable()
    {
        EntityBase.OnEntityCreate -= FillData;
    }

    void OnDrawGizmosSelected()
    {

        foreach(var item in Pathes)
        {
            BoxCollider start = item.CustomQuestPoint != null && !item.CustomQuestPoint.IsEmtpy()
                ? item.CustomQuestPoint.GetFirst()
                : PlayerBase.GetFirst();
            BoxCollider end = item.Path.GetFirst();
            if (start != null && end != null)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(start.GetPoint(), end.GetPoint());
            }

            item.Path.DrawGizmos();
        }
    }
}
