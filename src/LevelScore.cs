/*
 * Each instance runs one row of a level list. It reads the row's saved best score, best stars and
 * any pending result from PlayerPrefs, using keys that begin with the level name, and locks or
 * unlocks the row to match. Start fills in the texts, then either spawns a pooled padlock or
 * lights the bar. Setup runs once per row: a better pending result raises the stored best, starts
 * the score count-up and unlocks the next row by calling its Start. PlaceBar stacks rows down the
 * nextLevel chain, and Update fades in the stars that SetScore spawns.
 */
using UnityEngine;
using System.Collections;

public class LevelScore : MonoBehaviour {
	public TextMesh levelNum;
	public TextMesh levelName;
	public TextMesh levelScore;
	public TextMesh bestScore;
	public tk2dSprite star1;
	public tk2dSprite star2;
	public tk2dSprite star3;
	public string lName;
	public string num;
	public GameObject starOn;
	public GameObject starOn2;
	public GameObject barOn;
	public GameObject barOff;
	public GameObject barLock;
	public GameObject nextLevel;
	public GameObject padlock;
	public GameObject topBar;
	public GameObject bottomBar;
	public bool delKey;
	public bool unlocked;
	public bool placeBarStart;
	public bool dontUnlock;
	public int _select;
	
	private int newScore;
	private int stars;
	private int fadeStars;
	private int printedScore;
	private int highStars;
	private int highScore;
	private int scrollSpeed = 5000;
	
	private tk2dSprite star4;
	private tk2dSprite star5;
	private tk2dSprite star6;
	
	private Loader lScript;
	private LevelSelector dragScript;
	private LevelScore nextScript;
	
	private Transform padlockInstance;
	private Transform t;
	
	private bool scrollScore;
	private bool updateStars;
	private bool canScroll;
	private bool hasDespawned;
	private bool hasSetup;

	void Start () {

		t = transform;
		
		// With delKey set, this level's saved results are cleared before anything reads them, so
		// the row starts as if never played.
		if (delKey) {
			PlayerPrefs.DeleteKey(lName + "newScore");
			PlayerPrefs.DeleteKey(lName + "HighStars");
			PlayerPrefs.DeleteKey(lName + "HighScore");
			PlayerPrefs.DeleteKey(lName + "newScore");
			PlayerPrefs.DeleteKey(lName + "stars");
			PlayerPrefs.DeleteKey(lName + "hasScrolled");
		}

		lScript = GameObject.FindGameObjectWithTag("13a").GetComponent<Loader>();
		dragScript = Camera.main.GetComponent<LevelSelector>();
		
		levelNum.text = num;
		levelName.text = lName;
		levelName.characterSize = 0.019f;
		levelName.transform.position = new Vector3(levelName.transform.position.x, levelName.transform.position.y - 0.01f, levelName.transform.position.z);
		levelNum.transform.position = new Vector3(levelNum.transform.position.x, levelNum.transform.position.y - 0.005f, levelNum.transform.position.z);
	
		// Any saved best score unlocks the row, whatever the inspector value of unlocked.
		if (PlayerPrefs.HasKey(lName + "HighScore")) {
			unlocked = true;
			Setup();
		}
		else if (unlocked) {
			Setup();
		}
		
		// Starts dimmed to 30% alpha; only the unlocked branch below or Setup raises it to full.
		levelNum.renderer.material.color = new Color(1f, 0.725f, 0.09f, 0.3f);
		
		// dontUnlock keeps the locked look even when a best score exists, and Setup also does
		// nothing for such a row.
		if (!unlocked || dontUnlock) {
			barOff.SetActive(false);
			barLock.SetActive(true);
			bestScore.text = null;
			levelScore.text = null;
			
			// The padlock is parented to the row so it moves when the row list scrolls; Setup
			// despawns it if the row is unlocked later.
			padlockInstance = PoolManager.Pools["SelectorStuff"].Spawn(padlock.transform, t.position + new Vector3(0.2f, -0.03f, -0.1f), Quaternion.identity);
			padlockInstance.parent = t;
		}
		else if (unlocked && !dontUnlock) {
			levelNum.renderer.material.color = new Color(1f, 0.725f, 0.09f, 1f);
			barOff.SetActive(true);
			barLock.SetActive(false);
		}
		
		if (placeBarStart) {
			PlaceBar();
		}
	}
	
	/// <summary>
	/// Places this row's bars relative to it and moves the next row 0.45 below, then recurses down
	/// the chain. For example, a row at y 0 puts the next row at -0.45 and the one after at -0.9.
	/// Each row with a bottomBar sets it again, so the last one in the chain wins.
	/// </summary>
	public void PlaceBar () {
	
		if (!t) {
			t = transform;
		}
		
		if (topBar) {
			topBar.transform.position = new Vector3(topBar.transform.position.x, t.position.y + 0.75f, topBar.transform.position.z);
		}
		
		if (bottomBar) {
			bottomBar.transform.position = new Vector3(bottomBar.transform.position.x, t.position.y - 0.4f, bottomBar.transform.position.z);
		}
		
		if (nextLevel) {
			nextScript = nextLevel.GetComponent<LevelScore>();
			
			nextLevel.transform.position = new Vector3(nextLevel.transform.position.x, t.position.y - 0.45f, nextLevel.transform.position.z);
			
			nextScript.PlaceBar();
		}
		
		if (PlayerPrefs.HasKey(lName + "HighScore")) {
			unlocked = true;
			Setup();
		}
		else if (unlocked) {
			Setup();
		}

	}
	
	/// <summary>
	/// Needs nextScript, which only PlaceBar sets. It briefly makes the parent a child of this row,
	/// moves this row to y -0.17 so the parent follows, then restores the hierarchy. The result is
	/// that the whole list shifts to bring the last unlocked row to that height.
	/// </summary>
	IEnumerator Check () {
		yield return new WaitForSeconds(0.1f);
		if (unlocked && !nextScript.unlocked && !placeBarStart) {
			Transform par = t.parent;
		
			t.parent = null;
			par.parent = t;
			
			t.position = new Vector3(t.position.x, -0.17f, t.position.z);
		
			par.parent = null;
			t.parent = par;
		}
	}
	
	void Setup () {
		// hasSetup makes this run once, even though Start, PlaceBar and the previous row's unlock
		// can each call it.
		if (!hasSetup && !dontUnlock) {
			levelNum.renderer.material.color = new Color(1f, 0.725f, 0.09f, 1f);
			hasSetup = true;
			
			if (!hasDespawned && padlockInstance) {
				hasDespawned = true;
				PoolManager.Pools["SelectorStuff"].Despawn(padlockInstance);
			}
		
			bestScore.text = "Best Score";
			levelScore.text = "0";
		
			highScore = PlayerPrefs.GetInt(lName + "HighScore", 0);
			highStars = PlayerPrefs.GetInt(lName + "HighStars", 0);
		
			// The count-up starts from the old best; the newScore branch below may raise
			// highScore, and Update then counts towards it.
			printedScore = highScore;
			levelScore.text = printedScore.ToString();
		
			// A pending result turns on canScroll even when it is no better, and Update needs that
			// flag for any fading or counting. The key is removed only when the result beats the
			// best.
			if (PlayerPrefs.HasKey(lName + "stars")) {
				canScroll = true;
				stars = PlayerPrefs.GetInt(lName + "stars", 0);
				if (stars > highStars) {
					highStars = stars;
					PlayerPrefs.SetInt(lName + "HighStars", highStars);
					PlayerPrefs.DeleteKey(lName + "stars");
					updateStars = true;
				}
			}
			if (PlayerPrefs.HasKey(lName + "newScore")) {
				canScroll = true;
				newScore = PlayerPrefs.GetInt(lName + "newScore", 0);
				if (newScore > highScore) {
					highScore = newScore;
					PlayerPrefs.SetInt(lName + "HighScore", highScore);
					PlayerPrefs.DeleteKey(lName + newScore);
					StartCoroutine(ScrollScore());
				}
			}
			// A pending result unlocks the next row at once and reruns its Start, so it can
			// despawn its padlock and set itself up.
			if (canScroll && nextLevel) {
				LevelScore next = nextLevel.GetComponent<LevelScore>();
				next.unlocked = true;
				next.Start();
			}
			StartCoroutine(SetScore());
		}
	}
	
	/// <summary>
	/// The 1.5 s wait matches the first star's delay in SetScore, so the count-up and the stars
	/// begin together.
	/// </summary>
	IEnumerator ScrollScore () {
		yield return new WaitForSeconds(1.5f);
		scrollScore = true;
	}
	
	/// <summary>
	/// c1 to c3 start as this row's transform so that the narrow-screen block at the end never
	/// reads a null reference.
	/// </summary>
	IEnumerator SetScore () {
	
		Transform c1 = t;
		Transform c2 = t;
		Transform c3 = t;
		
		// A new best spawns fading stars one at a time, 0.2 s apart. Each step raises fadeStars so
		// Update begins fading that star; otherwise the stored best is shown at once with the
		// plain star prefab.
		if (updateStars) {
		
			if (stars >= 1) {
				yield return new WaitForSeconds(1.5f);
				c1 = PoolManager.Pools["SelectorStuff"].Spawn(starOn.transform, star1.transform.position + new Vector3(0f, -0.006f, -0.05f), Quaternion.identity);
				c1.parent = t;
				star4 = c1.GetComponent<tk2dSprite>();
				fadeStars = 1;
				
				if (stars >= 2) {
					yield return new WaitForSeconds(0.2f);
					c2 = PoolManager.Pools["SelectorStuff"].Spawn(starOn.transform, star2.transform.position + new Vector3(0f, -0.006f, -0.05f), Quaternion.identity);
					c2.parent = t;
					star5 = c2.GetComponent<tk2dSprite>();
					fadeStars = 2;
				
					if (stars == 3) {
						yield return new WaitForSeconds(0.2f);
						c3 = PoolManager.Pools["SelectorStuff"].Spawn(starOn.transform, star3.transform.position + new Vector3(0f, -0.006f, -0.05f), Quaternion.identity);
						c3.parent = t;
						star6 = c3.GetComponent<tk2dSprite>();
						fadeStars = 3;
					}
				}
			}	
		}	
		else {		
			if (highStars >= 1) {
				c1 = PoolManager.Pools["SelectorStuff"].Spawn(starOn2.transform, star1.transform.position + new Vector3(0f, -0.006f, -0.05f), Quaternion.identity);
				c1.parent = t;
				
				if (highStars >= 2) {
					c2 = PoolManager.Pools["SelectorStuff"].Spawn(starOn2.transform, star2.transform.position + new Vector3(0f, -0.006f, -0.05f), Quaternion.identity);
					c2.parent = t;
					
					if (highStars == 3) {
						c3 = PoolManager.Pools["SelectorStuff"].Spawn(starOn2.transform, star3.transform.position + new Vector3(0f, -0.006f, -0.05f), Quaternion.identity);
						c3.parent = t;
					}
				}
			}
		}
		
		if (Screen.width == 480 && stars >= 1) {
		
			c1.localScale = new Vector3(0.7f, 0.7f, 1f);
			
			if (stars >= 2) {
				c2.localScale = new Vector3(0.7f, 0.7f, 1f);
				c2.position = new Vector3(0.8284971f, c2.position.y, c2.position.z);
				
				if (stars == 3) {
					c3.localScale = new Vector3(0.7f, 0.7f, 1f);
					c3.position = new Vector3(1.018145f, c3.position.y, c3.position.z);
				}
			}
		}
	}
	
	public bool isUnlocked () {
		return unlocked;
	}
	
	/// <summary>
	/// Swaps the idle bar for a pooled lit bar and plays a select sound. It waits 0.2 s before
	/// handing the level name to the loader, whose Order coroutine is started on the loader itself.
	/// </summary>
	public IEnumerator Selected () {
		PoolManager.Pools["SelectorStuff"].Spawn(barOn.transform, barOff.transform.position, Quaternion.identity);
		PoolManager.Pools["SelectorStuff"].Despawn(barOff.transform);
		dragScript.Audio();
		yield return new WaitForSeconds(0.2f);
		lScript.closing = true;
		lScript.selector = lName;
		lScript.loadTarget = 0;
		lScript.StartCoroutine(lScript.Order());
	}
	
	void Update () {
		if (unlocked && canScroll) {
			if (scrollScore) {
				// MoveTowards caps each frame's step at 5000 × deltaTime. At 60 fps that is about
				// 83 points, so a rise from 1000 to 5000 takes about 48 frames, or 0.8 s.
				printedScore = Mathf.RoundToInt(Mathf.MoveTowards(printedScore, highScore, scrollSpeed * Time.deltaTime));
				levelScore.text = printedScore.ToString();
			}
			// Every star spawned so far fades in, the earlier ones on to full.
			if (fadeStars >= 1) {
				// Only alpha moves; each frame closes a tenth of the gap for each 0.01 s of
				// deltaTime, about a sixth at 60 fps.
				star4.color = new Color(1, 1, 1, Color.Lerp(star4.color, new Color(1, 1, 1, 1f), 10f * Time.deltaTime).a);
			}
			if (fadeStars >= 2) {
				star5.color = new Color(1, 1, 1, Color.Lerp(star5.color, new Color(1, 1, 1, 1f), 10f * Time.deltaTime).a);
			}
			if (fadeStars == 3) {
				star6.color = new Color(1, 1, 1, Color.Lerp(star6.color, new Color(1, 1, 1, 1f), 10f * Time.deltaTime).a);
			}
		}
	}
}
