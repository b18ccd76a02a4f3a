/*
 * Spawns the tutorial popup into "TutorialPool" at a fixed point. It does this either yieldTime
 * seconds after Start, when start is set, or when an object tagged "4a" or "1a" enters this
 * trigger, when trigger is set. Both paths skip spawning while Loader reports loading.
 */
using UnityEngine;
using System.Collections;

public class SpawnTutorialText : MonoBehaviour {
	
	public GameObject tutPopup;
	public float yieldTime = 3f;
	public bool trigger, start;
	
	private bool hasShown;
	private Loader lScript;
	
	// Use this for initialization
	void Start () 
	{
		lScript = GameObject.FindGameObjectWithTag("13a").GetComponent<Loader>();
		if(!hasShown && start)
			StartCoroutine(StartYield());
	}
	
	private IEnumerator StartYield()
	{
		yield return new WaitForSeconds(yieldTime);
		// The key is the level name plus "Tutorial". It is written before the loading check, so it
		// is set even when no popup spawns.
		PlayerPrefs.SetInt(Application.loadedLevelName + "Tutorial", 1);
		
		if(!lScript.loading)
			SpawnTut();

	}

	void OnTriggerEnter(Collider other)
	{
		if(!trigger)
			return;
		
		if(!hasShown && !lScript.loading)
		{
			if(other.gameObject.tag == "4a" || other.gameObject.tag == "1a")
			{
				// Disabling the collider and setting hasShown make the trigger path fire at most
				// once.
				collider.enabled = false;
				hasShown = true;
				SpawnTut();
			}
		}		
	}
	
	private void SpawnTut()
	{
		PoolManager.Pools["TutorialPool"].Spawn(tutPopup.transform, new Vector3(0f, 0f, 2.29f), Quaternion.identity);
	}
}
