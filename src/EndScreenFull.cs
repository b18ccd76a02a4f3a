/*
 * Runs the end screen. Start caches the transforms, parks the menu, borders and doors at their
 * starting spots, reads "TotalStars" from PlayerPrefs and starts two timelines. Play lights the
 * flame animations one by one, opens the doors and starts the badge for the player's star tier,
 * then fades in this object's audio. Borders slides the borders in after 2.5 seconds, starts the
 * music and, 4 seconds later, lets the menu move. Update moves every piece on each frame according
 * to those flags. A confirm press starts MenuButtonHit, which closes the doors and asks the Loader
 * to load target 1.
 */
using UnityEngine;
using System.Collections;

public class EndScreenFull : MonoBehaviour 
{
	public GameObject flames;
	
	public GameObject lDoor;
	public GameObject rDoor;
	public GameObject tBor;
	public GameObject bBor;
	public GameObject lBor;
	public GameObject rBor;
	public GameObject supremeCom;
	public GameObject bomberAce;
	public GameObject bomberHawk;
	public GameObject babyBomber;
	public GameObject airMarshall;
	public GameObject menus;
	public AudioClip metalDoorsClose;
	public AudioClip metalDoorsOpen;
	public AudioClip button;
	public AudioSource musicSource;
	
	public ParticleSystem menuStars;
	public ParticleSystem stars;
	
	Transform menusT;
	Transform lBorT;
	Transform rBorT;
	Transform tBorT;
	Transform bBorT;
	Transform lDoorT;
	Transform rDoorT;
	Transform t;
	
	Loader lScript;
	EndScreenBadge badge;
	
	/// <summary>
	/// Update reads these flags each frame to decide which parts move; the coroutines only switch
	/// them.
	/// </summary>
	bool slideDoors;
	bool slideBorders;
	bool loadedNext;
	bool closeDoors;
	bool downMenu;
	bool canMoveMenu;
	
	int totStars;
	
	GameObject loader;
	
	/// <summary>
	/// Borders and doors move at 3 units per second. The left door goes from -0.589 to -1.74, 1.151
	/// units, in roughly 0.38 seconds.
	/// </summary>
	float speed = 3f;
	
	float tBStart = 2.3f;
	float bBStart = -0.3f;
	float lBStart = -2.22f;
	float rBStart = 2.22f;
	
	float tBEnd = 2.0f;
	float bBEnd = -0.04f;
	float lBEnd = -1.89f;
	float rBEnd = 1.89f;
	
	/// <summary>
	/// Doors begin at these positions, slideDoors moves them out to the end positions below, and
	/// closeDoors brings them back.
	/// </summary>
	float lStartPos = -0.589f;
	float rStartPos = 0.616f;
	
	float lEndPos = -1.74f;
	float rEndPos = 1.75f;
	
	void Start () 
	{
		menusT = menus.transform;
		lBorT = lBor.transform;
		rBorT = rBor.transform;
		tBorT = tBor.transform;
		bBorT = bBor.transform;
		lDoorT = lDoor.transform;
		rDoorT = rDoor.transform;
		t = transform;
		
		// 0.837 is the menu's lowered height; Update later raises it to 1.304 and lowers it back
		// here after a confirm.
		menusT.position = new Vector3(menusT.position.x, 0.837f, menusT.position.z);
		
		loader = GameObject.FindGameObjectWithTag("13a");
		lScript = loader.GetComponent<Loader>();
		
		lBorT.position = new Vector3(lBStart, lBorT.position.y, lBorT.position.z);
		rBorT.position = new Vector3(rBStart, rBorT.position.y, rBorT.position.z);
		tBorT.position = new Vector3(tBorT.position.x, tBStart, tBorT.position.z);
		bBorT.position = new Vector3(bBorT.position.x, bBStart, bBorT.position.z);
		
		lDoorT.position = new Vector3(lStartPos, lDoorT.position.y, lDoorT.position.z);
		rDoorT.position = new Vector3(rStartPos, rDoorT.position.y, rDoorT.position.z);
		
		totStars = PlayerPrefs.GetInt("TotalStars", 0);
		
		StartCoroutine(Play());
		StartCoroutine(Borders());
	}
	
	IEnumerator Borders() 
	{
		yield return new WaitForSeconds(2.5f);
		AudioSource.PlayClipAtPoint(metalDoorsClose, transform.position, 1f);
		slideBorders = true;
		
		musicSource.Play();
		
		yield return new WaitForSeconds(4);
		canMoveMenu = true;
	}
	
	IEnumerator Play() 
	{
		foreach (Transform go in flames.transform) {
			go.GetComponentInChildren<tk2dSpriteAnimator>().Play();
			// Flames start 0.05 seconds apart, in child order.
			yield return new WaitForSeconds(0.05f);
		}
		
		yield return new WaitForSeconds(2f);
		slideDoors = true;
		
		// These bands match the tiers EndScreenBadge checks. For example, 100 stars picks
		// bomberHawk with tier 3, and Do then finds 95 to 104 and shows class 2.
		if (totStars >= 0 && totStars < 50) {
			badge = babyBomber.GetComponent<EndScreenBadge>();
			badge.totStars = totStars;
			badge.StartCoroutine(badge.Do(1));
		}
		else if (totStars >= 50 && totStars < 90) {
			badge = airMarshall.GetComponent<EndScreenBadge>();
			badge.totStars = totStars;
			badge.StartCoroutine(badge.Do(2));
		}
		else if (totStars >= 90 && totStars < 120) {
			badge = bomberHawk.GetComponent<EndScreenBadge>();
			badge.totStars = totStars;
			badge.StartCoroutine(badge.Do(3));
		}
		else if (totStars >= 120 && totStars < 150) {
			badge = bomberAce.GetComponent<EndScreenBadge>();
			badge.totStars = totStars;
			badge.StartCoroutine(badge.Do(4));
		}
		else if (totStars >= 150) {
			badge = supremeCom.GetComponent<EndScreenBadge>();
			badge.totStars = totStars;
			badge.StartCoroutine(badge.Do(5));
		}
		
		audio.Play();
		// Volume rises by 0.01 per frame from whatever level the source starts at.
		while (audio.volume < 1) {
			audio.volume += 0.01f;
			yield return null;
		}
	}
	
	void Update () 
	{
		if (canMoveMenu) {
			float newY = menusT.position.y;
			if (downMenu) {
				// Both branches move at 1 unit per second: up to 1.304 until a confirm sets
				// downMenu, then back down to 0.837.
				newY = Mathf.MoveTowards(menusT.position.y, 0.837f, 1f * Time.deltaTime);
				menusT.position = new Vector3(menusT.position.x, newY, menusT.position.z);
			}
			else {
				newY = Mathf.MoveTowards(menusT.position.y, 1.304f, 1f * Time.deltaTime);
				menusT.position = new Vector3(menusT.position.x, newY, menusT.position.z);
			}
		}
		
		// loadedNext makes the confirm fire only once, and it is ignored while the Loader is
		// already loading.
		if (!loadedNext)
			if (Input.GetButtonDown("A") || Input.GetKeyDown(KeyCode.Space))
				if (!lScript.loading) {
					StartCoroutine(MenuButtonHit());
					loadedNext = true;
				}
		
		if (slideBorders) {
			float lBorP = Mathf.MoveTowards(lBorT.position.x, lBEnd, speed * Time.deltaTime);
			float rBorP = Mathf.MoveTowards(rBorT.position.x, rBEnd, speed * Time.deltaTime);
			float tBorP = Mathf.MoveTowards(tBorT.position.y, tBEnd, speed * Time.deltaTime);
			float bBorP = Mathf.MoveTowards(bBorT.position.y, bBEnd, speed * Time.deltaTime);
			
			lBorT.position = new Vector3(lBorP, lBorT.position.y, lBorT.position.z);
			rBorT.position = new Vector3(rBorP, rBorT.position.y, rBorT.position.z);
			tBorT.position = new Vector3(tBorT.position.x, tBorP, tBorT.position.z);
			bBorT.position = new Vector3(bBorT.position.x, bBorP, bBorT.position.z);
		}
		
		// MenuButtonHit clears slideDoors before setting closeDoors, so the two never pull the
		// doors in opposite directions on the same frame.
		if (slideDoors) {
			float lDoorP = Mathf.MoveTowards(lDoorT.position.x, lEndPos, speed * Time.deltaTime);
			float rDoorP = Mathf.MoveTowards(rDoorT.position.x, rEndPos, speed * Time.deltaTime);
			
			lDoorT.position = new Vector3(lDoorP, lDoorT.position.y, lDoorT.position.z);
			rDoorT.position = new Vector3(rDoorP, rDoorT.position.y, rDoorT.position.z);
		}
		
		if (closeDoors) {
			float lDoorP = Mathf.MoveTowards(lDoorT.position.x, lStartPos, speed * Time.deltaTime);
			float rDoorP = Mathf.MoveTowards(rDoorT.position.x, rStartPos, speed * Time.deltaTime);
			
			lDoorT.position = new Vector3(lDoorP, lDoorT.position.y, lDoorT.position.z);
			rDoorT.position = new Vector3(rDoorP, rDoorT.position.y, rDoorT.position.z);
		}
	}
	
	IEnumerator FadeMusic() 
	{
		if (musicSource.isPlaying) {
			while (musicSource.volume > 0) {
				// Volume drops 0.1 per frame, so a full-volume track is silent in about 10 frames.
				musicSource.volume -= 0.1f;
				yield return null;
			}
		}
		yield return null;
	}
	IEnumerator MenuButtonHit() 
	{
		StartCoroutine(FadeMusic());
		AudioSource.PlayClipAtPoint(button, t.position, 1f);
		menuStars.enableEmission = true;
		menuStars.Play();
		// Detaching menuStars means later movement of its old parent no longer carries the burst
		// along.
		menuStars.transform.parent = null;
		stars.enableEmission = false;
		downMenu = true;
		yield return new WaitForSeconds(0.1f);
		slideBorders = false;
		slideDoors = false;
		closeDoors = true;
		AudioSource.PlayClipAtPoint(metalDoorsClose, t.position, 1f);
		yield return new WaitForSeconds(0.2f);
		// The load target and closing flag are set before Order starts, so the Loader sees them
		// when it runs.
		lScript.loadTarget = 1;
		lScript.closing = true;
		StartCoroutine(lScript.Order());
	}
	
	IEnumerator Reload() 
	{
		yield return new WaitForSeconds(1f);
		loadedNext = false;
	}
}
