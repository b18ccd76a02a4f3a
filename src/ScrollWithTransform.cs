using UnityEngine;
using ThinksquirrelSoftware.Thinkscroller;
[AddComponentMenu("Thinkscroller Example Project/Scroll With Transform")]
public class ScrollWithTransform : MonoBehaviour
{
	private Transform myTransform;                              // Cached local variables
	private Vector3 oldPosition;
	private Vector3 scrollVector;
	
	void Start()
	{
		myTransform = transform;
	}
	
	// Each frame, calculate the speed (or more specifically, the distance
	// moved) and apply it to Parallax using its native coordinate system
	// (X = horizontal, Y = vertical, auto Z = depth).
	void Update()
	{
		// oldPosition starts at zero, so the first frame scrolls by the full starting position.
		scrollVector = myTransform.position-oldPosition;
		Parallax.Scroll(scrollVector.x, scrollVector.y);
		
		// Stored after scrolling, so the next delta covers only that frame's movement.
		oldPosition = myTransform.position;
	}
}
