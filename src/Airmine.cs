/*
 * Floating mine that pulses three sprites, bobs around its start height and explodes on first
 * contact with a "4a" or "1a" object. Start sets random phase offsets and picks one of two
 * explosion prefabs. MoveYield then takes the Airplane reference from the Control on the "10a"
 * object and enables Update. A "1a" hit also destroys the plane, and every hit ends in the "Waste"
 * pool.
 */
using UnityEngine;

public class Airmine : MonoBehaviour {
	
	public GameObject exp1;
	public GameObject exp2;
	
	public tk2dSprite f1S;
	public tk2dSprite f2S;
	public tk2dSprite f3S;
	
	float timingOffset;
	float fadeTime1 = 0.98f;
	float fadeTime2 = 1.02f;
	float fadeTime3 = 0.8f;
	float floatOffset;
	float speed = 2.0f;
	float height = 0.05f;
	
	Vector3 origPos;
	float figureEightOffset;
	
	GameObject[] exp;
	
	GameObject rEx;
	GameObject plane;
	
	bool destroyed;
	bool canMove;
	
	Transform t;
	
	void Start()
	{
		t = transform;	
		
		timingOffset = Random.value * Mathf.PI/2;		
				
		exp = new GameObject[2];
		exp[0] = exp1;
		exp[1] = exp2;		
		rEx = exp[Random.Range(0, exp.Length)];
		
		origPos = t.position;
		
		// The offset falls between 0.1π and 0.75π rad (about 0.31 to 2.36), so mines bob out of
		// step.
		figureEightOffset = Random.Range(0.2f, 1.5f) * Mathf.PI/2;
					
		MoveYield();		
	}	
			
	// getting stuff for the other script
	Airplane pScript; 
	void MoveYield()
	{
		GameObject controller = GameObject.FindGameObjectWithTag("10a");
		Control cScript = controller.GetComponent<Control>(); 				
		pScript = cScript.pScript; 
		canMove = true;		
	}
	
	void Update() {

		if(canMove)
		{
			// The alpha is sin × factor × 0.3, about ±0.29 for f1S. All three sprites share
			// timingOffset, so they pulse together.
			f1S.color = new Color(f1S.color.r, f1S.color.g, f1S.color.b, Mathf.Sin(Time.time + timingOffset) * fadeTime1 * 0.3f);
			f2S.color = new Color(f2S.color.r, f2S.color.g, f2S.color.b, Mathf.Sin(Time.time + timingOffset) * fadeTime2 * 0.3f);
			f3S.color = new Color(f3S.color.r, f3S.color.g, f3S.color.b, Mathf.Sin(Time.time + timingOffset) * fadeTime3 * 0.3f);
				
			// vertical bobbing movement	
			t.position = new Vector3(t.position.x, origPos.y + Mathf.Sin((Time.time + figureEightOffset) * speed) * height, t.position.z);
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(!destroyed)
		{
			if(other.gameObject.tag == "4a" || other.gameObject.tag == "1a")
			{
				// This is set first so that any further contacts do nothing.
				destroyed = true;
				
				if(other.gameObject.tag == "1a")
				{
					pScript.DestroyPlane();	
				}
				
				PoolManager.Pools["GameStuff"].Spawn(rEx.transform, t.position + new Vector3(0.0f, 0.0f, -1.0f), Quaternion.Euler(0.0f, 0.0f, Random.Range(0, 360)));
				PoolManager.Pools["Waste"].Despawn(t);
			}			
		}
	}
}
