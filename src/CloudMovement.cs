using UnityEngine;
// Subtle, random motion for the clouds to make them feel a bit more alive.
[AddComponentMenu("Thinkscroller Example Project/Cloud Movement")]
public class CloudMovement : MonoBehaviour
{
	void Update()
	{
		// The step follows sin(time), so the motion changes direction every π seconds.
		transform.position += Vector3.up*Mathf.Sin(
			Time.time)*0.005f;
	}
}
