/*
 * When changeZ is set, moves the object to z = -4 and sets its z scale to 8 at start, leaving x
 * and y unchanged.
 */
using UnityEngine;

public class EditPos : MonoBehaviour 
{
	public bool changeZ;
	
	void Start () 
	{
		if (changeZ) {
			Transform t = transform;
			t.position = new Vector3(t.position.x, t.position.y, -4);
			t.localScale = new Vector3(t.localScale.x, t.localScale.y, 8);
		}
	}
}
