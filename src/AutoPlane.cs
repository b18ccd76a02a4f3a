using UnityEngine;

public class AutoPlane : MonoBehaviour {

	float speed;
	
	Transform t;
	// Use this for initialization
	void Start () {
		t = transform;
		// Each instance moves at its own random speed of 0.1 to 0.3 units per second along its
		// local right axis.
		speed = Random.Range(0.1f, 0.3f);
	}
	
	// Update is called once per frame
	void Update () {
		t.position = t.position + t.right * speed * Time.deltaTime;
	}
}
