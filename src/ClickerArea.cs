/*
 * Spawns pooled clicker objects at random points inside box colliders, keeping at most MaxCount of
 * them tracked. Activate builds a flat list of group and clicker-entry pairs on its first call,
 * then spawns either one random entry or, after shuffling, one entry per frame through a
 * coroutine. Each spawn checks the group's AvailableCount and MaxCount, looks for a position away
 * from existing clickers, initializes the clicker and counts a usage on its group. Deactivate and
 * Clear shrink the tracked list. Groups are saved as an array of group index and collider pairs
 * and are rebuilt from it after deserialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Candlelight;
using UnityEngine;

[ExecuteInEditMode]
public class ClickerArea : MonoBehaviour, ISerializationCallbackReceiver
{
    [CanBeNull]
    [SerializeField]
    private ClickerManager owner;
    
    [PropertyBackingField(typeof(ClickerArea), "Index")]
    [SerializeField]
    private int index = -1;

    [Tooltip("Максимальное число сгенерированных кликеров")]
    public int MaxCount = 5;

    private List<ParsedInfo> info;
    private List<ClickerObject> objects;
    private Coroutine activationRoutine;
    
    [HideInInspector]
    [SerializeField]
    private Savedata[] groupIndexes = new Savedata[0];
    
    [SerializeField]
    public List<ClickerGroup> Groups = new List<ClickerGroup>();
    
    public ClickerManager Owner { get { return owner; } }
    /// <summary>
    /// Reading Index hands out an id from the owner the first time, while it is still -1; with no
    /// owner it stays -1.
    /// </summary>
    public int Index { get { if (index == -1 && owner != null) index = owner.GetNextId(); return index; } }
    public int Count { get { return objects != null ? objects.Count : 0; } }

    public void Activate(bool _onlyOne = false)
    {
        if(Groups.Count == 0) return;
        
        // The lists are built only while info is null, with one ParsedInfo for each clicker entry
        // of each group.
        if (info == null)
        {
            objects = new List<ClickerObject>(MaxCount);
            info = new List<ParsedInfo>(Groups.Count * 4);
            foreach (ClickerGroup clickerGroup in Groups)
            {
                foreach (ClickerManager.ClickerObjectInfo clickerObjectInfo in clickerGroup.Group.Clickers)
                {
                    info.Add(new ParsedInfo(clickerGroup, clickerObjectInfo));
                }
            }
        }
        
        int count = objects.Count;
        if (count >= MaxCount) return;
        
        // With MaxCount 5 and 4 tracked, only one slot is left, so one random entry is spawned
        // directly and no coroutine is started.
        if (_onlyOne || MaxCount - count == 1)
        {
            this.Activate(info.GetRandom());
            return;
        }

        info.Shuffle();

        // Stopping the previous routine keeps only one walk over info running.
        if (activationRoutine != null) StopCoroutine(activationRoutine);
        activationRoutine = StartCoroutine(activeRoutine());
    }

    private IEnumerator activeRoutine()
    {
        // Entries are tried one per frame, and once MaxCount is reached the private Activate
        // returns at once for the rest.
        foreach (ParsedInfo parsedInfo in info)
        {
            this.Activate(parsedInfo);
            yield return null;
        }
    }
    
    private void Activate(ParsedInfo _info)
    {
        int available = _info.Group.Group.AvailableCount;
        if(available <= 0 || objects.Count >= MaxCount) return;
        
        // The pool is asked for the entry's own prefab name when its Object is a ClickerObject,
        // otherwise for the manager's DefaultObject name.
        ClickerObject clicker = PoolManager.Pools["clickers"].Spawn(_info.Info.Object is ClickerObject ? _info.Info.Object.name : Owner.DefaultObject.name).GetComponent<ClickerObject>();
        
        Transform tr = clicker.transform;
        BoxCollider boundBox = _info.Group.GetCollider();
        
        tr.SetParent(transform);
        // Each placement that lands within one unit of a tracked clicker (sqrMagnitude <= 1) uses
        // up one retry. After four such hits, a fifth point is taken without being checked.
        sbyte iterCount = 4;
        bool needIter;
        do
        {
            needIter = false;
            tr.position = boundBox.GetRandomPoint();
            
            if(iterCount <= 0) break;
            
            foreach (ClickerObject existing in objects)
            {
                if ((existing.transform.position - tr.position).sqrMagnitude > 1) continue;
                
                needIter = true;
                --iterCount;
                break;
            }
        } while (needIter);
        
        clicker.Init(_info.Group.Group, _info.Info, this, boundBox);
        
        _info.Group.Group.Usages++;
        objects.Add(clicker);
    }

    public void Deactivate(ClickerObject _obj)
    {
        // This only stops tracking the clicker, which frees a slot for later Activate calls.
        objects.Remove(_obj);
    }

    public void Clear()
    {
        // Before the first Activate, objects is null, so there is nothing to clear.
        if(objects == null) return;
        
        foreach (ClickerObject clickerObject in objects)
        {
            Destroy(clickerObject.gameObject);
        }
        objects.Clear();
    }

    #region serialization

    /// <summary>
    /// A group is saved as its index plus collider, and a null group is stored as -1 and null.
    /// </summary>
    [Serializable]
    private struct Savedata
    {
        public int GroupIndex;
        public BoxCollider Collider;

        public Savedata(int _groupIndex, BoxCollider _collider)
        {
            this.GroupIndex = _groupIndex;
            this.Collider = _collider;
        }

        public Savedata(ClickerGroup _group)
        {
            if(_group == null)
            {
                this.GroupIndex = -1;
                this.Collider = null;
            }
            else
            {
                this.GroupIndex = _group.GroupIndex;
                this.Collider = _group.Collider;
            }
        }
    }

    public void OnBeforeSerialize()
    {
        // Reading Index here makes sure an id is assigned before the field is written out.
        index = Index;
        
        groupIndexes = new Savedata[Groups.Count];
        for (int i = 0; i < Groups.Count; i++)
        {
            groupIndexes[i] = new Savedata(Groups[i]);
        }
    }

    public void OnAfterDeserialize()
    {
        // Without an owner, Groups keeps whatever was deserialized into it.
        if (owner == null) return;
        
        Groups = new List<ClickerGroup>(groupIndexes.Length);
        foreach (Savedata savedata in groupIndexes)
        {
            Groups.Add(new ClickerGroup(this, savedata.GroupIndex, savedata.Collider));
        }
    }

    #endregion

    /// <summary>
    /// Holds a group index and resolves the matching PrefabGroup through the owning area's manager
    /// when it is first needed.
    /// </summary>
    public class ClickerGroup
    {
        [SerializeField]
        private ClickerArea owner;
        private ClickerManager.PrefabGroup cached;
        
        [SerializeField]
        [CanBeNull]
        public BoxCollider Collider;
        
        [SerializeField]
        private int groupIndex = -1;

        public ClickerGroup(ClickerArea _owner)
        {
            this.owner = _owner;
            this.Group = null;
            this.Collider = null;
        }

        public ClickerGroup(ClickerArea _owner, int _index, BoxCollider _cldr)
        {
            this.owner = _owner;
            this.groupIndex = _index;
            this.Collider = _cldr;
        }

        public ClickerGroup(ClickerArea _owner, ClickerManager.PrefabGroup _group, BoxCollider _cldr)
        {
            this.owner = _owner;
            this.Group = _group;
            this.Collider = _cldr;
        }

        public ClickerManager.PrefabGroup Group
        {
            get 
            { 
                // A null lookup result is not cached, so the next read looks it up again.
                if(cached == null) cached = owner != null ? owner.Owner.FindGroup<ClickerManager.PrefabGroup>(groupIndex) : null;
                return cached;
            }
            set
            {
                int newVal = value != null ? value.Index : -1;
                // Assigning a group with the same index keeps the cached value. A different index
                // clears the cache, so the next read resolves it again.
                if(newVal == groupIndex) return;
                
                groupIndex = newVal;
                cached = null;
            }
        }

        public int GroupIndex { get { return groupIndex; } }

        public BoxCollider GetCollider()
        {
            // Without its own collider, each call can return the zone border of a different random
            // unlocked area.
            return (Collider != null ? Collider : AreaManager.instance.AreasUnlocked.GetRandom().ZoneBorder);
        }
    }
    
    /// <summary>
    /// Pairs one clicker entry with the group it came from, so a spawn knows both.
    /// </summary>
    private class ParsedInfo
    {
        public ClickerGroup Group;
        public ClickerManager.ClickerObjectInfo Info;

        public ParsedInfo(ClickerGroup _group, ClickerManager.ClickerObjectInfo _info)
        {
            this.Group = _group;
            this.Info = _info;
        }
    }
}
