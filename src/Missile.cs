/*
 * Drives a pooled missile from spawn through launch, homing flight and removal. OnDespawned resets
 * per-use state, and on its first call it also caches components and fills the arrays that
 * OnSpawned picks from, so OnSpawned relies on that call having happened. OnSpawned fixes a target
 * point, then starts CheckY and Launch; Launch later starts LerpSpeed and CheckGas, and Update
 * steers toward the point while the engine runs. The floor check in CheckY, the ceiling check in
 * Update and trigger hits on most tags each end the flight: they hide the missile, lower Control's
 * weapon count and despawn it together with its target marker.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Description: This is a script for controlling behavior of missiles in Retired Airplane.
/// </summary>

public class Missile : MonoBehaviour {
	
	/// <summary>
	/// Fuel drained by CheckGas at 0.2 per frame, starting one second after ignition; from 100 that
	/// takes 500 frames, after which outOfGas is set.
	/// </summary>
	public float gas = 100.0f;
	/// <summary>
	/// This class only ever sets it to false, on each exit path and in OnDespawned.
	/// </summary>
	public bool used;
	private bool turnRocket = true;
	
	private GameObject[] cr;
	private GameObject[] cracks;
	private GameObject[] rExp;
	private GameObject rCrack;
	private GameObject randomEx;
	
	private AudioClip[] mSound;	
	private AudioClip m;
	
	public AudioClip m1;
	public AudioClip m2;
	public AudioClip m3;
	
	public GameObject c;
	public GameObject dirtExplosion;
	private AudioSource aud;
	private bool exploded;
	
	public GameObject scorePlus;
	
	private Transform scoreT;
	private Transform t;
	public TextMesh scoreText;
	
	public GameObject c1;
	public GameObject c2;
	public GameObject c3;
	public GameObject c4;
	public GameObject c5;
	public GameObject c6;
	
	public GameObject crack1;
	public GameObject crack2;
	public GameObject crack3;
	public GameObject crack4;
	public GameObject crack5;
	public GameObject crack6;
	public GameObject crack7;
	
	public GameObject launchStars;
	
	public GameObject exp1;
	public GameObject exp2;
	
	public GameObject targ;
	/// <summary>
	/// A value of -1 means no flight timer is running, so Update leaves score alone; OnSpawned sets
	/// it to Time.time and an explosive hit sets it back to -1.
	/// </summary>
	private float startTime = -1;
	/// <summary>
	/// Airtime bonus of 500 points per second since startTime, rounded; for example, 1.3 s of
	/// flight gives 650.
	/// </summary>
	private int score;
	public GameObject scope;
	
	public Airplane pScript;
	public Control controlScript;
	private bool startEngine;
	public tk2dSprite sprite;
	private Collider boxCol;
	private Collider sphereCol;
	
	private bool despawning;
	private Vector3 targetPoint;
	/// <summary>
	/// Multiplier on Time.deltaTime in the per-frame Slerp toward targetRotation; at 60 fps, 7/60 ≈
	/// 0.117 of the remaining turn is closed each frame.
	/// </summary>
	private int turn = 7;
	private bool hitBoost;
	private bool outOfGas;
	private Quaternion targetRotation;
	private ParticleSystem partS;
	public ParticleSystem missileDirtPart;
	
	private bool blowingUp;
	private bool startDone;
	public ParticleSystem launchStars2;
	private Material textMat;
	private tk2dSpriteAnimator anim;
	private float speed;
	private float emissionRate;
	
	/// <summary>
	/// Selects the up vector for LookRotation: 0 when the target was at or above the missile at
	/// launch, and 1 when it was below or once the missile is out of gas.
	/// </summary>
	private int yUp;
	/// <summary>
	/// Keeps CheckY, BlowUp and Cancel from despawning the same missile a second time.
	/// </summary>
	private bool despawned;
	
	IEnumerator OnSpawned(){
		// The rest runs one frame after spawning; t, partS and the random-choice arrays must
		// already have been set by the first OnDespawned.
		yield return null;
		t.position = new Vector3(t.position.x, t.position.y, -0.1f);
		name = "Missile";
		partS.Clear();
		partS.emissionRate = emissionRate;
		launchStars2.Clear();
		startTime = -1;
		// Random.Range with int arguments excludes the upper bound, so any index from 0 to
		// Length-1 can be chosen.
		m = mSound[Random.Range(0,mSound.Length)];
		aud.clip = m;
		aud.volume = 1f;
		randomEx = rExp[Random.Range(0,rExp.Length)];
		rCrack = cracks[Random.Range(0,cracks.Length)];
		c = GameObject.FindGameObjectWithTag("10a");
		controlScript = c.GetComponent<Control>();
		// Counts this missile as live; each exit path (CheckY, BlowUp, Cancel, and the pickup and
		// boost hits) decrements it.
		controlScript.currentWeapons++;
		sprite.color = new Color(1f,1f,1f,1f);
		anim.Sprite.color = new Color(1f,1f,1f,1f);
		textMat.color = new Color(1f,1f,1f,1f);
		// The target position is copied once here, so later moves of targ do not change where the
		// missile steers.
		targetPoint = targ.transform.position;
		despawning = false;
		StartCoroutine(CheckY());
		// A target between 0.15 and 0.25 below the missile is pushed down to exactly 0.25 below;
		// for example, with the missile at y 0, a target at -0.2 becomes -0.25.
		if(targetPoint.y > t.position.y - 0.25f){
			if(targetPoint.y < t.position.y - 0.15f){
				targetPoint.y = t.position.y - 0.25f;
			}
		}
		StartCoroutine(Launch());
		startTime = Time.time;
	}
	
	void OnDespawned() {
		// Re-enables every collider that BlowUp switched off, so the next spawn can collide again.
		foreach(Collider c in GetComponents<Collider>()){
			c.enabled = true;
		}
		score = 0;
		gas = 100.0f;
		exploded = false;
		despawning = false;
		hitBoost = false;
		outOfGas = false;
		despawned = false;
		blowingUp = false;
		startEngine = false;
		used = false;
		turnRocket=true;
		targ = null;
		// One-time setup, kept from repeating by startDone: it caches components and builds the
		// arrays that OnSpawned picks from.
		if(!startDone){
			t = transform;
			aud = audio;
			scoreT = scoreText.transform;
			anim = GetComponentInChildren<tk2dSpriteAnimator>();
			boxCol = GetComponent<BoxCollider>();
			sphereCol = GetComponent<SphereCollider>();
			partS = GetComponentInChildren<ParticleSystem>();
			// Saves the starting emission rate so that OnSpawned can restore it after SmokeLower
			// has lowered it.
			emissionRate = partS.emissionRate;
			textMat = scoreText.renderer.material;
			rExp = new GameObject[2];
			rExp[0] = exp1;
			rExp[1] = exp2;
			mSound = new AudioClip[3];
			mSound[0] = m1;
			mSound[1] = m2;
			mSound[2] = m3;
			cr = new GameObject[6];
			cr[0] = c1;
			cr[1] = c2;
			cr[2] = c3;
			cr[3] = c4;
			cr[4] = c5;
			cr[5] = c6;
			cracks = new GameObject[7];
			cracks[0] = crack1;
			cracks[1] = crack2;
			cracks[2] = crack3;
			cracks[3] = crack4;
			cracks[4] = crack5;
			cracks[5] = crack6;
			cracks[6] = crack7;
			startDone = true;
		}
	}
	
	IEnumerator CheckY(){
		while(!exploded){
			// Below y -1.165 the missile counts as crashed; it is removed with a 200 collateral
			// penalty and no explosion effects.
			if(t.position.y < -1.165f && !despawned){
				despawned=true;
				exploded=true;
				controlScript.currentWeapons--;
				controlScript.collateral -= 200;
				sprite.color = new Color(1f,1f,1f,0f);
				anim.Sprite.color = new Color(1f,1f,1f,0f);
				textMat.color = new Color(1f,1f,1f,0f);
				partS.Stop();
				launchStars2.Stop();
				partS.enableEmission = false;
				launchStars2.enableEmission = false;
				aud.Stop();
				PoolManager.Pools["MissilePool"].Despawn(targ.transform);
				PoolManager.Pools["GameStuff"].Despawn(t);
				
			}
			// The height is polled every half second, so the missile can sink past the line for up
			// to that long before it is removed.
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	void Update(){
		// Above y 2.03, Cancel is started every frame, but only the first run does anything
		// because Cancel sets exploded straight away.
		if(transform.position.y > 2.03f){
			StartCoroutine(Cancel());
		}
		if(!despawning){
			// Horizontal wrap: reaching x 1.78 moves the missile to x -1.77 at the same height.
			if(t.position.x >= 1.78f){
				t.position = new Vector3(-1.77f, t.position.y, t.position.z);
			}
		
			if(startTime != -1){
				score = Mathf.RoundToInt((Time.time - startTime) * 500f);
			}
			float distToGo = Vector3.Distance(t.position, targetPoint);
			// Within 0.25 of the target, the missile stops turning and holds its current heading.
			if(distToGo <= 0.25f){
				turnRocket=false;
			}
			// Once out of gas, every frame retargets one unit right and one unit down from the
			// current position, so the missile curves downward.
			if(outOfGas){
				turnRocket=true;
				yUp = 1;
				targetPoint = new Vector3(t.position.x+1f, t.position.y-1f, 0f);
			}
			if(startEngine){
			
				if(turnRocket){
					if(yUp == 0){
						targetRotation = Quaternion.LookRotation(targetPoint - t.position, -t.right);
					}
					else if(yUp == 1){
						targetRotation = Quaternion.LookRotation(targetPoint - t.position, t.right);
					}
					// Takes only the z component of the slerped rotation and keeps the current w,
					// so turning stays in the screen plane.
					t.rotation = new Quaternion(0f,0f,Quaternion.Slerp(t.rotation, targetRotation, Time.deltaTime * turn).z, t.rotation.w);
				}
				// Moves along t.right at speed units per second; LerpSpeed raises speed toward 2.
				t.position += t.right * speed * Time.deltaTime;
			}
			else if(!startEngine){
				// Before ignition, the missile drops at 0.5 units per second.
				t.position -= t.up * 0.5f * Time.deltaTime;
			}
			// Pins z to 0 and clears the x and y rotation components every frame, so the missile
			// stays in the 2D plane.
			t.position = new Vector3(t.position.x, t.position.y, 0f);
			t.rotation = new Quaternion(0f,0f,t.rotation.z, t.rotation.w);
		}
		scoreText.text = "+" + score.ToString();
		// Clears the label's x, y and z rotation components each frame so the score text does not
		// turn with the missile.
		scoreT.rotation = new Quaternion(0f, 0f, 0f, scoreT.rotation.w);
	}
	
	IEnumerator LerpSpeed(){
		// Adds 0.2 per frame, reaching about 2 after roughly ten frames.
		while(speed < 2f){
			speed += 0.2f;
			yield return null;
		}
	}
	
	IEnumerator Launch(){
		// After 0.35 s, the turn direction is fixed by where the target lies relative to the
		// missile at that moment.
		yield return new WaitForSeconds(0.35f);
		if(targetPoint.y >= t.position.y){
			yUp = 0;
		}
		else{
			yUp = 1;
		}
		yield return new WaitForSeconds(0.1f);
		// Ignition is skipped if BlowUp or Cancel has already run during the 0.45 s delay.
		if(!blowingUp){
			PoolManager.Pools["GameStuff"].Spawn(launchStars.transform, t.position + new Vector3(-0.05f, 0f, -1f), Quaternion.identity);
			anim.Play("PlaneFire");
			StartCoroutine(LerpSpeed());
			audio.Play();
			startEngine = true;
			StartCoroutine(CheckGas());
			partS.enableEmission = true;
			partS.Play();
			launchStars2.enableEmission = true;
			launchStars2.Play();
		}
	}
	
	IEnumerator CheckGas(){
		// At 0.2 per frame, 100 gas lasts 500 frames, about 8.3 s at 60 fps, after this one-second
		// wait.
		yield return new WaitForSeconds(1f);
		while(gas > 0f){
			gas -= 0.2f;
			yield return null;
		}
		outOfGas = true;
		StartCoroutine(SmokeLower());
	}
	IEnumerator SmokeLower(){
		// Thins the smoke by 10 per frame until the rate is at most 20.
		while(partS.emissionRate > 20f){
			partS.emissionRate -= 10f;
			yield return null;
		}
	}
	
	/// <summary>
	/// Being a coroutine lets the pickup and boost branches wait for the particles to finish before
	/// despawning.
	/// </summary>
	IEnumerator OnTriggerEnter(Collider collision){
		if(!exploded){
			Vector3 pos = t.position;
			string cGT = collision.gameObject.tag;
			// Looks up Control by tag if the reference is not set yet, because OnSpawned assigns
			// it only after a one-frame wait.
			if(!controlScript){
				controlScript = GameObject.FindGameObjectWithTag("10a").GetComponent<Control>();
			}
			// Tags 7a, 18a and 29a are ignored, 11a goes to the pickup and boost branch below, and
			// every other tag explodes the missile.
			if(cGT != "7a" && cGT != "11a" && cGT != "18a" && cGT != "29a"){
				exploded = true;
				startTime = -1;
				StartCoroutine(AudioFade());
				// Tags 3a and 6a cost 1500 collateral and 26a costs 500, and the negative amount
				// is also shown through FireScore.
				if(cGT == "3a" || cGT == "6a" || cGT == "26a"){
					if(cGT != "26a"){
						controlScript.collateral -= 1500;
						FireScore(-1500);
					}
					else{
						controlScript.collateral -= 500;
						FireScore(-500);
					}
					Crater cratScript = collision.GetComponent<Crater>();
					if(cratScript){
						PoolManager.Pools["GameStuff"].Spawn(dirtExplosion.transform, pos + new Vector3(0f, 0.05f, 0f), Quaternion.identity);
						cratScript.StartCoroutine(cratScript.Blow());
					}
				}
				else if(cGT == "2a"){
					// Spawns 3 or 4 debris pieces (the upper bound 5 is excluded) within 0.2 of
					// the hit and pays 600 plus the airtime score; for example, 1.2 s of flight
					// shows +1200.
					int n = Random.Range(3,5);
					int i = 0;
					while(i < n){
						GameObject rC = cr[Random.Range(0,cr.Length)];
						float rX = Random.Range(-0.2f,0.2f);
						float rY = Random.Range(-0.2f,0.2f);
						PoolManager.Pools["LevelPool"].Spawn(rC.transform, pos + new Vector3(rX, rY, -4f), Quaternion.Euler(0,0,Random.Range(0,360)));
						i++;
					}
					controlScript.airtime += score;
					controlScript.enemiesScore += 600;
					FireScore(600 + score);
				}
				else if(cGT == "24a" || cGT == "27a"){
					FireScore(500 + score);
					controlScript.airtime += score;
					controlScript.enemiesScore += 500;
				}
				else if(cGT == "21a" || cGT == "19a"){
					controlScript.enemiesScore += 250;
					controlScript.airtime += score;
					FireScore(250 + score);
				}
				else if(cGT == "16a" || cGT == "20a"){
					controlScript.airtime += score;
					FireScore(score);
				}
				
				// Pushes rigidbodies within radius 6: those tagged 2a are made non-kinematic,
				// woken and hit with force 1000, and those tagged 16a get force 1200.
				Collider[] colliders = Physics.OverlapSphere(pos, 6f);
				foreach(Collider hit in colliders){
					if(!hit){
						continue;
					}
					if(hit.rigidbody){
						if(hit.rigidbody.tag == "2a"){
							hit.rigidbody.isKinematic = false;
							hit.rigidbody.WakeUp();
							hit.rigidbody.AddExplosionForce(1000f, pos, 3f, 1f);
						}
						if(hit.rigidbody.tag == "16a"){
							hit.rigidbody.AddExplosionForce(1200f, pos, 1f, 1f);
						}
					}
				}
				StartCoroutine(BlowUp());
			}
			else if(cGT == "11a"){
				if(collision.gameObject.GetComponent<Pickup>()){
					Pickup pick = collision.GetComponent<Pickup>();
					// A pickup another missile has already claimed is left alone, and this missile
					// keeps flying.
					if(!pick.used){
						pick.used=true;
						exploded = true;
						controlScript.airtime += score;
						FireScore(score);
						controlScript.currentWeapons--;
						used = false;
						despawning = true;
						boxCol.enabled = true;
						sphereCol.enabled = true;
						sprite.color = new Color(1f,1f,1f,0f);
						anim.Sprite.color = new Color(1f,1f,1f,0f);
						textMat.color = new Color(1f,1f,1f,0f);
						partS.Stop();
						launchStars2.Stop();
						partS.enableEmission = false;
						launchStars2.enableEmission = false;
						aud.Stop();
						// Waits until both particle systems have died out before despawning, so
						// the trail finishes on screen.
						while(partS.IsAlive() || launchStars2.IsAlive()){
							yield return new WaitForSeconds(0.2f);
						}
						PoolManager.Pools["MissilePool"].Despawn(targ.transform);
						PoolManager.Pools["GameStuff"].Despawn(t);
					}
					else{
						yield return false;
					}
				}
				else if(collision.GetComponent<Boost>()){
					Boost booster = collision.gameObject.GetComponent<Boost>();
					if(!booster.used){
						booster.used = true;
						controlScript.currentWeapons--;
						controlScript.airtime += score;
						FireScore(score);
						exploded = true;
						used = false;
						despawning = true;
						boxCol.enabled = true;
						sphereCol.enabled = true;
						sprite.color = new Color(1f,1f,1f,0f);
						anim.Sprite.color = new Color(1f,1f,1f,0f);
						textMat.color = new Color(1f,1f,1f,0f);
						partS.Stop();
						launchStars2.Stop();
						partS.enableEmission = false;
						launchStars2.enableEmission = false;
						aud.Stop();
						while(partS.IsAlive() || launchStars2.IsAlive()){
							yield return new WaitForSeconds(0.2f);
						}
						PoolManager.Pools["MissilePool"].Despawn(targ.transform);
						PoolManager.Pools["GameStuff"].Despawn(t);
					}
					else{
						yield return false;
					}
				}
			}
		}
	}

	void FireScore(int theScore){
		// A zero score spawns no label; positive scores get a plus sign, and negative ones keep
		// the minus from ToString.
		if(theScore == 0){return;}
		Transform s = PoolManager.Pools["GameStuff"].Spawn(scorePlus.transform, t.position + new Vector3(0f, 0f, -8f), Quaternion.identity);
		if(theScore > 0){
			s.GetComponent<TextMesh>().text = "+" + theScore.ToString();
		}
		else{
			s.GetComponent<TextMesh>().text = theScore.ToString();
		}			
	}
	
	IEnumerator BlowUp(){
		Vector3 pos = t.position;
		foreach(Collider c in GetComponents<Collider>()){
			c.enabled = false;
		}
		blowingUp=true;
		// The explosion, dirt particles and camera shake are skipped when hitBoost is set.
		if(!hitBoost){
			PoolManager.Pools["GameStuff"].Spawn(randomEx.transform, new Vector3(pos.x, pos.y, -3f), Quaternion.Euler(0,0,Random.Range(0,360)));
			PoolManager.Pools["MissilePool"].Spawn(missileDirtPart.transform, pos + new Vector3(0f, 0f, -8f), Quaternion.identity);
			controlScript.StartCoroutine(controlScript.ShakeCamera(2));
		}
		used = false;
		despawning = true;
		boxCol.enabled = true;
		sphereCol.enabled = true;
		sprite.color = new Color(1f,1f,1f,0f);
		anim.Sprite.color = new Color(1f,1f,1f,0f);
		textMat.color = new Color(1f,1f,1f,0f);
		partS.Stop();
		launchStars2.Stop();
		partS.enableEmission = false;
		launchStars2.enableEmission = false;
		aud.Stop();
		// An int range of 0 to 2 gives 0 or 1, so a crack decal is left near the blast half the
		// time.
		int r = Random.Range(0,2);
		if(r == 1){
			PoolManager.Pools["GameStuff"].Spawn(rCrack.transform, t.position + new Vector3(Random.Range(-0.25f,0.25f), Random.Range(-0.25f,0.25f), -17f), Quaternion.Euler(0,0,Random.Range(0,360)));
		}
		yield return new WaitForSeconds(1f);
		controlScript.currentWeapons--;
		// Skipped if CheckY has already removed the missile during the one-second wait.
		if(!despawned){
			despawned=true;
			while(partS.IsAlive() || launchStars2.IsAlive()){
				yield return new WaitForSeconds(0.2f);
			}
			PoolManager.Pools["MissilePool"].Despawn(targ.transform);
			PoolManager.Pools["GameStuff"].Despawn(t);
		}
	}
	
	IEnumerator AudioFade(){
		// Lowers the volume by 0.05 per frame, reaching 0 after about 20 frames.
		while(aud.volume > 0f){
			aud.volume -= 0.05f;
			yield return null;
		}
	}
	
	/// <summary>
	/// Removes a missile that flew off the top with no score, explosion or collateral: it hides the
	/// missile and fades its sound, then despawns it after one second.
	/// </summary>
	IEnumerator Cancel(){
		if(!exploded){
			blowingUp = true;
			sprite.color = new Color(1f,1f,1f,0f);
			anim.Sprite.color = new Color(1f,1f,1f,0f);
			textMat.color = new Color(1f,1f,1f,0f);
			partS.Stop();
			launchStars2.Stop();
			partS.enableEmission = false;
			launchStars2.enableEmission = false;
			exploded = true;
			used = false;
			despawning = true;
			boxCol.enabled = true;
			sphereCol.enabled = true;
			StartCoroutine(AudioFade());
			yield return new WaitForSeconds(1f);
			controlScript.currentWeapons--;
			if(!despawned){
				despawned=true;
				while(partS.IsAlive() || launchStars2.IsAlive()){
					yield return new WaitForSeconds(0.2f);
				}
				PoolManager.Pools["MissilePool"].Despawn(targ.transform);
				PoolManager.Pools["GameStuff"].Despawn(t);
			}
		}
	}
}
