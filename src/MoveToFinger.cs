using UnityEngine;

////////////////////////////////////////////////////////////////////////
// This script is just a demonstration of the FingerDown FG event,
// allowing you to track a finger down event anywhere on screen
////////////////////////////////////////////////////////////////////////
public class MoveToFinger : MonoBehaviour
{
	/////////////////////////////////////////////////////
	// register event handler for the FingerDown event
	/////////////////////////////////////////////////////
	void OnEnable()
	{
		FingerGestures.OnFingerDown += OnFingerDown;
	}
	void OnDisable()
	{
		// Unsubscribing on disable stops a disabled object from still following touches.
		FingerGestures.OnFingerDown -= OnFingerDown;
	}

	///////////////////////////////////////////////////
	// event handler - gets called when the user taps
	///////////////////////////////////////////////////
	private void OnFingerDown(int fingerIndex, Vector2 fingerPos)
	{
		transform.position = GetWorldPos(fingerPos);
	}

	// helper function - returns the world position for a given screen position, 
	// sharing the same distance to the camera as this object
	Vector3 GetWorldPos(Vector2 screenPos)
	{
		Camera cam = Camera.main;
		// Depth is the object's z distance from the main camera, so the point lands in the
		// object's plane; e.g. object z 0, camera z -10 gives depth 10.
		return cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, Mathf.Abs(transform.position.z - cam.transform.position.z)));
	}
}
