using UnityEngine;
using System.Collections;

/// <summary>
/// Parent of the physics pieces; breaks at most once and reports to the level tally.
/// </summary>
public class Bridge : MonoBehaviour
{
	public GameObject scorePlus;
	private Component[] bridgeParts;
	private GameObject controller;
	private bool destroyed;
	private Control cS;

	void Start()
	{
		//set z
		Transform xForm = transform;
		xForm.position = new Vector3(xForm.position.x, xForm.position.y, -0.5f);
		
		//	set dynamic array of bridge parts
		bridgeParts = GetComponentsInChildren<Rigidbody>();
		
		//	find controller
		//	set init values
		controller = GameObject.FindGameObjectWithTag("10a");
		cS = controller.GetComponent<Control>();
	}
	public void Destroy()
	{
		// Guard so every piece calling in counts the bridge once and spawns one popup.
		if(!destroyed)
		{
			destroyed = true;
			cS.bridgesDestroyed++;
		
			//	spawn score popup from pool manager
			Transform spawn = PoolManager.Pools["GameStuff"].Spawn(scorePlus.transform, transform.position + new Vector3(0 , 0.5f, -8), Quaternion.identity);
			spawn.gameObject.GetComponent<TextMesh>().text = "-1000";
			StartCoroutine(Do());
		}
	}
	IEnumerator Do()
	{
		// Frees one piece per frame, so pieces drop in sequence rather than together.
		foreach(Rigidbody parts in bridgeParts)
		{
			BridgeParts bridgePartScript = parts.GetComponent<BridgeParts>(); //	get a reference to this piece of bridge
			// As triggers the pieces fall through the world instead of piling up.
			bridgePartScript.col.isTrigger = true;	//	deactivate the collider
			parts.isKinematic = false;    	//	dynamic
			parts.WakeUp();					//	wake up
			yield return null;
		}
	}
}
