/*
 * Handles a pooled scope sprite that shows, fades and despawns, and that snaps onto objects whose
 * tag is in a fixed list. PlayScope hides the crosshairs, shows the scope at full alpha, plays the
 * audio and sprite animation, and starts Fade. OnTriggerEnter starts Freeze, which moves the
 * object onto the matched object and blocks further matches for a short time. OnSpawned resets all
 * of this state, because pool instances are reused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Scope : MonoBehaviour {

	public tk2dSprite crosshairs, scope;
	private bool fade = false;
	public bool frozen = false;
	private Transform _transform;
	private GameObject lastFrozenOb = null;
	private List<string> _tags;
	private bool canCheckTrigger = true;

	void Start ()
	{
		_transform = transform;
		_tags = new List<string>();
		_tags.Add("26a");
		_tags.Add("2a");
		_tags.Add("16a");
		_tags.Add("19a");
		_tags.Add("27a");
		_tags.Add("24a");
		_tags.Add("22a");
		_tags.Add("20a");


	}

	/// <summary>
	/// Puts the scope back to transparent and the crosshairs to opaque. It also clears the freeze
	/// flags so a reused instance can trigger again.
	/// </summary>
	void OnSpawned()
	{
		scope.color = new Color32(255, 0, 0, 0);
		crosshairs.color = new Color(1f,1f,1f,1f);
		fade = false;
		frozen = false;
		lastFrozenOb = null;
		canCheckTrigger = true;
	}

	public void PlayScope()
	{
		StartCoroutine(Fade());
		crosshairs.color = new Color(1f,1f,1f,0f);
		scope.color = new Color32(255, 0, 0, 255);
		audio.Play();
		GetComponent<tk2dSpriteAnimator>().Play();
	}

	/// <summary>
	/// The loop body runs once, because frozen is cleared after the first wait. The timeline is:
	/// frozen from 0 to 0.25s, triggers ignored until 0.45s, and the same object blocked until
	/// 0.65s.
	/// </summary>
	public IEnumerator Freeze()
	{
		_transform.position = new Vector3(lastFrozenOb.transform.position.x, lastFrozenOb.transform.position.y, -10f);
		frozen = true;
		canCheckTrigger = false;
		while(frozen)
		{
			yield return new WaitForSeconds(.25f);
			frozen = false;
			yield return new WaitForSeconds(.2f);
			canCheckTrigger = true;
			yield return new WaitForSeconds(.2f);
			lastFrozenOb = null;
		}
	}

	public bool isFrozen()
	{
		return frozen;
	}

	void OnTriggerEnter(Collider other)
	{
		if(!canCheckTrigger)
			return;

		for(int i=0; i<_tags.Count; i++)
		{
			// Comparing against lastFrozenOb keeps the scope from re-freezing on the object it
			// just left until Freeze clears it.
			if(other.tag == _tags[i] && other.gameObject != lastFrozenOb)
			{
				lastFrozenOb = other.gameObject;
				StartCoroutine(Freeze());
				return;
			}
		}

	}

	private IEnumerator FadeScope()
	{
		while(fade)
		{
			// Only alpha moves. Each frame it is scaled by (1 - 10*deltaTime), so at 60 fps it is
			// multiplied by about 0.83 per frame.
			scope.color = new Color(scope.color.r, scope.color.g, scope.color.b, Color.Lerp(scope.color, new Color(1f,1f,1f,0f), 10f * Time.deltaTime).a);
			yield return null;
		}
	}

	public IEnumerator Fade()
	{
		yield return new WaitForSeconds(.8f);
		
		fade = true;
		StartCoroutine(FadeScope());
		yield return new WaitForSeconds(3f);
		// The pool despawn happens only if the object is still active after the 3.8s total.
		if(gameObject.activeInHierarchy)
			PoolManager.Pools["MissilePool"].Despawn(transform);
	}
}
