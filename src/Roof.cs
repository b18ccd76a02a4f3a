using UnityEngine;

/// <summary>
/// Description: This script turns off collision for the roof due to it being destroyable in Retired Airplane.
/// </summary>

public class Roof : MonoBehaviour {
	
	private bool done;
	
	/// <summary>
	/// After the first hit by a 3a object, the roof moves to the "Tower Supports" layer for good.
	/// </summary>
	void OnCollisionEnter(Collision collision){
		if(collision.gameObject.tag == "3a" && !done){
			done = true;
			gameObject.layer = LayerMask.NameToLayer("Tower Supports");
		}
	}
}
