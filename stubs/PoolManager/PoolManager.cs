// Stand-in for the PoolManager asset, written from the game's calls: each SpawnPool registers by
// name in PoolManager.Pools on Awake and leaves when destroyed. Spawn reuses a despawned copy of
// the prefab, or makes one with Instantiate and despawns it once first (as a preloading pool
// does), then places it under the pool, activates it and broadcasts OnSpawned. Despawn broadcasts
// OnDespawned, deactivates the object and parents it under the pool, now or some seconds later;
// an object the pool did not spawn is taken in the same way.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
	public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
}

public class SpawnPool : MonoBehaviour
{
	public string poolName;
	readonly List<(Transform prefab, Transform instance)> instances = new List<(Transform, Transform)>();

	void Awake() => PoolManager.Pools[poolName] = this;

	void OnDestroy()
	{
		if (PoolManager.Pools.TryGetValue(poolName, out SpawnPool p) && ReferenceEquals(p, this)) PoolManager.Pools.Remove(poolName);
	}

	public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
	{
		instances.RemoveAll(i => !i.instance);
		Transform t = instances.Find(i => ReferenceEquals(i.prefab, prefab) && !i.instance.gameObject.activeSelf).instance;
		if (t == null)
		{
			t = ((GameObject)Object.Instantiate(prefab.gameObject)).transform;
			instances.Add((prefab, t));
			t.gameObject.SetActive(true);
			Despawn(t);
		}
		Host.Print($"spawn {poolName} {prefab.name}");
		t.parent = transform;
		t.position = pos;
		t.rotation = rot;
		t.gameObject.SetActive(true);
		t.gameObject.BroadcastMessage("OnSpawned");
		return t;
	}

	public void Despawn(Transform instance)
	{
		if (!instances.Exists(i => ReferenceEquals(i.instance, instance))) instances.Add((null, instance));
		instance.gameObject.BroadcastMessage("OnDespawned");
		instance.gameObject.SetActive(false);
		instance.parent = transform;
	}

	public void Despawn(Transform instance, float seconds) => StartCoroutine(DespawnLater(instance, seconds));

	IEnumerator DespawnLater(Transform instance, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (instance) Despawn(instance);
	}
}
