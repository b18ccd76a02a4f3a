/*
 * A turret polls an upward 20-unit ray each frame until it hits an object tagged "1a", beeps,
 * waits out startBreak and the ready clip, then starts firing cycles. Each cycle swings cPar for
 * rotTime, fires both barrels with sound, particles and muzzle animations, and opens a 0.05 s
 * hit-ray window per barrel that Update checks, calling DestroyPlane on a hit. It spawns shells
 * and explosions at bang1 and bang2 and then reverses the swing direction. Update acts only after
 * CheckPos records the resting position at 2 s. Moving from that position, or a trigger hit by
 * "4a" or "1a", despawns the turret once.
 */
using UnityEngine;
using System.Collections;

public class Flak : MonoBehaviour {

	public AudioClip shot1, shot2, shot3, exp1, exp2, exp3, ready;

	public GameObject ex1, ex2, flakBullet, dirtExplosion, c, c2, cPar, towerSpray;

	public tk2dSpriteAnimator muzzle;
	public tk2dSpriteAnimator childMuzzle, flakAnim, childFlakAnim;

	public ParticleSystem cloud, cloudSpray, spray2, cCloud, cannonT, cannonB;

	private Vector3 pos;
	private Transform trans;

	private GameObject control;
	private GameObject plane;
	private GameObject[] ex;

	/// <summary>
	/// Maximum reach of each hit ray, in world units.
	/// </summary>
	private float rayLength = 1.4f;
	/// <summary>
	/// Swing rate in degrees per second before rotSpeed scaling; Flip negates it after every cycle
	/// so the turret sweeps back and forth.
	/// </summary>
	public float degrees = 30.0f;
	public float rotSpeed = 3.0f;

	public float breakTime4 = 1.0f;

	public float breakTime5 = 1.0f;

	public float breakTimiPad = 1.0f;

	public float rotTime = 1.0f;

	/// <summary>
	/// Seconds from startup to the end of the ready clip; NewStart waits this minus the clip length
	/// before playing it.
	/// </summary>
	private int startBreak = 1;

	private bool canRotate;
	private bool startFlip;
	private bool despawned;
	private bool doRay;
	private bool doRay2;
	/// <summary>
	/// True while no Flip cycle is running; Update starts a cycle only when it is true.
	/// </summary>
	private bool nextShot = true;

	private bool startFlak;

	public Transform bang1;
	public Transform bang2;

	private Control cScript;

	private RaycastHit hit;
	private RaycastHit hit2;

	private bool checkStart = true;

	private AudioSource aud1;
	private AudioSource aud2;

	private AudioClip[] shots;
	private AudioClip[] exps;

	private Airplane planeScript;

	/// <summary>
	/// Chooses the initial aim angle: 145 degrees when set, otherwise 200.
	/// </summary>
	public bool flipped;

	bool firstRotate = true;
	bool startUpdate;

	void Start() {
		trans = transform;
		// Forces the turret to a fixed depth regardless of where it was placed.
		trans.position = new Vector3(trans.position.x, trans.position.y, -0.28f);
		control = GameObject.FindGameObjectWithTag("10a");
		cScript = control.GetComponent<Control>();

		shots = new AudioClip[3];
		shots[0] = shot1;
		shots[1] = shot2;
		shots[2] = shot3;

		exps = new AudioClip[3];
		exps[0] = exp1;
		exps[1] = exp2;
		exps[2] = exp3;

		ex = new GameObject[2];
		ex[0] = ex1;
		ex[1] = ex2;

		AudioSource[] a = GetComponents<AudioSource>();

		// The object needs at least two AudioSources: the first for the ready and shot clips, the
		// second for explosion clips.
		aud1 = a[0];
		aud2 = a[1];

		StartCoroutine(CheckPos());
		StartCoroutine(CheckStart());

		aud1.clip = ready;

		// Stopped and cleared so no smoke shows until the first shot plays them.
		cloud.Stop();
		spray2.Stop();
		cloudSpray.Stop();

		cloud.Clear();
		spray2.Clear();
		cloudSpray.Clear();
	}

	IEnumerator CheckStart() {

		plane = cScript._plane.gameObject;

		// Both bang points take the plane's depth, the same depth Update casts its hit rays from.
		bang1.position = new Vector3(bang1.position.x, bang1.position.y, plane.transform.position.z);
		bang2.position = new Vector3(bang2.position.x, bang2.position.y, plane.transform.position.z);
		
		// Polls once per frame; after a hit the loop ends and the start sequence runs only once.
		while (checkStart) {
			RaycastHit hit;
			if (Physics.Raycast (trans.position, trans.up, out hit,20) && hit.collider && hit.collider.tag == "1a") {

				GetComponent<tk2dSpriteAnimator> ().Play("FlakBaseBeep");

					startFlak = true;
					checkStart = false;
			}
			yield return null;
		}
		StartCoroutine(NewStart());
	}

	IEnumerator CheckPos() {
		yield return new WaitForSeconds(2.0f);
		pos = transform.position;
		startUpdate = true;
	}

	IEnumerator NewStart() {

		yield return new WaitForSeconds(1.0f);

		planeScript = cScript.pScript;

		// Example: startBreak 1 with a 0.4 s ready clip waits 0.6 s, then the clip plays for 0.4
		// s, so firing begins 2 s after detection.
		yield return new WaitForSeconds(startBreak - ready.length);

		aud1.Play();

		yield return new WaitForSeconds(ready.length);

		firstRotate = false;

		startFlip = true;

		GetComponent<tk2dSpriteAnimator>().Play("FlakBaseStill");
	}

	void Update () {

		if (startUpdate) {
			
			// Unity's Vector3 equality is approximate, so only movement beyond a tiny tolerance
			// stops firing here and triggers the despawn below.
			if (trans.position == pos && !cScript.isPaused && startFlak) {
				
				if (firstRotate) {
					// This local value hides the degrees field and only sets the slerped opening
					// angle until NewStart clears firstRotate.
					int degrees = 200;
					if (flipped) {
						degrees = 145;
					}

					cPar.transform.rotation = new Quaternion(
						0,
						0,
						Quaternion.Slerp(cPar.transform.rotation, Quaternion.Euler(0, 0, degrees), Time.deltaTime * 2.0f).z,
						cPar.transform.rotation.w
						);
				}
				if (canRotate) {
					// Example: 30 degrees times rotSpeed 3 turns 90 degrees per second, so a
					// rotTime of 1 swings about 90 degrees, and the next cycle swings back.
					cPar.transform.Rotate(new Vector3(0, 0, degrees) * rotSpeed * Time.deltaTime);
				} else if (startFlip && nextShot) {
					nextShot = false;
					StartCoroutine(Flip());
				}
				
				// The beam starts at c2 at the plane's depth and points toward bang1, reaching at
				// most rayLength (1.4) units.
				if (doRay) {
					Vector3 dir = (bang1.position - c2.transform.position).normalized;	
					if (Physics.Raycast(new Vector3(c2.transform.position.x, c2.transform.position.y, plane.transform.position.z),dir,out hit,rayLength) && hit.collider && hit.collider.tag == "1a") {
						planeScript.DestroyPlane();
					}
				}
				if (doRay2) {
					Vector3 dir = (bang2.position - c.transform.position).normalized;
					if (Physics.Raycast(new Vector3(c.transform.position.x, c.transform.position.y, plane.transform.position.z),dir,out hit2,rayLength) && hit2.collider && hit2.collider.tag == "1a") {
						planeScript.DestroyPlane();
					}
				}
				
			}
			
			if (trans.position != pos) {
				// "f" is not "1a", so this despawn also spawns the dirt explosion.
				DespawnSelf("f");
			}

		}
	}

	void OnTriggerEnter (Collider other) {
		if (other.gameObject.tag == "4a" || other.gameObject.tag == "1a") {
			DespawnSelf(other.tag);
		}
	}

	/// <summary>
	/// The despawned flag makes repeat calls from Update and triggers do nothing. The barrel
	/// particle systems are unparented before the turret returns to the pool 0.1 s later. An "1a"
	/// cause skips the dirt explosion.
	/// </summary>
	public void DespawnSelf (string other) {

		if (despawned == false) {
			despawned = true;
			cannonT.transform.parent = null;
			cannonB.transform.parent = null;

			GameObject ra = ex[Random.Range(0, ex.Length)];
			PoolManager.Pools["GameStuff"].Spawn(ra.transform, trans.position + new Vector3(0, 0, -2), Quaternion.identity);
			
			PoolManager.Pools["FlakPool"].Spawn(towerSpray.transform, trans.position + new Vector3(0, 0, -4), Quaternion.identity);

			if (other != "1a") {
				Transform temp = PoolManager.Pools["FlakPool"].Spawn(dirtExplosion.transform, trans.position, Quaternion.identity);
				Despawn d = temp.gameObject.GetComponent<Despawn>();
				d.gameStuff = false;
			}
			
			PoolManager.Pools["FlakPool"].Despawn(trans, 0.1f);
		}
	}

	IEnumerator Flip () {
		// When paused or the plane is destroyed, it ends at once and nextShot stays false, so
		// Update starts no further cycle.
		if (cScript.isPaused == false && cScript.planeDestroyed == false) {
			canRotate = true;
			
			yield return new WaitForSeconds(rotTime);

			canRotate = false;
			
			// One explosion prefab and one explosion clip serve both barrels of this cycle.
			GameObject ra = ex[Random.Range(0, ex.Length)];

			AudioClip ranExp = exps[Random.Range(0, exps.Length)];
			AudioClip ranShot = shots[Random.Range(0, shots.Length)];

			flakAnim.Play("Flak");

			aud1.clip = ranShot;
			aud1.Play();
			cannonB.enableEmission = true;
			cannonB.Play();
			yield return new WaitForSeconds(0.1f);

			muzzle.Play("Muzzle");

			cCloud.Play();
			cloudSpray.Play();
			spray2.Play();

			// The bottom barrel's hit window opens 0.1 s after its shot sound; its shell and
			// explosion follow 0.2 s later.
			StartCoroutine(RayA());
			
			yield return new WaitForSeconds(0.2f);

			PoolManager.Pools["FlakPool"].Spawn(flakBullet.transform, new Vector3(bang1.position.x, bang1.position.y, trans.position.z - 0.2f), Quaternion.identity);


			aud2.clip = ranExp;
			aud2.Play();

			PoolManager.Pools["FlakPool"].Spawn(ra.transform, new Vector3(bang1.position.x, bang1.position.y, trans.position.z - 0.2f), Quaternion.identity);

			childFlakAnim.Play("Flak");

			aud1.clip = ranShot;
			aud1.Play();
			cannonT.enableEmission = true;
			cannonT.Play();
			yield return new WaitForSeconds(0.1f);
			
			childMuzzle.Play("Muzzle");

			cloud.Play();

			StartCoroutine(RayB());
			
			yield return new WaitForSeconds(0.2f);

			PoolManager.Pools["FlakPool"].Spawn(flakBullet.transform, new Vector3(bang2.position.x, bang2.position.y, trans.position.z - 0.2f), Quaternion.identity);

			aud2.clip = ranExp;
			aud2.Play();

			PoolManager.Pools["FlakPool"].Spawn(ra.transform, new Vector3(bang2.position.x, bang2.position.y, trans.position.z - 0.2f), Quaternion.identity);
			
			degrees = -degrees;

			// A full cycle lasts rotTime plus 0.8 s before another may start.
			yield return new WaitForSeconds(0.2f);

			nextShot = true;
		}
	}
	
	/// <summary>
	/// Lets Update test the bang1 ray for 0.05 s, so only a few frames can register a hit.
	/// </summary>
	IEnumerator RayA () {
		doRay = true;
		yield return new WaitForSeconds(0.05f);
		doRay = false;
	}
	
	IEnumerator RayB () {
		doRay2 = true;
		yield return new WaitForSeconds(0.05f);
		doRay2 = false;
	}

}
