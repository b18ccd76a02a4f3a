/*
 * Plays a bird's sounds: random laughs while it stays above a height, and a one-time pair of death
 * sounds when it drops low or is touched by an object tagged 4a. Start builds the clip arrays,
 * preselects a hit sound and a death clip, takes the first two AudioSources and starts PidCheck.
 * PidCheck polls every 5 to 10 seconds, starts Laugh when none is playing, and calls Die between
 * -0.86 and -0.82. The done and done2 flags keep Die's sounds from repeating.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Description: This component controls the behavior of pidgeons in Retired Airplane.
/// (Our one big naming mistake for the game is the Pidgeon class.)
/// </summary>

public class Pidgeon : MonoBehaviour {
	
	public bool doFeathers = true;
	
	public AudioClip s1;
	public AudioClip s2;
	public AudioClip s3;
	
	public AudioClip pL1;	
	public AudioClip pL2;
	public AudioClip pL3;
	public AudioClip pL4;
	public AudioClip pL5;
	public AudioClip pL6;
	public AudioClip pL7;
	public AudioClip pL8;
	public AudioClip pL9;
	public AudioClip pL10;
	public AudioClip pL11;
	public AudioClip pL12;
	public AudioClip pL13;
	public AudioClip pL14;
	public AudioClip pL15;
	
	
	
	public AudioClip pD1;
	public AudioClip pD2;
	public AudioClip pD3;
	public AudioClip pD4;
	public AudioClip pD5;
	public AudioClip pD6;
	public AudioClip pD7;	
	private AudioClip[] deaths;
	private AudioClip[] laughs;
	private AudioClip[] randS;	
	
	private GameObject[] bangs;
	private GameObject rBang;	
	
	public AudioSource aud;
	public AudioSource aud2;
	
	private AudioClip randomS;
	private AudioClip rDeath;
		
	private GameObject gO;
	private Transform deathPos;
	
	private Transform t;
	private bool done;
	private bool laughed;
	private bool done2;
	
	void Start () {
		t = transform;
		CapsuleCollider capCol = GetComponent<CapsuleCollider>();
		gO = gameObject;
		capCol.radius = 0.18f;
		randS = new AudioClip[3];
		randS[0] = s1;
		randS[1] = s2;
		randS[2] = s3;					
		randomS = randS[Random.Range(0,randS.Length)];
		
		
		laughs = new AudioClip[15];
		laughs[0] = pL1;
		laughs[1] = pL2;
		laughs[2] = pL3;
		laughs[3] = pL4;
		laughs[4] = pL5;
		laughs[5] = pL6;
		laughs[6] = pL7;
		laughs[7] = pL8;
		laughs[8] = pL9;
		laughs[9] = pL10;
		laughs[10] = pL11;
		laughs[11] = pL12;
		laughs[12] = pL13;
		laughs[13] = pL14;
		laughs[14] = pL15;
		
		
		// Needs at least two AudioSources: aud plays laughs and the hit sound, and aud2 plays the
		// death clip.
		AudioSource[] src = GetComponents<AudioSource>();
		aud = src[0];
		aud2 = src[1];
		deaths = new AudioClip[7];
		deaths[0] = pD1;
		deaths[1] = pD2;
		deaths[2] = pD3;
		deaths[3] = pD4;
		deaths[4] = pD5;
		deaths[5] = pD6;
		deaths[6] = pD7;	
		rDeath = deaths[Random.Range(0, deaths.Length)];
		StartCoroutine(PidCheck());
	}
	
	IEnumerator PidCheck(){
		// The loop ends once the object is inactive or at or below y -0.86.
		while(gO.activeInHierarchy && t.position.y > -0.86f){
			if(!laughed){
				laughed = true;
				StartCoroutine(Laugh());
			}
			if(t.position.y < -0.82f && !done){
				done = true;
				Die();
			}
			yield return new WaitForSeconds(Random.Range(5f, 10f));
		}
	}
	
	IEnumerator Laugh(){
		AudioClip rLaugh = laughs[Random.Range(0,laughs.Length)];
		aud.clip = rLaugh;
		aud.Play();
		// laughed stays true for the clip's length, so a new laugh can start only on a poll after
		// this one ends.
		yield return new WaitForSeconds(aud.clip.length);
		laughed = false;
	}
	
	void OnTriggerEnter(Collider collision){
		if(!done && collision.gameObject.tag == "4a"){
			done = true;
			Die();
			
		}
	}
	
	/// <summary>
	/// The hit sound on aud replaces any laugh that is still playing, while the death clip plays
	/// alongside it on aud2.
	/// </summary>
	void Die(){
		if(!done2){
			done2=true;
			aud.clip = randomS;
			aud.Play();
			aud2.clip = rDeath;
			aud2.Play();
		}
	}
}
