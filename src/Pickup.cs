/*
 * Makes a sinking pickup that, when touched by an object tagged 4a, applies its reward to the
 * Control found by tag 10a and then despawns. Start caches the transform, picks one of four sounds
 * and finds Control, which OnTriggerEnter needs. Update lowers it by downVel per second, and
 * OnTriggerEnter, guarded by done, grants the reward, plays effects and starts Fade.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Description: This component controls the behavior of pickups (powerups) in Retired Airplane, which are floating parachutes.
/// </summary>

public class Pickup : MonoBehaviour {
	
	public AudioClip pickup1;
	public AudioClip pickup2;
	public AudioClip pickup3;
	public AudioClip pickup4;
	private AudioClip[] pickup;	
	
	public tk2dSprite para;
	public tk2dSprite obj;
	
	private AudioClip randPickup;
	
	/// <summary>
	/// A value of 1 adds val to bombsLeft, 2 sets bigMommaVal to val, and 3 sets missiles to val
	/// and calls MissileStart; any other value grants nothing.
	/// </summary>
	public int whichPickup=1;
	private bool done;
	
	private Transform _t;
	private float downVel = 0.15f;
	
	public GameObject stars;
	public GameObject glow;
	public int val = 3;
	
	private GameObject c;
	private Control cScript;
	
	/// <summary>
	/// Set by Missile when one of its missiles claims this pickup, so a second missile passes
	/// through.
	/// </summary>
	public bool used;
	
	void Start () {
		_t = transform;
		pickup = new AudioClip[4];
		pickup[0] = pickup1;
		pickup[1] = pickup2;
		pickup[2] = pickup3;
		pickup[3] = pickup4;						
		randPickup = pickup[Random.Range(0,pickup.Length)];
		
		c = GameObject.FindGameObjectWithTag("10a");
		cScript = c.GetComponent<Control>();
		_t.localScale = new Vector3(_t.localScale.x, _t.localScale.y, 2f);
	}
	
	void Update () {
		float d = downVel * Time.deltaTime;
		// Holds the new y despite its name; z is pinned at -0.19.
		float zPos = _t.position.y - d;
		_t.position = new Vector3(_t.position.x,zPos,-0.19f);
	}
	
	void OnTriggerEnter(Collider other) {
		if(!done && other.gameObject.tag == "4a"){
			StartCoroutine(Fade());
			done = true;
			if(whichPickup == 1){
				cScript.bombsLeft += val;
				cScript.bLText.text = cScript.bombsLeft.ToString();
			}
			else if(whichPickup == 2){
				cScript.bigMommaVal = val;
			}
			else if(whichPickup == 3){
				cScript.missiles = val;
				cScript.MissileStart();
			}
			Vector3 theP = _t.position;
			AudioSource.PlayClipAtPoint(randPickup, theP, 1f);
			PoolManager.Pools["GameStuff"].Spawn(stars.transform, theP + new Vector3(0f, 0f, -0.4f), Quaternion.identity);
			PoolManager.Pools["GameStuff"].Spawn(glow.transform, theP + new Vector3(0f, 0f, -1f), Quaternion.identity);
			PoolManager.Pools["Waste"].Despawn(_t, 0.02f);
		}
	}
	IEnumerator Fade(){
		float newColor = 1f;
		while(para.color.a > 0){
			newColor -= 0.1f;
			para.color = new Color(1f, 1f, 1f, newColor);
			obj.color = new Color(1f, 1f, 1f, newColor);
			yield return null;	
		}
	}
}
