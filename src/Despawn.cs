/*
 * Lets a pooled object return itself to a pool yieldTime seconds after each spawn. On spawn it can
 * restart a sprite animation and clear and re-enable its particle emission first.
 */
using UnityEngine;
using System.Collections;

public class Despawn : MonoBehaviour 
{
	public float yieldTime;
	public bool playEx;
	public bool gameStuff = true;
	
	public bool particle;
	public bool levelPool;
	
	Transform t;
	
	void OnSpawned()
	{
		t = transform;
		if (playEx)
			GetComponent<tk2dSpriteAnimator>().Play();
		if (particle) {
			particleSystem.Clear();
			particleSystem.enableEmission = true;
		}
		
		StartCoroutine(YieldTime());
	}
	
	IEnumerator YieldTime() 
	{
		yield return new WaitForSeconds(yieldTime);
		// Despawning happens only if the object is still active, so one already returned by other
		// code is left alone.
		if (gameObject.activeInHierarchy) {
			// A "21a" object always goes to FlakPool, whatever its pool flags say.
			if (tag == "21a") {
				PoolManager.Pools["FlakPool"].Despawn(t);
				yield break;
			}
			
			if (particle) 
				particleSystem.enableEmission = false;
			
			// gameStuff is checked before levelPool; with neither flag set, the object goes to
			// FlakPool.
			if (gameStuff)
				PoolManager.Pools["GameStuff"].Despawn(t);
			else if (levelPool)
				PoolManager.Pools["LevelPool"].Despawn(t);
			else if (!levelPool && !gameStuff)
				PoolManager.Pools["FlakPool"].Despawn(t);
		}
	}
}
