using UnityEngine;

/// <summary>
/// Description: Script to parent one game object to another.
/// </summary>

public class Parent : MonoBehaviour {
	
	public GameObject parentGO;
	private Transform t;
	private Transform pT;
	
	// Use this for initialization
	void Start () {
		t = transform;
		pT = parentGO.transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Reparents every frame, so the parent is restored if anything else detaches this object.
		t.parent = pT;
	}
}
