using UnityEngine;
using System.Collections;

/// <summary>
/// One falling piece; the first qualifying hit frees it and breaks the whole bridge.
/// </summary>
public class BridgeParts : MonoBehaviour
{
	public Collider col;
	//	reference bits
	private Bridge bridgeScript;
	private bool destroyed;
	private Control control;
	
	void Start()
	{
		
		bridgeScript = transform.parent.GetComponent<Bridge>();
		//	get the collider
		col = GetComponentInChildren<BoxCollider>();
		//	find controller
		//	set init values
		GameObject controller = GameObject.FindGameObjectWithTag("10a");
		control = controller.GetComponent<Control>();
	}
	IEnumerator OnTriggerEnter( Collider _collision)
	{	
		if(!destroyed)
		{
			if(_collision.gameObject.tag == "4a")//	if the bridge is destroyed do the 'break' script
			{
				destroyed = true;
				Do();
			}
			else if(_collision.gameObject.tag == "1a")//	here for bridge breaking opportunities, but is much harder to tell, so is used in specific conditions
			{
				// Nosedive contact waits a short delay before breaking, so the player dips into
				// the span first.
				if(control.noseDive)	//	only works when the player is nosediving
				{
					yield return new WaitForSeconds(0.05f);
					// Set after the wait, so another trigger in that time can also run the break.
					destroyed = true;
					Do();
				}
			}
		}
		
	}
	void Do()
	{
	
		rigidbody.isKinematic = false;
		rigidbody.WakeUp();	//wake me up
		bridgeScript.Destroy();
	}
}
