/*
 * Controls a pooled crate. For its first 2 seconds it makes no sound. After that, any collision
 * with an object not tagged "3a" plays a random bump clip and then waits out a cooldown.
 * CheckEdges returns the crate to the "Waste" pool once its x leaves the range -1.92 to 1.92,
 * checking every 0.3 seconds. DestroyCrate runs when a "4a" or "1a" trigger is entered, and
 * ExplosionSound can also call it. It plays the breaking clip chosen once in Start, spawns debris
 * and despawns the crate.
 */
using UnityEngine;
using System.Collections;

public class Crates : MonoBehaviour 
{
	public int crateNo = 1;
	/// <summary>
	/// This starts true so bump sounds stay muted until YieldStart clears it 2 seconds after Start.
	/// </summary>
	bool justHit = true;
	
	public AudioClip s1;
	public AudioClip s2;
	public AudioClip s3;
	public AudioClip s4;
	public AudioClip s5;
	public AudioClip s6;
	public AudioClip s7;
	public AudioClip s8;
	
	AudioClip[] es;
	AudioClip[] s;
	
	AudioClip[] destroy;
	
	public AudioClip destroy1;
	public AudioClip destroy2;
	public AudioClip destroy3;
	
	AudioClip rE;
	AudioClip dest;
	
	public GameObject towerSpray;
	public GameObject scorePlus;
	
	Transform t;
	
	float camAspect;
	bool done;
	/// <summary>
	/// Both CheckEdges and DestroyCrate set this, which stops the edge loop so the crate is not
	/// despawned twice.
	/// </summary>
	public bool despawned;
	
	float leftSide;
	float rightSide;
	
	Control c;
	
	void Start () 
	{
		c = GameObject.FindGameObjectWithTag("10a").GetComponent<Control>();
		t = transform;
		
		destroy = new AudioClip[3];
		destroy[0] = destroy1;
		destroy[1] = destroy2;
		destroy[2] = destroy3;
		// The breaking clip is picked once per Start, not once per destruction.
		dest = destroy[Random.Range(0, destroy.Length)];
		
		s = new AudioClip[8];
		s[0] = s1;
		s[1] = s2;
		s[2] = s3;
		s[3] = s4;
		s[4] = s5;
		s[5] = s6;
		s[6] = s7;
		s[7] = s8;
		
		leftSide = -1.92f;
		rightSide = 1.92f;
		
		StartCoroutine(YieldStart());
		StartCoroutine(CheckEdges());
	}
	
	IEnumerator CheckEdges() 
	{
		while (!despawned) {
			if (t.position.x > rightSide || t.position.x < leftSide) {
				despawned = true;
				PoolManager.Pools["Waste"].Despawn(t);
			}
			yield return new WaitForSeconds(0.3f);
		}
	}
	
	IEnumerator YieldStart() 
	{
		yield return new WaitForSeconds(2);
		justHit = false;
	}
	
	IEnumerator OnCollisionEnter(Collision _collision) 
	{
		if (_collision.gameObject.tag != "3a" && !justHit) {
			justHit = true;
			audio.clip = s[Random.Range(0, s.Length)];
			audio.Play();
			// The cooldown is the clip count times two: 8 × 2 = 16 seconds before another bump
			// sound can play.
			yield return new WaitForSeconds(s.Length * 2);
			justHit = false;
		}
	}
	
	void OnTriggerEnter(Collider _collision) 
	{
		if (_collision.gameObject.tag == "4a" || _collision.gameObject.tag == "1a")
			DestroyCrate(_collision.gameObject.tag);
	}
	
	public void DestroyCrate(string hitTag) 
	{
		// done makes every later call a no-op, whether it comes from a trigger or an explosion.
		if (done)
			return;
		
		done = true;
		despawned = true;
		
		Vector3 pos = t.position;
		
		// Only a "1a" hit skips the score. Any other tag, including one passed in by
		// ExplosionSound, awards +100.
		if (hitTag != "1a") {
			Transform sp = PoolManager.Pools["GameStuff"].Spawn(scorePlus.transform, new Vector3(pos.x, pos.y, pos.z - 8), Quaternion.identity);
			TextMesh sText = sp.gameObject.GetComponent<TextMesh>();
			sText.text = "+100";
			c.enemiesScore += 100;
		}
		AudioSource.PlayClipAtPoint(dest, pos, 1f);
		PoolManager.Pools["GameStuff"].Spawn(towerSpray.transform, pos + new Vector3(0, 0, -4.5f), Quaternion.identity);
		// The crate returns to the pool 0.1 seconds after the debris spawns.
		PoolManager.Pools["Waste"].Despawn(t, 0.1f);
	}
}
