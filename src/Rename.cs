using UnityEngine;

/// <summary>
/// Description: This is just for renaming an object to a set name.
/// </summary>

public class Rename : MonoBehaviour {
	
	public string newName;
	
	void Start () {
		// Runs once at start, so a later change to newName has no effect.
		name = newName;
	}
}
