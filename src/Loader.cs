/*
 * Keeps one shutter-style transition object alive across scene loads and uses it to cover the
 * screen, load a scene and uncover it again. Order and Open are timelines: they set the flags
 * startPanels, startBorders, fadeMesh and fadeLoad at timed steps and play sounds. Closing and
 * Opening do the per-frame motion, and only while those flags are set. The shared closing field
 * decides which of the two loops runs, so each timeline flips it to end the other loop. On the
 * Splash scene, Start only parks the shutters open and waits for another scene before it looks up
 * DontDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Loader : MonoBehaviour
{
	public float time = 0.02f;

	// Variables positionPanels.
	public Transform botPanT;
	public Transform topPanT;
	public Transform lBorT;
	public Transform rBorT;
	public Transform tBorT;
	public Transform bBorT;

	/// <summary>
	/// sTBor, sBBor, sTPan, sBPan, sLBor and sRBor are the open positions that Wait sets and
	/// Opening returns to. The e-prefixed fields are the closed positions that Closing moves to.
	/// </summary>
	private float sTBor = 1.65f;
	private float sBBor = -0.55f;
	private float sTPan = 2.2f;
	private float sBPan = -1.2f;
	
	private float eTPan = 1.22f;
	private float eBPan = 0.025f;
	private float sLBor = -1.65f;
	private float sRBor = 1.65f;

	private float eTBor = 1.36f;
	private float eBBor = -0.2f;
	private float eLBor = -1.32f;
	private float eRBor = 1.32f;

	public tk2dSprite mesh;
	public tk2dSprite load;
	public tk2dSprite text;

	public float speed = 5;
	public float fadeSpeed = 1.0f;

	public AudioSource metalLeft;
	public AudioSource metalRight;
	public AudioSource metalDoors;
	public AudioSource metalDoorsClose;
	public AudioSource metalLeft2;
	public AudioSource metalRight2;
	public AudioSource hammerSource;

	public		GameObject		loadBlocker;
	public		TextMesh		retrying;

	public	bool				menu;
	public  bool                loading;
	public	bool		   		loadMenu;
	public int loadTarget = 1;
	public bool closing = false;
	public bool reloading = false;
	public bool startNow = false;
	public bool deleteAll = false;

	public string selector;

	//Retry.
	private	GameObject			gameStuff;
	public  DontDestroy			dDestroy;
	private	Material			retryMat;

	private Control cScript;

	private bool startPanels;
	private bool startBorders;
	private bool fadeMesh = false;
	private bool fadeLoad = false;

	private bool isSplash = true;

	private void Awake()
	{
		DontDestroyOnLoad(this.transform);
	}

	private void Start()
	{
		// This runs on every Start call, including the second call that Wait makes, so all saved
		// PlayerPrefs are wiped twice.
		if(deleteAll)
			PlayerPrefs.DeleteAll();

		// These overwrite the side-border initializers above, so ±1.89 (open) and ±1.56 (closed)
		// are the values that take effect.
		sLBor = -1.89f;
		sRBor = 1.89f;
		eLBor = -1.56f;
		eRBor = 1.56f;

		lBorT.localPosition = new Vector3(sLBor, lBorT.localPosition.y, lBorT.localPosition.z);
		rBorT.localPosition = new Vector3(sRBor, rBorT.localPosition.y, rBorT.localPosition.z);

		// isSplash is private and starts true, so the first Start always hands off to Wait. The
		// code below runs only when Wait calls Start again after a non-Splash scene has loaded.
		if(isSplash)
		{
			StartCoroutine(Wait());
			return;
		}
		else
		{
			selector = null;
		}
		
		// The loaded scene must contain an object tagged "23a". FindGameObjectWithTag returns null
		// otherwise, and the GetComponent call then throws.
		gameStuff		= GameObject.FindGameObjectWithTag("23a");
		dDestroy		= gameStuff.GetComponent<DontDestroy>();

		if(closing)
		{
			lBorT.localPosition = new Vector3(sLBor, lBorT.localPosition.y, lBorT.localPosition.z);
			rBorT.localPosition = new Vector3(sRBor, rBorT.localPosition.y, rBorT.localPosition.z);

			// retryMat is fetched in Wait, which always runs before this branch can be reached.
			retryMat.color = new Color(1, 1, 1, 0);
			text.color = new Color(1, 1, 1, 0);
		}
		else
		{
			reloading = dDestroy.reloading;
		}
	}

	/// <summary>
	/// Caches the retry label's material, puts every shutter part at its open position and makes
	/// all four sprites transparent. It then polls the scene name every 0.2 s.
	/// </summary>
	private IEnumerator Wait()
	{
		retryMat = retrying.renderer.material; 
		retryMat.color = new Color(retryMat.color.r, retryMat.color.g, retryMat.color.b, 0);

		lBorT.localPosition = new Vector3(sLBor, lBorT.localPosition.y, lBorT.localPosition.z);
		rBorT.localPosition = new Vector3(sRBor, rBorT.localPosition.y, rBorT.localPosition.z);
		tBorT.localPosition = new Vector3(tBorT.localPosition.x, sTBor, tBorT.localPosition.z);
		bBorT.localPosition = new Vector3(bBorT.localPosition.x, sBBor, bBorT.localPosition.z);
		topPanT.localPosition = new Vector3(topPanT.localPosition.x, sTPan, topPanT.localPosition.z);
		botPanT.localPosition = new Vector3(botPanT.localPosition.x, sBPan, botPanT.localPosition.z);
		
		mesh.color = new Color(1, 1, 1, 0);
		load.color = new Color(1, 1, 1, 0);
		retryMat.color = new Color(1, 1, 1, 0);
		text.color = new Color(1, 1, 1, 0);

        while(isSplash)
        {
			if(Application.loadedLevelName != "Splash")
			{
				isSplash = false;
				// Start runs again with isSplash false; this loop then ends at its next check.
				Start();
			}

            yield return new WaitForSeconds( 0.2f );
        }
	}

	/// <summary>
	/// Timeline from the call: panels start at 0 s, borders at 0.2 s and both fades at 0.4 s, and
	/// all flags drop at 1.0 s, just before the scene loads. With speed 5 at 60 fps, MoveTowards
	/// steps about 0.083 units a frame, so the top panel's 0.98 travel from 2.2 to 1.22 takes about
	/// 12 frames.
	/// </summary>
	public IEnumerator Order()
	{
		closing = true;
		StartCoroutine( Closing() );

		loading = true;
		// A crash marks the reload on DontDestroy; the shutters show the retry text for that load.
		reloading = dDestroy.reloading;
		dDestroy.reloading = false;

		if(cScript != null)
			cScript.canClick = false;

		//Start of loading sequence.
		startPanels = true;
		metalDoorsClose.Play();
		
		
		yield return new WaitForSeconds(0.2f);
		startBorders = true;
		metalLeft.Play();
		metalRight.Play();
		
		yield return new WaitForSeconds(0.2f);
		fadeMesh = true;
		fadeLoad = true;
		hammerSource.Play();
		
		yield return new WaitForSeconds(0.6f);
		fadeMesh = false;
		fadeLoad = false;
		startPanels = false;
		startBorders = false;

		// Pooled objects are despawned before the scene is replaced.
		dDestroy.DespawnAllOb();

		// 0 loads the scene named by selector, 1 the main menu, 2 reloads the current scene, 3
		// Rank, 5 Level Selector and 6 the next build index. Any other value loads nothing, but
		// Open still runs.
		if(loadTarget == 0)
		{
			Application.LoadLevel(selector);
			StartCoroutine(GetControl());
			// Clearing selector stops a later target 0 from reusing an old scene name.
			selector = null;
		}
		else if(loadTarget == 1)
		{
			Application.LoadLevel("Main Menu");
		}
		else if(loadTarget == 2)
		{
			Application.LoadLevel(Application.loadedLevel);
			StartCoroutine(GetControl());
		}
		else if(loadTarget == 3)
		{
			Application.LoadLevel("Rank");
		}
		else if(loadTarget == 5)
		{
			Application.LoadLevel("Level Selector");
		}
		else if(loadTarget == 6)
		{
			Application.LoadLevel(Application.loadedLevel + 1);
			StartCoroutine(GetControl());
		}
		StartCoroutine( Open() );
	}

	/// <summary>
	/// After 0.1 s, finds the object tagged "10a" and links its Control back to this Loader, so
	/// Order and Open can toggle canClick. It skips the lookup when the loaded scene is Rank.
	/// </summary>
	private IEnumerator GetControl()
	{
		yield return new WaitForSeconds(0.1f);

		if(Application.loadedLevelName != "Rank")
		{
			GameObject c = GameObject.FindGameObjectWithTag("10a");
			cScript = c.GetComponent<Control>();
			cScript.lScript = this;
		}
	}

	/// <summary>
	/// Reverses Order: fades start at 0 s, borders at 0.2 s and panels at 0.4 s. Clicks come back
	/// at 0.7 s, and everything stops at 1.0 s.
	/// </summary>
	private IEnumerator Open()
	{
		PlayerPrefs.Save();

		// Clearing closing ends Closing's loop on its next pass and lets Opening's loop run.
		closing = false;
		StartCoroutine( Opening() );
		
		fadeLoad = true;
		fadeMesh = true;

		yield return new WaitForSeconds(0.2f);

		startBorders = true;
		metalLeft2.Play();
		metalRight2.Play();
		
		yield return new WaitForSeconds(0.2f);
		startPanels = true;
		metalDoors.Play();

		yield return new WaitForSeconds(0.3f);
		if(cScript)
			cScript.canClick = true;

		yield return new WaitForSeconds(0.3f);
		startBorders = false;
		startPanels = false;
		fadeLoad = false;
		fadeMesh = false;

		loading = false;

		// Setting closing ends Opening's loop and leaves the state that the next Order expects.
		closing = true;
	}

	/// <summary>
	/// Starts from the transforms' current positions, so a closing that begins mid-motion continues
	/// from there instead of jumping.
	/// </summary>
	private IEnumerator Closing()
	{
		float bPT = botPanT.localPosition.y;
		float tPT = topPanT.localPosition.y;
		float lBT = lBorT.localPosition.x;
		float rBT = rBorT.localPosition.x;
		float tBT = tBorT.localPosition.y;
		float bBT = bBorT.localPosition.y;

		while(closing)
		{
			if(startPanels)
			{
				bPT = Mathf.MoveTowards (bPT, eBPan, speed * Time.deltaTime);
				tPT = Mathf.MoveTowards (tPT, eTPan, speed * Time.deltaTime);
				botPanT.localPosition = new Vector3(botPanT.localPosition.x, bPT, botPanT.localPosition.z);
				topPanT.localPosition = new Vector3(topPanT.localPosition.x, tPT, topPanT.localPosition.z);
			}
			if(startBorders)
			{
				lBT = Mathf.MoveTowards (lBT, eLBor, speed * Time.deltaTime);
				rBT = Mathf.MoveTowards (rBT, eRBor, speed * Time.deltaTime);
				tBT = Mathf.MoveTowards (tBT, eTBor, speed * Time.deltaTime);
				bBT = Mathf.MoveTowards (bBT, eBBor, speed * Time.deltaTime);
				lBorT.localPosition = new Vector3(lBT, lBorT.localPosition.y, lBorT.localPosition.z);
				rBorT.localPosition = new Vector3(rBT, rBorT.localPosition.y, rBorT.localPosition.z);
				tBorT.localPosition = new Vector3(tBorT.localPosition.x, tBT, tBorT.localPosition.z);
				bBorT.localPosition = new Vector3(bBorT.localPosition.x, bBT, bBorT.localPosition.z);
			}
			if(fadeMesh)
			{
				// Lerp with t = fadeSpeed·deltaTime approaches its target without reaching it.
				// With fadeSpeed 1 at 60 fps, the 0.6 s fade window gives 1 − (1 − 1/60)^36 ≈ 0.45
				// alpha, starting from 0.
				mesh.color = Color.Lerp(mesh.color, new Color(1,1,1,1), fadeSpeed * Time.deltaTime);
			}
			if(fadeLoad)
			{
				load.color = Color.Lerp(load.color, new Color(1,1,1,1), fadeSpeed * Time.deltaTime);
				// reloading picks which label fades: the text sprite for a normal load, the retry
				// label otherwise.
				if(!reloading)
				{
					text.color = Color.Lerp(text.color, new Color(1,1,1,1), fadeSpeed * Time.deltaTime);
				}
				else
				{
					retryMat.color = Color.Lerp(retryMat.color, new Color(1,1,1,1), fadeSpeed * Time.deltaTime);
				}
			}
			yield return null;
			
		}
		
	}

	/// <summary>
	/// Mirrors Closing, moving toward the open positions and alpha 0. It runs while closing is
	/// false.
	/// </summary>
	private IEnumerator Opening()
	{
		float bPT = botPanT.localPosition.y;
		float tPT = topPanT.localPosition.y;
		float lBT = lBorT.localPosition.x;
		float rBT = rBorT.localPosition.x;
		float tBT = tBorT.localPosition.y;
		float bBT = bBorT.localPosition.y;

		while(!closing)
		{
			if(startPanels)
			{
				bPT = Mathf.MoveTowards (bPT, sBPan, speed * Time.deltaTime);
				tPT = Mathf.MoveTowards (tPT, sTPan, speed * Time.deltaTime);
				botPanT.localPosition = new Vector3(botPanT.localPosition.x, bPT, botPanT.localPosition.z);
				topPanT.localPosition = new Vector3(topPanT.localPosition.x, tPT, topPanT.localPosition.z);
			}
			if(startBorders)
			{
				lBT = Mathf.MoveTowards (lBT, sLBor, speed * Time.deltaTime);
				rBT = Mathf.MoveTowards (rBT, sRBor, speed * Time.deltaTime);
				tBT = Mathf.MoveTowards (tBT, sTBor, speed * Time.deltaTime);
				bBT = Mathf.MoveTowards (bBT, sBBor, speed * Time.deltaTime);
				lBorT.localPosition = new Vector3(lBT, lBorT.localPosition.y, lBorT.localPosition.z);
				rBorT.localPosition = new Vector3(rBT, rBorT.localPosition.y, rBorT.localPosition.z);
				tBorT.localPosition = new Vector3(tBorT.localPosition.x, tBT, tBorT.localPosition.z);
				bBorT.localPosition = new Vector3(bBorT.localPosition.x, bBT, bBorT.localPosition.z);
				
			}
			if(fadeMesh)
			{
				mesh.color = Color.Lerp(mesh.color, new Color(1,1,1,0), fadeSpeed * Time.deltaTime);
			}
			if(fadeLoad)
			{
				load.color = Color.Lerp(load.color, new Color(1,1,1,0), fadeSpeed * Time.deltaTime);
				if(!reloading)
				{
					text.color = Color.Lerp(text.color, new Color(1,1,1,0), fadeSpeed * Time.deltaTime);
				}
				else
				{
					retryMat.color = Color.Lerp(retryMat.color, new Color(1,1,1,0), fadeSpeed * Time.deltaTime);
				}
			}
			yield return null;
		}
	}
}
