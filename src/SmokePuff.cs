/*
 * Animates a pooled smoke puff. OnSpawned sets alpha to 0.6, can randomize the scale, and picks a
 * spin rate. Update spins it and slowly grows it toward (4, 4, 1). Fade starts the alpha fade
 * after 0.25s and despawns the puff after another 4s, if it is active and despawn is set.
 */
using UnityEngine;
using System.Collections;

public class SmokePuff : MonoBehaviour {

	public float fadeSpeed;
	public bool scale;
	private float dRot;
	private GameObject dSmoke;
	private tk2dSprite dSprite;
	public int minScale = 2;
	public int maxScale = 3;
	private bool fade;
	private Transform t;
	public bool despawn = true;
	
	void OnSpawned()
	{
		fade = false;
		
		dSmoke = gameObject;
		t = dSmoke.transform;
		dSprite = dSmoke.GetComponent<tk2dSprite>();
		
		dSprite.color = new Color(1f, 1f, 1f, .6f);
		
		if(scale)
			dSprite.scale = new Vector3(Random.Range((float)minScale,maxScale), Random.Range((float)minScale,maxScale), dSprite.scale.z);
		
		// The spin rate is -50 to 50 degrees per second. Update applies it negated.
		dRot = Random.Range(-50f, 50f);
		
		StartCoroutine(Fade());
	}


	// Update is called once per frame
	void Update () {

		t.Rotate(new Vector3(0f, 0f, 1f) * - dRot * Time.deltaTime);
		
		// The growth is a lerp at rate 0.2*deltaTime, so each frame closes about 0.33% of the gap
		// at 60 fps.
		dSprite.scale = Vector3.Lerp(dSprite.scale, new Vector3(4f, 4f, 1f), (0.2f * Time.deltaTime));
	}
	
	private IEnumerator FadeOut()
	{
		while(fade)
		{
			// Only alpha changes, moving by fadeSpeed*deltaTime of the remaining amount each
			// frame. The loop runs until the object deactivates, which stops its coroutines.
			dSprite.color = new Color(dSprite.color.r, dSprite.color.g, dSprite.color.b, Color.Lerp(dSprite.color, new Color(1f,1f,1f,0f), fadeSpeed * Time.deltaTime).a);
			
			yield return null;
		}
	}
	
	private IEnumerator Fade()
	{
		
		yield return new WaitForSeconds(0.25f);
		
		fade = true;
		StartCoroutine(FadeOut());
		yield return new WaitForSeconds(4f);
		if(dSmoke.activeInHierarchy && despawn)
			PoolManager.Pools["GameStuff"].Despawn(t);
	}
}
