/*
 * Flashes a text with a dark backing sprite while Control reports autoLandText and the plane is
 * intact, then fades both out. Start hides them and finds Control, and Do must be started as a
 * coroutine by a caller.
 */
using UnityEngine;
using System.Collections;

public class AutoLandText : MonoBehaviour {

	public Control c;
	
	int speed = 20;
	
	tk2dSprite black;
	
	Material mat;

	// Use this for initialization
	void Start () {
		transform.position = new Vector3(transform.position.x, -0.96f, transform.position.z);
		GameObject ground = GameObject.FindGameObjectWithTag("10a");
		c = ground.GetComponent<Control>();
		mat = GetComponent<TextMesh>().renderer.material;
		mat.color = new Color(1, 1, 1, 0);
		
		black = GetComponentInChildren<tk2dSprite>();
		black.color = new Color(0, 0, 0, 0);
	}
	
	public IEnumerator Do () {
		while (c.autoLandText==true && c.planeDestroyed==false) {
			// The sine gives an alpha from -1 to 1 with a period of about 0.31 seconds, so the
			// text blinks rather than staying lit.
			mat.color = new Color(1, 1, 1, Mathf.Sin(Time.time * speed) * 1);
			
			if(black.color.a < 1) {
				black.color = new Color(0, 0, 0, black.color.a + 0.1f);
			}
			yield return null;
		}
		
		while(gameObject.activeInHierarchy) {
			// The text alpha follows the sprite's, so both fade together. The loop runs until the
			// object is deactivated.
			mat.color = new Color(1, 1, 1, black.color.a - 0.1f);
			black.color = new Color(0, 0, 0, black.color.a - 0.2f);
			yield return null;
		}
	}
}
