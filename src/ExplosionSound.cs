/*
 * Handles one pooled explosion. On every spawn it plays a random one of nine clips, resets the
 * sprite scale to 1 and restarts the sprite animation; the clip array is built on the first spawn
 * only. BigMommaExplosion finds colliders within 0.2 units of the explosion at z 0.2 and handles
 * each by tag, calling the matching component on it: a tower, flak, crate, explosion-force object
 * or tank.
 */
using UnityEngine;

public class ExplosionSound : MonoBehaviour 
{
	public AudioSource aud;
	public AudioClip sound1;
	public AudioClip sound2;
	public AudioClip sound3;
	public AudioClip sound4;
	public AudioClip sound5;
	public AudioClip sound6;
	public AudioClip sound7;
	public AudioClip sound8;
	public AudioClip sound9;
	AudioClip randomSound;
	AudioClip[] randSound;
	/// <summary>
	/// Stays true across despawn and respawn, so the array is built once per instance.
	/// </summary>
	bool startDone;
	
	void OnSpawned() 
	{
		if (!startDone) {
			startDone = true;
			randSound = new AudioClip[9];
			randSound[0] = sound1;
			randSound[1] = sound2;
			randSound[2] = sound3;
			randSound[3] = sound4;
			randSound[4] = sound5;
			randSound[5] = sound6;
			randSound[6] = sound7;
			randSound[7] = sound8;
			randSound[8] = sound9;
		}
		
		randomSound = randSound[UnityEngine.Random.Range(0,randSound.Length)];
		aud.clip = randomSound;
		aud.Play();
		GetComponent<tk2dSprite>().scale = new Vector3(1f,1f,1f);
		GetComponent<tk2dSpriteAnimator>().Play();
	}
	
	public void BigMommaExplosion() 
	{
		Vector3 pos = new Vector3(transform.position.x, transform.position.y, 0.2f);
		Collider[] hitColliders = Physics.OverlapSphere(pos, 0.2f);
		// Null entries in the overlap results are skipped.
		foreach (Collider col in hitColliders) {
			if (!col)
				continue;
			
			if (col.tag == "2a") {
				col.GetComponent<Towers>().BigMommaExplosion(pos);
				// The first "2a" collider ends the loop, so colliders after it in the result array
				// are not handled.
				break;
			}
			else if (col.tag == "22a") {
				col.GetComponent<Flak>().DespawnSelf(tag);
			}
			else if (col.tag == "16a") {
				// The tag passed is this explosion's own tag, so the crate awards its +100 unless
				// this object is tagged "1a".
				col.GetComponent<Crates>().DestroyCrate(tag);
			}
			else if (col.tag == "20a") {
				col.GetComponent<AddExplosionForce>().StartCoroutine(col.GetComponent<AddExplosionForce>().Blow());
			}
			else if (col.tag == "24a") {
				col.GetComponent<Tank>().FirstHit(true);
			}
		}
	}
}
