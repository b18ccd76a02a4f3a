/*
 * Runs one plane from launch to crash or stop. Start picks one random explosion, crack, sheep clip
 * and tower-hit clip from the inspector sets, fades the engine in after two seconds and renames
 * the object after 0.2 seconds. Update tilts the plane while landing, adds airtime as it crosses
 * between two x bands, and during a nose dive pushes Control's xVel and darkens the smoke.
 * Tag-keyed collisions and triggers either report a touchdown to Control, start a nose dive or
 * call DestroyPlane, which spawns pooled effects, notifies Control and despawns the plane. The
 * exploded, touched, destroyed and stopped flags keep each of these from running twice.
 */
using UnityEngine;
using System.Collections;

public class Airplane : MonoBehaviour {

	// sounds
	public AudioClip sheep1;
	public AudioClip sheep2;
	public AudioClip sheep3;
	public AudioClip sheep4;
	public AudioClip towerHit1;
	public AudioClip towerHit2;
	public AudioClip towerHit3;
	public AudioClip bombRelease1;
	public AudioClip bombRelease2;
	public AudioClip bombReset1;
	public AudioClip bombReset2;
	public AudioClip bombReset3;
	public AudioClip bombReset4;
	public AudioClip shitSheep;
	public AudioClip engineSplutter;
	public AudioSource splutterSource;
	public AudioSource releaseBomb;
	public AudioSource resetBomb;
	public AudioSource towerHitAud;
	public AudioSource sheepAud;
	
	/// <summary>
	/// The release and reset arrays are drawn from on every ReleaseBomb call, while the sheep and
	/// tower-hit clips are picked only once in Start.
	/// </summary>
	AudioClip[] randReset;
	AudioClip[] randRelease;
	AudioClip[] towerHits;
	AudioClip[] sheeps;
	AudioClip[] randSound;
	AudioClip randomSound;
	AudioClip towerHitSound;
	AudioClip randSheep;
	AudioClip rSheep;
	
	public ParticleSystem smoke;
	public ParticleSystem noseDive;
	public ParticleSystem planeExpPart;
	public GameObject exp1;
	public GameObject exp2;
	public GameObject brownDirt;
	public GameObject blackDirt;
	public GameObject crack1;
	public GameObject crack2;
	public GameObject crack3;
	public GameObject crack4;
	public GameObject planeParts;
	public GameObject towerSpray;
	
	GameObject[] cracks;
	GameObject[] rExp;
	GameObject rCrack;
	GameObject exp;
	
	GameObject groundCollider;
	/// <summary>
	/// The bools start false and are only set here, except justTouched, which TouchPlane clears
	/// again.
	/// </summary>
	bool exploded;
	bool noseDiveStart;
	bool touched;
	bool destroyed;
	bool played2;
	bool touchedDown;
	bool passedMiddle;
	bool justTouched;
	bool slowing;
	bool stopped;
	
	/// <summary>
	/// Grows by 250 each time the plane crosses from one x band to the other in Update.
	/// </summary>
	public int airtime;
	
	public bool landing;
	
	Transform t;
	
	Rigidbody r;
	
	AudioSource aud;
	
	Control controlScript;
	
	void Start () {
		r = rigidbody;
		t = transform;
		aud = audio;
		// Start needs an object tagged "10a" that carries Control. If none exists,
		// FindGameObjectWithTag returns null and the next line throws.
		groundCollider = GameObject.FindGameObjectWithTag("10a");
		controlScript = groundCollider.GetComponent<Control>();
		
		rExp = new GameObject[2];
		rExp[0] = exp1;
		rExp[1] = exp2;
		// The int overload of Random.Range excludes its upper bound, so with two entries this
		// yields index 0 or 1.
		exp = rExp[Random.Range(0, rExp.Length)];
		
		cracks = new GameObject[4];
		cracks[0] = crack1;
		cracks[1] = crack2;
		cracks[2] = crack3;
		cracks[3] = crack4;
		rCrack = cracks[Random.Range(0, cracks.Length)];
		
		sheeps = new AudioClip[4];
		sheeps[0] = sheep1;
		sheeps[1] = sheep2;
		sheeps[2] = sheep3;
		sheeps[3] = sheep4;
		rSheep = sheeps[Random.Range(0, sheeps.Length)];
		
		towerHits = new AudioClip[3];
		towerHits[0] = towerHit1;
		towerHits[1] = towerHit2;
		towerHits[2] = towerHit3;
		
		randRelease = new AudioClip[2];
		randRelease[0] = bombRelease1;
		randRelease[1] = bombRelease2;
		
		randReset = new AudioClip[4];
		randReset[0] = bombReset1;
		randReset[1] = bombReset2;
		randReset[2] = bombReset3;
		randReset[3] = bombReset4;
		
		// Picked once per plane, so TouchPlane's wait always matches the clip that plays on each
		// tower hit.
		towerHitSound = towerHits[Random.Range(0, towerHits.Length)];
		
		// Stopped here and started again two seconds later by the Audio coroutine.
		aud.Stop();
		StartCoroutine(Name());
		StartCoroutine(Audio ());
		
		smoke.Clear();
		smoke.Play();
		
	}

	IEnumerator Audio() {
		yield return new WaitForSeconds(2f);
		aud.Play();
	}
	
	IEnumerator Name () {
		yield return new WaitForSeconds(0.2f);
		name = "Airplane";
	}
	
	void Update () {
		
		if(!touchedDown) {
			if(!controlScript.noseDive) {
				
				if(landing==true) {
					if(transform.position.y > 0.055f) {
						// Only the z part of the slerped rotation is taken, and x, y and w stay as
						// they were. Above y 0.055 the plane eases toward -40 degrees at rate 2;
						// at or below that height it eases toward 20 degrees at rate 4 and sets
						// slowing.
						transform.rotation = new Quaternion(transform.rotation.x, 
											transform.rotation.y, 
											Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 0, -40), Time.deltaTime*2f).z,
											transform.rotation.w);
					} else {
						transform.rotation = new Quaternion(transform.rotation.x, 
											transform.rotation.y, 
											Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 0, 20), Time.deltaTime*4f).z,
											transform.rotation.w);
						if(slowing==false) {
							slowing = true;
						}
					}
				}
				
				// The two bands alternate. For example, x at 0.5 with passedMiddle false adds 250
				// and sets the flag; nothing more is added until x lies between -1.72 and -0.038,
				// which adds 250 again and clears it. Positions outside both bands add nothing.
				if(passedMiddle==false) {
					if(transform.position.x > -0.038f) {
						if(transform.position.x < 1.7f) {
							airtime = airtime + 250;
							passedMiddle = true;
						}
					}
				} else if(passedMiddle==true) {
					if(transform.position.x < -.038f) {
						if(transform.position.x > -1.72f) {
							airtime = airtime + 250;
							passedMiddle = false;
						}
					}
				}
				
			}
		}
		
			
	
		// Each frame eases Control's xVel toward startXVel+1, the trail's colour toward opaque
		// black and its size toward the nose-dive particle size.
		if(noseDiveStart==true) {
			controlScript.xVel = Mathf.Lerp(controlScript.xVel, controlScript.startXVel+1, 2*Time.deltaTime);
			smoke.startColor = Color.Lerp(smoke.startColor, new Color(0, 0, 0, 1), 1*Time.deltaTime);
			smoke.startSize = Mathf.Lerp(smoke.startSize, noseDive.startSize, 1*Time.deltaTime);
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		string hitTag = collision.gameObject.tag;
		if(controlScript.noseDive==false) {
			// The first contact with "3a" or "25a" outside a nose dive sets touchedDown once. It
			// tilts the smoke to 350 degrees on x and runs TouchDown as a coroutine on the Control
			// object.
			if(hitTag == "3a" || hitTag == "25a") {
				if(touchedDown==false) {
					touchedDown = true;
					smoke.transform.eulerAngles = new Vector3(350, smoke.transform.eulerAngles.y, smoke.transform.eulerAngles.z);
					controlScript.StartCoroutine(controlScript.TouchDown());
				}
			}
		}
		
		
		if(exploded==false) {
			if(stopped==false) {
	
				if(hitTag=="6a") {
					// "6a" destroys the plane only when y lies outside the band from -0.76 to
					// -0.68; inside that band the contact is ignored. The trigger handler uses the
					// same check.
					if(transform.position.y > -0.68f || transform.position.y < -0.76f) {
	 					exploded = true;
						DestroyPlane();
					}
				}
				
				// Striking "3a" during a nose dive spawns brown dirt, blows any Crater on the hit
				// object, and destroys the plane.
				if(hitTag=="3a" && controlScript.noseDive==true) {
					PoolManager.Pools["GameStuff"].Spawn(brownDirt.transform, transform.position + new Vector3(0f, -0.02f, -0.1f), Quaternion.identity); 
					if(collision.gameObject.GetComponent<Crater>()) {
						Crater _crater = collision.gameObject.GetComponent<Crater>();
						_crater.StartCoroutine(_crater.Blow());
					}
					exploded = true;
					DestroyPlane();
	
				} else if(touched==false) {
					if(controlScript.noseDive==false) {
					if(hitTag=="3a" || hitTag=="25a") {
						// The first ground contact freezes z movement and all rotation. Freeze
						// then frees z rotation after 0.2 seconds so the plane can still tip. This
						// step also marks Control.touchedGround, plays the splutter and starts
						// thinning the smoke.
						r.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
						StartCoroutine(Freeze());
						touched = true;
						controlScript.touchedGround = true;
						splutterSource.clip = engineSplutter;
						splutterSource.Play();
						StartCoroutine(LerpSmoke());
					}
					}
				}	
				// These tags destroy the plane on contact whenever it has neither exploded nor
				// stopped.
				if(hitTag=="16a" || hitTag=="26a" || hitTag == "24a") {
					exploded = true;
					DestroyPlane();
				}
			}
		}
	}

	/// <summary>
	/// Declared as IEnumerator, which Unity allows for trigger handlers, so one branch can wait
	/// before destroying.
	/// </summary>
	IEnumerator OnTriggerEnter (Collider other) {
		string oT = other.gameObject.tag;
		// Before touchdown, a "2a" hit plays the tower clip and starts the nose dive. justTouched
		// blocks repeats until TouchPlane clears it. After touchdown, the same tag destroys the
		// plane.
		if(oT == "2a") {
			if(touched==false) {
				if(justTouched==false) {
					justTouched = true;
					towerHitAud.clip = towerHitSound;
					towerHitAud.Play();
					StartCoroutine(TouchPlane(towerHitSound.length));
					StartCoroutine(Nose());
				}
			} else {
				DestroyPlane();
				yield break;
			}
		}
		if(oT == "6a") {
			if(transform.position.y > -0.68f || transform.position.y < -0.76f) {
				if(stopped==false) {
					if(exploded==false) {
						// Assumes the "6a" collider has a parent. The plane is destroyed only if
						// that parent's Crater is already blown.
						GameObject par = other.transform.parent.gameObject;
						if(par.GetComponent<Crater>()) {
							Crater _crater = par.GetComponent<Crater>();
							if(_crater.blown==true) {
								exploded = true;
								DestroyPlane();
								yield break;
							}
						}
					}
				}
			}
		} else if(oT == "11a") {
			if(other.GetComponent<Boost>()) {
				other.GetComponent<Boost>().used = true;
			}
		} else if(oT == "19a" || oT == "20a" || oT == "21a" || oT == "22a" || oT == "27a") {
			// exploded is set before the 0.1-second wait, so collision branches can't destroy the
			// plane again in the meantime.
			exploded = true;
			yield return new WaitForSeconds(0.1f);
			DestroyPlane();
		}
	}
	
	/// <summary>
	/// noseDiveStart makes this run once. The engine volume drops by 0.1 per frame, so from 1 it
	/// fades in about ten frames. The engine then switches to the splutter at full volume and black
	/// dirt is spawned. After one second the nose smoke starts transparent and fades in, and
	/// Control's sound counter is set to 5.
	/// </summary>
	IEnumerator Nose() {
		if(noseDiveStart==false) {
			noseDiveStart = true;
			controlScript.noseDive = true;
			
			while(aud.volume>0) {
				aud.volume = aud.volume-0.1f;
				yield return null;
			}
			aud.clip = engineSplutter;
			aud.volume = 1;
			aud.Play();
			PoolManager.Pools["GameStuff"].Spawn(blackDirt.transform, transform.position + new Vector3(0.03f, 0f, -0.1f), Quaternion.identity); 
			yield return new WaitForSeconds(1f);
			noseDive.startColor = new Color(noseDive.startColor.r, noseDive.startColor.g, noseDive.startColor.b, 0);
			StartCoroutine(LerpNoseSmoke());
			noseDive.enableEmission = true;
			controlScript.planeSoundCounter = 5;
			controlScript.AudioChange();
		}
	}
	
	IEnumerator LerpNoseSmoke() {
		Color nD = noseDive.startColor;
		// Adds 0.1 alpha per frame, so starting from the zero alpha set in Nose it is opaque after
		// about ten frames.
		while(noseDive.startColor.a < 1) {
			noseDive.startColor = new Color(nD.r, nD.g, nD.b, nD.a+0.1f);
			nD = noseDive.startColor;
			yield return null;
		}
	}
	
	public void HeavyBombSwitchOffColliders () {
		// GetComponentsInChildren includes this object's own colliders, so every collider on the
		// plane is disabled.
		Collider[] col = GetComponentsInChildren<Collider>();
		
		foreach (Collider c in col) {
			c.enabled = false;
		}
	}
	
	public void DestroyPlane () {
		if(destroyed==false) {
			Vector3 pos = transform.position;
			destroyed = true;
			// The crack is placed up to 0.5 away in x and y, at z -17, with a random roll.
			PoolManager.Pools["GameStuff"].Spawn(rCrack.transform, transform.position + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), -17), Quaternion.Euler(0, 0, Random.Range(0, 360))); 
			controlScript.DestroyedPlane();
			
			Transform e = PoolManager.Pools["GameStuff"].Spawn(exp.transform, pos + new Vector3(0, 0, -4), Quaternion.Euler(0, 0, Random.Range(0, 360))); 
			
			e.GetComponent<tk2dSprite>().scale = new Vector3(1.3f, 1.3f, 1);
			
			PoolManager.Pools["GameStuff"].Spawn(planeExpPart.transform, pos + new Vector3(0, 0, -1), Quaternion.identity); 
			PoolManager.Pools["GameStuff"].Spawn(towerSpray.transform, pos + new Vector3(0, 0, -4), Quaternion.identity); 
			// The smoke systems are unparented so they remain in the scene with emission off after
			// the plane is despawned below.
			noseDive.transform.parent = null;
			noseDive.enableEmission = false;
			smoke.enableEmission = false;
			smoke.transform.parent =null;
			
			PoolManager.Pools["LevelPool"].Spawn(planeParts.transform, pos + new Vector3(0, 0.1f, -0.5f), Quaternion.identity);
			PoolManager.Pools["Waste"].Despawn(t);
		}
	}
	
	IEnumerator LerpSmoke() {
		// Lowers emission by 3 per frame; for example, a rate of 30 reaches zero after ten frames.
		while(smoke.emissionRate > 0) {
			smoke.emissionRate = smoke.emissionRate - 3;
			yield return null;
		}
	}
	
	public void Stopped() {
		// Setting stopped turns off the collision-driven destruction branches. played2 is shared
		// with ShitSheep, so only one of the two sheep clips ever plays.
		stopped = true;
		if(played2==false) {
			if(destroyed==false) {
				played2 = true;
				sheepAud.clip = rSheep;
				sheepAud.volume = 3;
				sheepAud.Play();
			}
		}
	}
	
	public void ShitSheep() {
		if(played2==false) {
				played2 = true;
				sheepAud.clip = shitSheep;
				sheepAud.volume = 1;
				sheepAud.Play();
		}
	}
	
	/// <summary>
	/// Must be run with StartCoroutine. The reset clip waits for the whole randomly chosen release
	/// clip to finish.
	/// </summary>
	public IEnumerator ReleaseBomb() {
		releaseBomb.clip = randRelease[Random.Range(0, randRelease.Length)];
		releaseBomb.Play();
		yield return new WaitForSeconds(releaseBomb.clip.length);
		resetBomb.clip = randReset[Random.Range(0, randReset.Length)];
		resetBomb.Play();
	}
	
	IEnumerator Freeze () {
		yield return new WaitForSeconds(0.2f);
		r.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
	}
	
	 IEnumerator TouchPlane (float l) {
		// Waits the tower-hit clip length plus 0.3 seconds; the l argument is not read.
		yield return new WaitForSeconds(towerHitSound.length + 0.3f);
		justTouched = false;
	}
}
