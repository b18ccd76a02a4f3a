/*
 * Drives floating score text through a four-second pooled life. OnSpawned makes the text
 * transparent and starts Fade. For the first second, Update lerps it toward opaque white at twice
 * fadeSpeed. After a one-second hold, it lerps toward transparent white at fadeSpeed, then the
 * text despawns to "GameStuff".
 */
using UnityEngine;
using System.Collections;

public class ScoreText : MonoBehaviour {
	
	public float fadeSpeed, upSpeed;
	private bool fadeIn = true;
	private bool fadeOut;
	private TextMesh t;
	private Transform tr;
	
	void OnSpawned()
	{
		tr = transform;
		t = GetComponent<TextMesh>();
		Color tC = t.renderer.material.color;
		t.renderer.material.color = new Color(tC.r, tC.g, tC.b, 0);
		fadeIn = true;
		fadeOut = false;
		StartCoroutine(Fade());
    }
	
	
	// Update is called once per frame
	void Update () 
	{
		
		if(fadeIn)
			t.renderer.material.color = Color.Lerp(t.renderer.material.color, new Color(1f, 1f, 1f, 1), fadeSpeed * 2 * Time.deltaTime);
		
		if(fadeOut)
			t.renderer.material.color = Color.Lerp(t.renderer.material.color, new Color(1f, 1f, 1f, 0), fadeSpeed * Time.deltaTime);
		
		// The upward drift runs in every phase at upSpeed units per second along the local up
		// axis.
		tr.position += tr.up * upSpeed * Time.deltaTime;
		
	}
	
	private IEnumerator Fade()
	{
		yield return new WaitForSeconds(1);
		fadeIn = false;
		yield return new WaitForSeconds(1);
		fadeOut = true;
		yield return new WaitForSeconds(2);
		PoolManager.Pools["GameStuff"].Despawn(tr);
	}
}
