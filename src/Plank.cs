using UnityEngine;
using System.Collections;

/// <summary>
/// Description: This just controls planks when debris is spawned or certain crates destroyed.
/// </summary>

public class Plank : MonoBehaviour {
	
	private float rRot;
	private Rigidbody r;
	private int rDir = 1;

	void OnSpawned () {
		r = rigidbody;
		StartCoroutine(Despawn());
		rRot = Random.Range(1000f, 10000f);
		// Random.Range on ints excludes the upper bound: 0 or 1, turned into -1 or 1.
		rDir = Random.Range(0, 2) * 2 - 1;
	}
	IEnumerator Despawn(){
		yield return new WaitForSeconds(4);
		if(gameObject.activeInHierarchy){
			PoolManager.Pools["GameStuff"].Despawn(gameObject.transform);
		}
	}
	void FixedUpdate(){
		// Torque is scaled by the frame time, from 1000 to 10000 before scaling.
		r.AddTorque(new Vector3(0,0,rDir) * rRot * Time.deltaTime);
	}
}
