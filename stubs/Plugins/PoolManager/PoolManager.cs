// Stand-in for PoolManager's pool registry and SpawnPool: not PoolManager; only what the game's scripts call.
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
	public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
}

public class SpawnPool : MonoBehaviour
{
	public string poolName = "";
	private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
	private readonly List<Transform> despawned = new List<Transform>();

	private void Awake()
	{
		PoolManager.Pools[poolName] = this;
	}

	private void OnDestroy()
	{
		SpawnPool registered;
		if (PoolManager.Pools.TryGetValue(poolName, out registered) && registered == this) PoolManager.Pools.Remove(poolName);
	}

	// A despawned clone of the prefab is reused, else a new one is made; it is put under the pool and activated.
	public Transform Spawn(Transform prefab)
	{
		return Spawn(prefab, prefab.position, prefab.rotation);
	}

	public ParticleSystem Spawn(ParticleSystem prefab, Vector3 position, Quaternion rotation)
	{
		return Spawn(prefab.transform, position, rotation).GetComponent<ParticleSystem>();
	}

	private Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
	{
		despawned.RemoveAll(t => t == null);
		Transform clone = despawned.Find(t => prefabOf[t] == prefab);
		if (clone != null) despawned.Remove(clone);
		else
		{
			clone = (Transform)Object.Instantiate(prefab);
			prefabOf[clone] = prefab;
		}
		clone.parent = transform;
		clone.position = position;
		clone.rotation = rotation;
		clone.gameObject.SetActive(true);
		return clone;
	}

	public void Despawn(Transform instance)
	{
		instance.gameObject.SetActive(false);
		if (prefabOf.ContainsKey(instance) && !despawned.Contains(instance)) despawned.Add(instance);
	}
}
