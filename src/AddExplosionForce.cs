/*
 * Pushes nearby rigidbodies tagged hitTag away from this object, either right after Start when
 * autoStart is set, or once a collision1 object is touched by a "1a", "4a" or "16a" object. Start
 * sets power: a random 3–5 for planes, or 4000 when hitTag is "16a". For collision1 objects it
 * picks the explosion prefab, and oil drums also find the scoring Control on the "10a" object. A
 * hit spawns the explosion, despawns this object after 0.1 s and runs Blow.
 */
using UnityEngine;
using System.Collections;

public class AddExplosionForce : MonoBehaviour {
	
	public float power = 1.2F;								//Default explosion power
	public float upMod = 0.5F;
	public float wait;
	public bool autoStart = true; 							// set this to false, if you want to call the Blow-method from a script
	
	public int rotDir;
	public bool rot;
	public bool collision1;
	public bool change;
	public bool isPlane;
	public bool isOilDrum;
	public bool waste;
	
	public ParticleSystem oilSmoke;
	
	public GameObject exp1;
	public GameObject exp2;
	public GameObject scorePlus;
	
	public string hitTag;
	
	Transform flameT;
	Transform t;
	Transform oilSmokeT;
	Rigidbody r;
	
	GameObject[] randExp;
	GameObject randomExplosion;
	
	bool blown;
	Control c;
	
	void Start()
	{
		t = transform;
		r = rigidbody;
		
		if(isPlane)
		{
			power = Random.Range(3.0f, 5.0f);
		}
		
		if(hitTag == "16a")
		{
			power = 4000.0f;
		}	
					
		if(isOilDrum)
		{				
			flameT = transform.GetComponentInChildren<tk2dSpriteAnimator>().transform;	
			oilSmokeT = oilSmoke.transform;
			StartCoroutine(RotA());		
			c = GameObject.FindGameObjectWithTag("10a").GetComponent<Control>();			
		}
		
		if(collision1)
		{
			randExp = new GameObject[2];
			randExp[0] = exp1;
			randExp[1] = exp2;
						
			// Random.Range with int arguments excludes the upper bound, so the index is 0 or 1.
			randomExplosion = randExp[Random.Range(0, randExp.Length)];
		}
		
		if (autoStart) {
			StartCoroutine (Blow());
		}
	}
	
	IEnumerator RotA()
	{
		while(true)
		{		
			// This runs every frame and overwrites both rotations, resetting whatever rotation the
			// flame and smoke inherit from the drum.
			flameT.rotation = new Quaternion(0.0f, 0.0f, -0.7f, flameT.rotation.w);
			oilSmokeT.rotation = new Quaternion(0.0f, 0.0f, 0.0f, oilSmokeT.rotation.w);
			yield return null;
		}
	}
			
	void OnTriggerEnter(Collider collision)
	{
		if(collision1 && !blown)
		{
			string otherTag = collision.gameObject.tag;			
			
			if(otherTag == "1a" || otherTag == "4a" || otherTag == "16a")
			{
				PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform, t.position + new Vector3(0.0f, 0.0f, -0.2f), Quaternion.identity); 
			
				if(isOilDrum)
				{
					oilSmoke.enableEmission = false;
					oilSmoke.transform.parent = null;
					c.enemiesScore += 200;
					Transform myScore = PoolManager.Pools["GameStuff"].Spawn(scorePlus.transform, t.position + new Vector3(0.0f, 0.0f, -8.0f), Quaternion.identity);
					TextMesh score = myScore.gameObject.GetComponent<TextMesh>();
					score.text = "+200";
				}
			
				if(!waste)
				{
					PoolManager.Pools["GameStuff"].Despawn(t, 0.1f);
				}
				else
				{
					PoolManager.Pools["Waste"].Despawn(t, 0.1f);
				}
				
				// This is set before Blow so that later trigger hits fail the !blown check.
				blown = true;
				
				StartCoroutine(Blow());
			}			
		}		
	}

	public IEnumerator Blow()
	{
		yield return new WaitForSeconds(wait);
		
		Vector3 explosionPos = t.position;
		
		// Applies an explosion force to all nearby rigidbodies tagged with hitTag.
		Collider[] colliders = Physics.OverlapSphere(explosionPos, 1.5F);
		foreach (Collider hit in colliders) {
			// Unity's bool conversion skips colliders that have been destroyed.
			if (!hit) continue;
		
			if (hit.rigidbody && hit.rigidbody.tag == hitTag)
				{
					// The 1.5 radius matches the overlap sphere, and upMod raises the push point
					// so bodies are also thrown upward.
					hit.rigidbody.AddExplosionForce(power, explosionPos, 1.5F, upMod);
					if (change) {
						// With change on, each matching body costs one frame before it is retagged
						// "36a", so n bodies take n frames.
						yield return null;
						hit.tag = "36a";
					}
				}
		}

		if(rot)
		{
			yield return new WaitForSeconds(2.0f);
			rot = false;
		}
	}
	
	void FixedUpdate () {
		if (rot)
		{
			// Inside FixedUpdate, Time.deltaTime equals the fixed step. For example, rotDir 100 at
			// 0.02 s adds a torque of 2 on z each step, until Blow clears rot 2 s after its blast.
			r.AddTorque(new Vector3(0.0f, 0.0f, 1.0f) * rotDir * Time.deltaTime);
		}
	}
}
