/*
 * Handles one breakable crater segment that can touch neighbouring segments. The first collision
 * with a "1a" object starts Control.TouchDown. Blow destroys the segment: it hides the pieces it
 * shares with neighbours that are already blown, spawns a rock spray, hides the cliff and grass
 * meshes and shows the damaged sprite. It also shows "-300" and takes that from Control's
 * enemiesScore, then spawns loose rocks over several frames. The blown flag and the DesPieceRender
 * fields are read by neighbouring Crater instances during their own Blow.
 */
using UnityEngine;
using System.Collections;

public class Crater : MonoBehaviour 
{
	public GameObject r1;
	public GameObject r2;
	public GameObject r3;
	public GameObject r4;
	public GameObject r5;
	public GameObject r6;
	public GameObject r7;
	public GameObject rockSpray;
	public GameObject scoreText;
	
	public GameObject lCrat;
	public GameObject rCrat;
	
	public bool blown;
	public bool end;
	public Collider endCol;
	
	public MeshRenderer lDesPieceRender;
	public MeshRenderer rDesPieceRender;
	
	MeshRenderer cliffMesh;
	MeshRenderer grassMesh;
	GameObject child;
	GameObject gCol;
	
	/// <summary>
	/// Start fills this from the seven public rock prefabs, so Blow can pick one at random by
	/// index.
	/// </summary>
	GameObject[] rRock;
	
	Collider c;
	Bomb bombScript;
	Control cScript;
	
	Crater rCratScript;
	Crater lCratScript;
	
	bool done;
	/// <summary>
	/// The number of loose rocks Blow spawns is one more than this value.
	/// </summary>
	int n;
	
	Transform t;
	
	void Start () 
	{
		t = transform;
		rRock = new GameObject[7];
		rRock[0] = r1;
		rRock[1] = r2;
		rRock[2] = r3;
		rRock[3] = r4;
		rRock[4] = r5;
		rRock[5] = r6;
		rRock[6] = r7;
		
		// A neighbour script is cached only if that neighbour is active at Start. Otherwise it
		// stays null and Blow leaves that side's shared piece alone.
		if (rCrat && rCrat.activeInHierarchy)
			rCratScript = rCrat.GetComponentInChildren<Crater>();
		if (lCrat && lCrat.activeInHierarchy)
			lCratScript = lCrat.GetComponentInChildren<Crater>();
		
		// The cliff mesh lives on the parent, so this object must have a parent with a
		// MeshRenderer.
		cliffMesh = t.parent.GetComponent<MeshRenderer>();
		grassMesh = GetComponentInChildren<MeshRenderer>();
		
		gCol = GameObject.FindGameObjectWithTag("10a");
		cScript = gCol.GetComponent<Control>();
		child = GetComponentInChildren<tk2dSprite>().gameObject;
		c = collider;
		// The integer Random.Range excludes its upper bound, so n is 4, 5 or 6.
		n = Random.Range(4, 7);
	}
	
	void OnCollisionEnter(Collision collision) 
	{
		if (!done && collision.gameObject.tag == "1a") {
			done = true;
			cScript.StartCoroutine(cScript.TouchDown());
		}
	}
	
	public IEnumerator Blow() 
	{
		Vector3 pos = t.position;
		// Setting done here stops a later collision from starting TouchDown on a crater that is
		// already blown.
		done = true;
		
		// A neighbour that blew first left its shared piece visible, so both halves of the shared
		// edge are hidden now.
		if (lCratScript && lCratScript.blown) {
			lDesPieceRender.enabled = false;
			if (lCratScript.rDesPieceRender)
				lCratScript.rDesPieceRender.enabled = false;
		}
		if (rCratScript && rCratScript.blown) {
			rDesPieceRender.enabled = false;
			if (rCratScript.lDesPieceRender)
				rCratScript.lDesPieceRender.enabled = false;
		}
		
		Transform rocks = PoolManager.Pools["GameStuff"].Spawn(rockSpray.transform, pos + new Vector3(0, 0.2f, 0.1f), Quaternion.identity);
		ParticleSystem rPart = rocks.gameObject.GetComponent<ParticleSystem>();
		rPart.Play();
		
		cliffMesh.enabled = false;
		grassMesh.enabled = false;
		child.gameObject.SetActive(true);
		blown = true;
		c.enabled = false;
		
		Transform sText = PoolManager.Pools["GameStuff"].Spawn(scoreText.transform, pos + new Vector3(0, 0.5f, -8), Quaternion.identity);
		sText.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		
		TextMesh tex = sText.GetComponent<TextMesh>();
		tex.text = "-300";
		cScript.enemiesScore -= 300;
		
		// The loop runs from n down to 0 inclusive, one spawn per frame. With n = 5 that is 6
		// rocks over 6 frames.
		int i = n; 
		while (i >= 0) {
			GameObject cRock = rRock[UnityEngine.Random.Range(0,rRock.Length)];
			PoolManager.Pools["GameStuff"].Spawn(cRock.transform, new Vector3(pos.x, pos.y + 0.1f, -3.8f), Quaternion.identity);
			n--;
			yield return null;
			i--;
		}
		
		// endCol is turned off only after the last rock has spawned.
		if (endCol)
			endCol.enabled = false;
	}
}
