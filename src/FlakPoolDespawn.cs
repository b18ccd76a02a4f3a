/*
 * Returns its object to the "FlakPool" pool yieldTime seconds, 1 by default, after Start runs.
 */
using UnityEngine;
using System.Collections;

public class FlakPoolDespawn : MonoBehaviour {

	Transform t;
	
	public float yieldTime = 1.0f;

	void Start () {
		t = transform;

		StartCoroutine(YieldIt());
	}
	
	IEnumerator YieldIt () {
		
		yield return new WaitForSeconds(yieldTime);

		PoolManager.Pools["FlakPool"].Despawn(t);
		
	}
	
}
