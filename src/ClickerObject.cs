/*
 * Keeps every enabled clicker in Existing and runs a clicker's lifecycle. Init stores the group,
 * info, area and spawn box, runs the pop-in from OnInit, and then raises the static OnSpawn. A tap
 * calls Collect only while IsClickable is set. When the object has a Group, Collect first needs
 * ClickerManager to accept the click. It then runs the subclass OnCollected and raises the
 * per-instance and static collect events.
 */
using System;
using Mimenia.SDK;
using UnityEngine;
using Object = UnityEngine.Object;

[DisallowMultipleComponent]
public class ClickerObject : ClickerObjectBase
{
	public static readonly System.Collections.Generic.List<ClickerObject> Existing = new System.Collections.Generic.List<ClickerObject>(20);
	
	public static event Action<ClickerObject> OnSpawn;
	public static event Action<ClickerObject> OnCollect;
	public event Action OnCollectThis;
	
	public ClickerManager.PrefabGroup Group { get; private set; }
	public ClickerManager.ClickerObjectInfo Info { get; private set; }
	public ClickerArea Area { get; private set; }
	public BoxCollider SpawnArea { get; private set; }

	public void Init(ClickerManager.PrefabGroup _group, ClickerManager.ClickerObjectInfo _info, ClickerArea _area, BoxCollider _spawnBox)
	{
		Group = _group;
		Info = _info;
		
		Area = _area;
		SpawnArea = _spawnBox;
		
		OnInit();
		
		OnSpawn.Execute(this);
	}

	public bool Collect()
	{
		if (Group != null)
		{
			// A refused click returns false before OnCollected or any event runs, so the object
			// stays where it is.
			if (!ClickerManager.Instance.DoClick(this))
				return false;
		}
		
		OnCollected();
		
		OnCollectThis.Execute();
		OnCollect.Execute(this);
		
		return true;
	}

	private void OnTap()
	{
		if (IsClickable)
			Collect();
	}

	protected virtual void OnEnable()
	{
		Existing.Add(this);
	}
	
	protected virtual void OnDisable()
	{
		Existing.Remove(this);
	}
}
