/*
 * Flies a pooled whistling missile straight toward the target's position taken at spawn.
 * ControlLoop steers and moves it each frame. It explodes on contact, when it drops below y -0.92,
 * or once its x reaches the target's current x. DestroyTarget spawns explosions, applies the
 * target effect by _targetType, hides the missile and stops its sound. After 2.5s it despawns.
 * OnSpawned undoes that hiding for reuse.
 */
using UnityEngine;
using System.Collections;
public class Skyfire : MonoBehaviour {

	public int _targetType;
	public Transform _target, exp1, exp2;
	public AudioClip whistle1, whistle2;
	public AudioSource whistleSource;
	
	private MeshRenderer _renderer;
	private int speed = 6;
	private Transform[] exp;
	private Transform randomExplosion;
	private Transform t;
	private bool exploded = false;
	private Rigidbody r;
	public Vector3 targetPoint;


	// Use this for initialization
	void Start () {
		// Start caches the rigidbody and transform, fills the explosion array and looks up the
		// renderer. OnSpawned calls Start itself when r is still unset, so these caches exist
		// before use.
		r = rigidbody;
		t = transform;
		
		exp = new Transform[2];
		exp[0] = exp1;
		exp[1] = exp2;
		
		AudioClip[] noises = new AudioClip[2];
		noises[0] = whistle1;
		noises[1] = whistle2;
		// Start picks the whistle once per instance; OnSpawned plays it again on every spawn.
		whistleSource.clip = noises[Random.Range(0,noises.Length)];
		whistleSource.Play();
		

		
		_renderer = gameObject.GetComponent<MeshRenderer>();
	}
	
	private IEnumerator OnSpawned()
	{
		if(!r) {
			// for reasons I can't figure out, OnSpawned sometimes gets called before Start() gets called 
			// It could be something to do with Poolmanager, but we're not sure.
			Start();
		}
		
		yield return null;
		_renderer.enabled = true;
		// Reverses what DestroyTarget did: the rigidbody becomes dynamic again and is woken, and
		// the whistle's particles and sound restart.
		r.isKinematic = false;
		r.WakeUp();
		whistleSource.particleSystem.enableEmission = true;
		whistleSource.Play();
		exploded = false;
		// targetPoint is fixed here for steering, while the exit test in ControlLoop reads the
		// target's live x.
		targetPoint = _target.position;
		StartCoroutine(ControlLoop());
		
		if(_targetType == 2) {
			_target.GetComponent<Towers>().hitIsHeavyBomb = true;
		}
	}
	
	
	
	private IEnumerator ControlLoop()
	{
		yield return null;
		while(!exploded)
		{
			// StartCoroutine runs DestroyTarget up to its first yield, which sets exploded at
			// once, so this loop ends after the current iteration.
			if(t.position.y < -0.92f || t.position.x >= _target.position.x)
				StartCoroutine(DestroyTarget());
			
			
			t.LookAt(targetPoint);
			// Keeps only the z and w parts of the LookAt rotation. The missile is left turned in
			// the screen plane, and Translate then moves it 6 units per second along its local
			// right.
			t.rotation = new Quaternion(0f, 0f, t.rotation.z, t.rotation.w);
			t.Translate(Vector3.right * speed * Time.deltaTime);
			
			yield return null;
		}
		
	}
	
	
	void OnTriggerEnter (Collider _c) {
		
		if(exploded)
			return;
		if(_c.transform == _target || _c.transform.parent == _target)
			StartCoroutine(DestroyTarget());
		
	}

	private IEnumerator DestroyTarget()
	{	
		
		exploded = true;	
		Vector3 pos = t.position;
		randomExplosion = exp[Random.Range(0, exp.Length)];
		Transform ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform, new Vector3(pos.x, pos.y, -3f), Quaternion.Euler(0, 0, Random.Range(0,360)));
		yield return null;
		ex.GetComponent<tk2dSprite>().scale = new Vector3(1f, 1f, 1f);
		ex.GetComponent<ExplosionSound>().BigMommaExplosion();
		
		yield return new WaitForSeconds(.01f);
		randomExplosion = exp[Random.Range(0, exp.Length)];
		pos = t.position;
		ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform, new Vector3(pos.x - Random.Range(-.2f, .2f), pos.y + Random.Range(-.2f, .2f), -3f), Quaternion.Euler(0, 0, Random.Range(0,360)));
		yield return null;
		ex.GetComponent<tk2dSprite>().scale = new Vector3(.6f, .6f, 1f);
		ex.GetComponent<ExplosionSound>().BigMommaExplosion();
		
		yield return new WaitForSeconds(.01f);
		randomExplosion = exp[Random.Range(0, exp.Length)];
		pos = t.position;
		ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform, new Vector3(pos.x - Random.Range(-.2f, .2f), pos.y + Random.Range(-.2f, .2f), -3f), Quaternion.Euler(0, 0, Random.Range(0,360)));
		yield return null;
		ex.GetComponent<tk2dSprite>().scale = new Vector3(.7f, .7f, 1f);
		ex.GetComponent<ExplosionSound>().BigMommaExplosion();
		
		// The effect by type: 1 deactivates the target, 2 calls HeavyBombHit, 4, 5 and 8 despawn
		// it to "Waste", and 6 destroys the Tank. Types 3, 7 and other values do nothing.
		switch (_targetType) 
		{
				case 1:
					_target.gameObject.SetActive(false);
					break;
				
				case 2:
					_target.GetComponent<Towers>().HeavyBombHit(t);
					break;
					
				case 3:
					break;
					
				case 4:
					PoolManager.Pools["Waste"].Despawn(_target);
					break;
					
				case 5:
					PoolManager.Pools["Waste"].Despawn(_target);
					break;
					
				case 6:
					_target.GetComponent<Tank>().Destroy();
					break;
				case 7:
					break;
				case 8:
					PoolManager.Pools["Waste"].Despawn(_target);
					break;
				default :
					break;
		}
		
		

		// do stuff with targets
		
		
		_renderer.enabled = false;
		// Making the rigidbody kinematic stops physics moving the hidden missile during the 2.5s
		// before it despawns.
		r.isKinematic = true;
		whistleSource.Stop();
		whistleSource.particleSystem.enableEmission = false;
		
		yield return new WaitForSeconds(2.5f);
		
		PoolManager.Pools["GameStuff"].Despawn(t);
	
	}


}
