/*
 * At start, gives the rigidbody a sideways speed of xFire and a random upward speed between 4 and
 * 6.
 */
using UnityEngine;

public class DirtExplosionFire : MonoBehaviour {
	
	public float xFire;
	
	void Start () {
		Rigidbody r = rigidbody;
		float rand = Random.Range(4f,6f);
		r.velocity = new Vector3(xFire, rand, 0);
	}
}
