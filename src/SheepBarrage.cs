/*
 * Launches a pooled projectile on a ballistic arc at _target and blows it up either on contact or
 * when the target goes inactive. OnSpawned waits one frame, fixes targetPoint, sets the rigidbody
 * velocity, then starts the sound, target watch and optional slow-motion coroutines. DestroyTarget
 * is the single end path. The shared exploded flag stops the watch, the trigger and the slow
 * motion once it runs.
 */
using UnityEngine;
using System.Collections;
public class SheepBarrage : MonoBehaviour {

	public int _targetType;
	public Transform _target, exp1, exp2;
	public AudioClip _baa1, _baa2, _baa3, _baa4, _baa5;
	public ParticleSystem _smoke;
	public bool doSlowMo = false;
	private AudioSource _audio;
	private AudioClip[] _baa;
	private Transform[] exp;
	private Transform randomExplosion;
	private Transform t;
	private bool exploded = false;
	private MeshRenderer _renderer;
	public Vector3 targetPoint;
	private Quaternion newRotation;

	// Use this for initialization
	void Start () {

		t = transform;
		exp = new Transform[2];
		exp[0] = exp1;
		exp[1] = exp2;

		_audio = audio;

		_baa = new AudioClip[5];
		_baa[0] = _baa1;
		_baa[1] = _baa2;
		_baa[2] = _baa3;
		_baa[3] = _baa4;
		_baa[4] = _baa5;
		
		_renderer = gameObject.GetComponent<MeshRenderer>();

	}
	
	/// <summary>
	/// Pool hook: it shows the mesh again and restarts smoke emission that DestroyTarget turned off
	/// on a previous use.
	/// </summary>
	private IEnumerator OnSpawned()
	{
		yield return null;
		exploded = false;
		
		targetPoint = _target.position;


		rigidbody.velocity = BallisticVel();
		
		
		_renderer.enabled = true;
		_smoke.enableEmission = true;
		
		// For target type 2, the tower is flagged as taking a heavy bomb at launch, before any
		// hit.
		if(_targetType == 2) {
			_target.GetComponent<Towers>().hitIsHeavyBomb = true;
		}

		StartCoroutine(AudioFire());
        StartCoroutine(CheckIfTargetActive());
		
		if(doSlowMo)
			StartCoroutine(SlowMotion());
	}
	
	private IEnumerator AudioFire()
	{
		
		// Random.Range with ints excludes the maximum, so the index is 0 to 4. The clip is then
		// played after a random 0.7 to 1.2 second delay.
		AudioClip _rBaa = _baa[Random.Range(0,_baa.Length)];
		_audio.clip = _rBaa;
		yield return new WaitForSeconds(Random.Range(0.7f, 1.2f));
		_audio.Play();
	}
	
	
	/// <summary>
	/// Aims at 45 degrees, because dir.y is set equal to the horizontal distance. Speed is
	/// sqrt(range * g), the level-ground range formula. For example, with a target 10 right and 0
	/// up and g = 9.81, the speed is sqrt(98.1) ≈ 9.9, giving velocity ≈ (7.0, 7.0, 0). If h is 2,
	/// the speed becomes sqrt(117.7) ≈ 10.85. If h is below -dist, the square root argument is
	/// negative and Mathf.Sqrt returns NaN.
	/// </summary>
	Vector3 BallisticVel ()
	{
	    Vector3 dir = targetPoint - t.position;// get target direction
	    float h = dir.y;// get height difference
	    dir.y = 0; // retain only the horizontal direction
	    float dist = dir.magnitude ;// get horizontal direction
	    dir.y = dist; // set dir to the elevation angle
		
		dist += h;  // Correct for small height differences
	    float vel = Mathf.Sqrt ( dist * Physics.gravity.magnitude);
	    return vel * dir.normalized; // Returns the initial velocity
	}
	
	
	
	/// <summary>
	/// Polls every 0.2s. If the target deactivates before this projectile explodes, it explodes
	/// with justSelf true, so the target gets no effect and no ground wait.
	/// </summary>
	private IEnumerator CheckIfTargetActive()
    {
        GameObject _targ = _target.gameObject;
        while(!exploded && _targ.activeInHierarchy)
        {
            yield return new WaitForSeconds(0.2f);
        }
		if(exploded)
			yield break;
        StartCoroutine(DestroyTarget(true));
    }
	
	
	void OnTriggerEnter (Collider _c) {
		
		if(exploded)
			return;
		
		// Matches the target itself or its direct children only.
		if(_c.transform == _target || _c.transform.parent == _target)
			StartCoroutine(DestroyTarget(false));
	}
	
	private IEnumerator SlowMotion()
	{
		yield return new WaitForSeconds(1.5f);
		// Slow motion starts 1.5s after launch, unless the bomb has already exploded, and is undone
		// when it explodes.
		if(!exploded)
			Time.timeScale = 0.2f;
	}
	
	private IEnumerator DestroyTarget(bool justSelf)
	{
		
		// Set first, so a second trigger while time scale climbs back cannot start DestroyTarget
		// again.
		exploded = true;	
		if(doSlowMo)
		{
			// Steps timeScale up by 0.1 per frame, so from 0.2 it takes about eight frames to
			// return to normal speed.
			while(Time.timeScale < 1)
			{
				Time.timeScale += .1f;
				yield return null;
			}
		}
		
		Vector3 pos = t.position;
		
		randomExplosion = exp[Random.Range(0, exp.Length)];
		// Three explosions follow. The first is at full scale on the exact position. The next two
		// are jittered up to ±0.2 with scales 0.6 and 0.7. Each spawns at z -3 with a random z
		// rotation, and its scale and sound are set one frame after spawning.
		Transform ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform, new Vector3(pos.x, pos.y, -3f), Quaternion.Euler(0, 0, Random.Range(0,360)));
		yield return null;
		ex.GetComponent<tk2dSprite>().scale = new Vector3(1f, 1f, 1f);
		ex.GetComponent<ExplosionSound>().BigMommaExplosion();
		
		_renderer.enabled = false;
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
		
		
		
		if(!justSelf)
		{
			
			
			// The target effect by type: 1 deactivates the target, 2 calls HeavyBombHit, 4, 5 and
			// 8 despawn it to "Waste", 6 destroys the Tank, and 7 passes this object's tag to
			// Flak. Type 3 and other values do nothing.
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
						_target.GetComponent<Flak>().DespawnSelf(tag);
						break;
					case 8:
						PoolManager.Pools["Waste"].Despawn(_target);
						break;
					default :
						break;
			}
		}

		// do stuff with targets
		
		
		if(!justSelf)
		{
			// After a hit, the invisible body keeps falling. The despawn waits until it drops
			// below y -1.21, checked every 0.1s.
			while(t.position.y > -1.21f)
				yield return new WaitForSeconds(.1f);	
		}
		// Clearing doSlowMo means a later spawn of this instance skips slow motion unless it is
		// set again.
		doSlowMo = false;
		_smoke.enableEmission = false;
		// Smoke emission is stopped first, then the two-second wait lets the trail's particles
		// finish before the despawn.
		yield return new WaitForSeconds(2f);
		
		PoolManager.Pools["GameStuff"].Despawn(t);
	
	}


}
