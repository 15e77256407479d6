// Stand-in for Path-o-logical PoolManager: named SpawnPools that reuse despawned instances of their prefabs.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
	public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
}

public class SpawnPoolsDict
{
	private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

	public SpawnPool this[string poolName]
	{
		get { return pools[poolName]; }
	}

	public bool TryGetValue(string poolName, out SpawnPool spawnPool)
	{
		return pools.TryGetValue(poolName, out spawnPool);
	}

	/// <summary>
	/// Creates a GameObject named poolName holding a new SpawnPool; the pool registers itself under that name.
	/// </summary>
	public SpawnPool Create(string poolName)
	{
		// The GameObject takes poolName as it is, where PoolManager names it poolName followed by
		// "Pool".
		return new GameObject(poolName).AddComponent<SpawnPool>();
	}

	internal void Add(SpawnPool spawnPool)
	{
		pools[spawnPool.poolName] = spawnPool;
	}

	internal void Remove(SpawnPool spawnPool)
	{
		SpawnPool registered;
		if (pools.TryGetValue(spawnPool.poolName, out registered) && registered == spawnPool)
			pools.Remove(spawnPool.poolName);
	}
}

/// <summary>
/// A pool registers in PoolManager.Pools under poolName, or its GameObject's name when poolName is empty.
/// Spawned instances are parented to the pool unless dontReparent is set, then get the OnSpawned(SpawnPool)
/// message; despawned ones get OnDespawned() and are deactivated for reuse.
/// </summary>
public class SpawnPool : MonoBehaviour
{
	public string poolName = "";
	public bool dontReparent;
	public Dictionary<string, PrefabPool> prefabPools = new Dictionary<string, PrefabPool>();

	private readonly List<Transform> spawned = new List<Transform>();

	private void Awake()
	{
		// The name is kept as it stands; PoolManager strips "Pool" and "(Clone)" from the
		// GameObject's name here.
		if (string.IsNullOrEmpty(poolName))
			poolName = gameObject.name;
		PoolManager.Pools.Add(this);
	}

	private void OnDestroy()
	{
		PoolManager.Pools.Remove(this);
	}

	public void CreatePrefabPool(PrefabPool prefabPool)
	{
		prefabPool.spawnPool = this;
		prefabPools[prefabPool.prefab.name] = prefabPool;
		prefabPool.Preload();
	}

	public Transform Spawn(string prefabName)
	{
		PrefabPool prefabPool = prefabPools[prefabName];
		return prefabPool.SpawnInstance(prefabPool.prefab.position, prefabPool.prefab.rotation);
	}

	public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
	{
		PrefabPool prefabPool;
		if (!prefabPools.TryGetValue(prefab.name, out prefabPool))
		{
			prefabPool = new PrefabPool(prefab);
			CreatePrefabPool(prefabPool);
		}
		return prefabPool.SpawnInstance(pos, rot);
	}

	public bool IsSpawned(Transform instance)
	{
		return spawned.Contains(instance);
	}

	public void Despawn(Transform instance)
	{
		if (!spawned.Remove(instance))
			return;
		instance.gameObject.SendMessage("OnDespawned", null, SendMessageOptions.DontRequireReceiver);
		instance.gameObject.SetActive(false);
		if (!dontReparent)
			instance.SetParent(transform, false);
	}

	public void Despawn(Transform instance, float seconds)
	{
		StartCoroutine(DespawnAfter(instance, seconds));
	}

	public void Despawn(Transform instance, Transform parent)
	{
		Despawn(instance);
		instance.SetParent(parent, false);
	}

	private IEnumerator DespawnAfter(Transform instance, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (instance != null)
			Despawn(instance);
	}

	internal Transform Activate(Transform instance, Vector3 pos, Quaternion rot)
	{
		if (!dontReparent)
			instance.SetParent(transform, false);
		instance.position = pos;
		instance.rotation = rot;
		spawned.Add(instance);
		instance.gameObject.SetActive(true);
		instance.gameObject.SendMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
		return instance;
	}
}

public class PrefabPool
{
	public Transform prefab;
	public int preloadAmount = 1;
	public SpawnPool spawnPool;

	private readonly List<Transform> instances = new List<Transform>();

	public PrefabPool(Transform prefab)
	{
		this.prefab = prefab;
	}

	/// <summary>
	/// Reuses an inactive instance, else instantiates the prefab.
	/// </summary>
	public Transform SpawnInstance(Vector3 pos, Quaternion rot)
	{
		instances.RemoveAll(t => t == null);
		Transform instance = instances.Find(t => !t.gameObject.activeSelf && !spawnPool.IsSpawned(t));
		if (instance == null)
			instance = NewInstance();
		return spawnPool.Activate(instance, pos, rot);
	}

	internal void Preload()
	{
		while (instances.Count < preloadAmount)
			NewInstance().gameObject.SetActive(false);
	}

	private Transform NewInstance()
	{
		Transform instance = Object.Instantiate(prefab);
		instance.name = prefab.name;
		if (!spawnPool.dontReparent)
			instance.SetParent(spawnPool.transform, false);
		instances.Add(instance);
		return instance;
	}
}
