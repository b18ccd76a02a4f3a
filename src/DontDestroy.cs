using UnityEngine;

public class DontDestroy : MonoBehaviour 
{
	public bool despawnAll;
	public bool reloading;
	
	Transform t;
	
	void Awake() 
	{
		t = transform;
		// Survives scene loads, so pooled children persist across levels.
		DontDestroyOnLoad(t);
	}
	
	public void DespawnAllOb() 
	{
        foreach (Transform i in t) 
		{
			GameObject go = i.gameObject;
			// A "pp" child goes back to LevelPool, every other active child to GameStuff.
			if (go.tag == "pp") {
				PoolManager.Pools["LevelPool"].Despawn(i);
				continue;
			}
			
			if (go.activeSelf) {
				PoolManager.Pools["GameStuff"].Despawn(i);
			}
        }
	}
}
