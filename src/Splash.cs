/*
 * Shows a splash by fading loadBlocker out, holding for 2s, fading it back in, then loading "Main
 * Menu".
 */
using UnityEngine;
using System.Collections;

public class Splash : MonoBehaviour {

	public tk2dSprite loadBlocker;
	// Use this for initialization
	void Start () {

		StartCoroutine(Fade());
	}
	
	private IEnumerator Fade()
	{
		while(loadBlocker.color.a > 0)
		{
			float colA = loadBlocker.color.a;
			// Alpha changes by 0.05 per frame regardless of frame time, so a full fade from 1 to 0
			// takes about 20 frames.
			colA -= .05f;
			loadBlocker.color = new Color(loadBlocker.color.r, loadBlocker.color.g, loadBlocker.color.b, colA);
			yield return null;
		}
			
		yield return new WaitForSeconds(2);
		
		while(loadBlocker.color.a < 1)
		{
			float colA = loadBlocker.color.a;
			colA += .05f;
			loadBlocker.color = new Color(loadBlocker.color.r, loadBlocker.color.g, loadBlocker.color.b, colA);
			yield return null;
		}
		
		Application.LoadLevel("Main Menu");
	}
}
