using UnityEngine;
using ThinksquirrelSoftware.Thinkscroller;

// Constant motion (useful for common background elements. This situation
// relies on the code being handled somewhere else as you would generally
// want to encapsulate the constant motion in a separate script on a single
// object.
[AddComponentMenu("Thinkscroller Example Project/Constant Scroll")]
public class ConstantScroll : MonoBehaviour
{
	public Vector2 scrollVector = Vector2.one;
	void Update()
	{
		// Scaling by deltaTime makes scrollVector a per-second rate, independent of frame rate.
		Parallax.Scroll(scrollVector*Time.deltaTime);
	}
}
