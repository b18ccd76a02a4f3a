using UnityEngine;

/// <summary>
/// Description: Makes sure that all cockpit parts are properly positioned when retiring new plane.
/// </summary>

public class PlaneParts : MonoBehaviour {
	
	private GameObject[] planeParts;
	private Vector3[] pos;
	
	private bool gotPos;
	
	/// <summary>
	/// The first despawn records the positions of all objects tagged 15a. Later despawns move them
	/// back to those positions.
	/// </summary>
	void OnDespawned(){
		if(gotPos){
			for(int i = 0; i < planeParts.Length; i++){
				planeParts[i].transform.position = pos[i];
			}
		}
		else{
			planeParts = GameObject.FindGameObjectsWithTag("15a");
			pos = new Vector3[planeParts.Length];
			for(int i = 0; i < planeParts.Length; i++){
				pos[i] = planeParts[i].transform.position;
			}
			gotPos = true;
		}
	}
}
