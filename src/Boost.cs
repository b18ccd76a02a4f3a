using UnityEngine;
using System.Collections;

/// <summary>
/// Boost pad. When the plane flies through it, the level's Control boosts the plane in dir: 1 is
/// speed, 2 one lane up, 3 one lane down. A weapon that meets it sets used.
/// </summary>
public class Boost : MonoBehaviour {

	public int dir = 1;
	public bool used;
	
	private Control c;
	
	void Start () {
		c = GameObject.FindGameObjectWithTag("10a").GetComponent<Control>();
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.gameObject.tag == "1a") {
			c.StartCoroutine(c.Boost(dir));
		}
	}
}
