/*
 * Runs the main menu: it animates the rank badge, stripes, play button and quit button into place,
 * reads keyboard, D-pad and stick input to pick one of three entries, and hands scene changes to
 * the persistent Loader. Start caches transforms and heights, then Raise sets timed flags that
 * Update turns into per-frame slides. Once an entry is chosen, loaded blocks further navigation.
 * LoadRank and Load then pass loadTarget 3 or 5 to the Loader's Order, and the quit entry opens a
 * pooled confirm dialog. QuitGame fades a black square to opaque and then quits.
 */
using UnityEngine;
using System.Collections;

public class MainMenu : MonoBehaviour 
{
	public AudioClip buttonSound;
	public AudioClip buttonSound2;

	public ParticleSystem rankStars2;
	public AudioSource drums;

	public tk2dSprite playSprite;
	public tk2dSprite rankSprite;
	public tk2dSprite quitSprite;

	public GameObject lowerBar;
	public GameObject rank;
	public GameObject rankStripes;

	public Transform quitGUI;

	public tk2dSprite blackSquare;

	public Collider rankCol;

	private float yieldTime = 4.5f;

	private float startRankStripes;
	private float startRank;

	/// <summary>
	/// The goal alpha for blackSquare, either 0 or 1; Update moves toward it at 1 per second.
	/// </summary>
	private int targetAlpha;

	private float rankStripesPoint = 1.73f;
	private float rankPoint = 1.85f;

	private float rankStripesTransformY;
	private float rankTransformY;

	float upPoint = 0.3f;
	float downPoint = -0.3f;
	private float playTransformY;
	private float quitTransformY;

	private ParticleSystem rankStars;

	private AudioSource aud;

	// Ray.
    private Ray ray;
    // Raycast hit.
    private RaycastHit hit;

	private Transform rankStripesTransform;
	private Transform rankTransform;
	private Transform playTransform;
	private Transform quitTransform;
	
    private Transform quitGUIInstance;

    private Loader loadScript;

	private bool loaded = false;
	private bool raise;
	private bool dropRank;
	private bool dropStripes;

	private int slideSpeed = 10;
    /// <summary>
    /// 0 is rank, 1 is quit and 2 is play; the menu starts on play.
    /// </summary>
    private int selected = 2;

    private bool analogDown;
    private bool dPadDown;
    private bool raiseQuit;
    private bool quitConfirm;

	private void Start()
	{
		aud = audio;

		rankStars = rank.GetComponentInChildren<ParticleSystem>();
		rankStripesTransform = rankStripes.transform;
		rankTransform = rank.transform;

		startRankStripes = rankStripesTransform.position.y;
		startRank = rankTransform.position.y;

		playTransform = playSprite.transform.parent;
		rankStripesTransformY = rankStripesTransform.position.y;
		quitTransform = quitSprite.transform;
		quitTransformY = quitTransform.position.y;
		rankTransformY = rankTransform.position.y;
		playTransformY = playTransform.position.y;
		//init

		rankTransform.position = new Vector3(-1.41f, rankTransform.position.y, rankTransform.position.z);
		rankStripesTransform.position = new Vector3(-1.41f, rankStripesTransform.position.y, rankStripesTransform.position.z);

		// These override the field initializers above, so 2.1 and 1.93 are the heights the badge
		// and stripes drop to.
		rankPoint = 2.1f;
		rankStripesPoint = 1.93f;

        // Needs the persistent Loader tagged "13a". Its loading flag gates selection, and it runs
        // the scene change.
        loadScript = GameObject.FindGameObjectWithTag("13a").GetComponent<Loader>();
		StartCoroutine(Raise());
	}

	/// <summary>
	/// Stripes drop at 0.5 s, the badge at 0.6 s with a sound, the play button rises at 1.1 s and
	/// the quit button at 1.6 s.
	/// </summary>
	private IEnumerator Raise()
	{
		yield return new WaitForSeconds(0.5f);

		dropStripes = true;

		yield return new WaitForSeconds(0.1f);

		dropRank = true;
		aud.clip = buttonSound2;
		aud.Play();

		yield return new WaitForSeconds(0.5f);

		raise = true;
		// Stars start only if LoadRank has not already cleared dropRank during the wait.
		if(dropRank)
		{
			rankStars.enableEmission = true;
		}

		yield return new WaitForSeconds(0.5f);

		raiseQuit = true;
	}
	private void Update()
	{
		if(dropStripes)
		{
			// Each frame closes a fraction slideSpeed·deltaTime of the remaining gap, about 1/6 at
			// 60 fps, so elements ease in rather than move at a fixed speed.
			rankStripesTransformY = Mathf.Lerp(rankStripesTransform.position.y, rankStripesPoint, slideSpeed * Time.deltaTime);
		}
		else
		{
			rankStripesTransformY = Mathf.Lerp(rankStripesTransform.position.y, startRankStripes, slideSpeed * Time.deltaTime);
		}
		rankStripesTransform.position = new Vector3(rankStripesTransform.position.x, rankStripesTransformY, rankStripesTransform.position.z);
		if(dropRank)
		{
			rankTransformY = Mathf.Lerp(rankTransform.position.y, rankPoint, slideSpeed * Time.deltaTime);
		}
		else
		{
			rankTransformY = Mathf.Lerp(rankTransform.position.y, startRank, slideSpeed * Time.deltaTime);
		}
		rankTransform.position = new Vector3(rankTransform.position.x, rankTransformY, rankTransform.position.z);
		if(raise)
		{
			// Rising uses the slower factor 7, while dropping uses slideSpeed 10.
			playTransformY = Mathf.Lerp(playTransform.position.y, upPoint, 7 * Time.deltaTime);
		}
		else
		{
			playTransformY = Mathf.Lerp(playTransform.position.y, downPoint, slideSpeed * Time.deltaTime);
		}		

		if(raiseQuit)
		{
			quitTransformY = Mathf.Lerp(quitTransform.position.y, upPoint, 7 * Time.deltaTime);
		}
		else
		{
			quitTransformY = Mathf.Lerp(quitTransform.position.y, downPoint, slideSpeed * Time.deltaTime);
		}

		playTransform.position = new Vector3(playTransform.position.x, playTransformY, playTransform.position.z);
		quitTransform.position = new Vector3(quitTransform.position.x, quitTransformY, quitTransform.position.z);

		rankStripesTransformY = rankStripesTransform.position.y;
		rankTransformY = rankTransform.position.y;
		playTransformY = playTransform.position.y;

		if(!loaded)
		{
			bool move = false;
			float axisInput = Input.GetAxisRaw("LAnalogX");
			float axisMove = Input.GetAxisRaw("DPadH");
			float aim = 0;

	        // Arrow keys are read first, then the D-pad and the stick; a later source overwrites
	        // aim in the same frame.
	        if(Input.GetKeyDown(KeyCode.LeftArrow))
	        {
	            move = true;
		        aim = -1;
	        }
	        else if(Input.GetKeyDown(KeyCode.RightArrow))
	        {
	            move = true;
		        aim = 1;
	        }

	        // Each axis counts as one step per push, the stick from its first reading past 0: it
	        // must return to exactly 0 before it can move again, so holding a stick does not repeat.
	        if(!dPadDown)
	        {
				if(axisMove != 0)
				{
					dPadDown = true; 
					move = true;
					aim = axisMove;
				}
	        }
	        else if(axisMove == 0)
	        {
	            dPadDown = false;
	        }

	        if(!analogDown)
	        {
				if(axisInput != 0)
				{
					analogDown = true; 
					move = true;
					aim = Mathf.Sign(axisInput);
				}
	        }
	        else if(axisInput == 0)
	        {
	            analogDown = false;
	        }

	        if(move)
	        {
		        // Only exact ±1 moves the cursor.
		        if(aim == 1)
				{
					selected += 1;
				}
				else if (aim == -1)
				{
					selected -= 1;
				}
				// The index wraps: Right from play gives 3, which becomes 0 (rank), and Left from
				// rank gives −1, which becomes 2 (play).
				if(selected == 3)
				{
					selected = 0;
				}
				else if(selected == -1)
				{
					selected = 2;
				}
				// Restyles the sprites for the current entry. This also runs when a non-unit aim
				// left selected unchanged.
				switch(selected)
				{
					case 0:
						SelectRank();
						break;
					case 1:
						SelectQuit();
						break;
					case 2:
						SelectPlay();
						break;
				}
			}


			if(Input.GetButtonDown("A") || Input.GetKeyDown(KeyCode.Space))
			{
				// Choices are ignored while the Loader is mid-transition. Setting loaded stops
				// navigation until a quit is cancelled.
				if(!loadScript.loading)
				{
					loaded = true;
					if(selected == 0)
	    				StartCoroutine(LoadRank());
	    			else if(selected == 2)
	    				StartCoroutine(Load());
	    			else if(selected == 1)
	    			{
	    				quitConfirm = true;
	    				aud.clip = buttonSound;
						aud.Play();
	    				// The dialog is placed one unit along z from the main camera's position.
	    				quitGUIInstance = PoolManager.Pools["MenuPool"].Spawn(quitGUI, Camera.main.transform.position + new Vector3(0, 0, 1), Quaternion.identity);
	    			}
				}
			}
		}
		else
		{
			// Only the quit dialog keeps reading input once loaded is set. Cancel despawns it and
			// restores navigation.
			if(quitConfirm)
			{
				if(Input.GetButtonDown("A") || Input.GetKeyDown(KeyCode.Space))
				{
					StartCoroutine(QuitGame());
				}
				else if(Input.GetButtonDown("B") || Input.GetKeyDown(KeyCode.Escape))
				{
					PoolManager.Pools["MenuPool"].Despawn(quitGUIInstance);
					quitConfirm = false;
					loaded = false;
				}
			}
		}

		// MoveTowards at 1 per second reaches targetAlpha exactly, so a fade from 0 to 1 ends
		// after about one second.
		blackSquare.color = new Color(0f, 0f, 0f, Mathf.MoveTowards(blackSquare.color.a, targetAlpha, Time.deltaTime * 1f));
	}

	private IEnumerator QuitGame()
	{
		// The dialog is gone, so neither confirm nor cancel is read again during the fade.
		quitConfirm = false;
		PoolManager.Pools["MenuPool"].Despawn(quitGUIInstance);
		targetAlpha = 1;
		StartCoroutine(DrumsFade());
		// Quits only once the square is fully opaque, about one second after targetAlpha becomes
		// 1.
		while(blackSquare.color.a < 1)
		{
			yield return null;
		}
		Application.Quit();
	}

	private IEnumerator Splash()
	{
		yield return new WaitForSeconds(yieldTime / 2);

		targetAlpha = 1;

		yield return new WaitForSeconds(yieldTime / 2);

		Application.LoadLevel("Main Menu");
	}

	private IEnumerator LoadRank()
	{
		aud.clip = buttonSound;
		aud.Play();

		// Clearing dropRank makes Update slide the badge back to its start height, and the stripes
		// follow 0.1 s later.
		dropRank = false;
		rankStars2.enableEmission = true;
		rankStars2.Play();
		// Unparented so the burst no longer follows its former parent's transform.
		rankStars2.transform.parent = null;

		yield return new WaitForSeconds(0.1f);

		dropStripes = false;

		yield return new WaitForSeconds(0.5f);

		loadScript.closing = true;
		loadScript.loadTarget = 3;
		// The coroutine is started on the Loader, so it keeps running on that surviving object
		// after this menu's scene is replaced.
		loadScript.StartCoroutine(loadScript.Order());
		StartCoroutine(DrumsFade());
	}

	private void SelectPlay()
	{
		playSprite.SetSprite("MainMenu_Play_ON");
		quitSprite.SetSprite("QuitButton");
		rankSprite.color = new Color32(255, 255, 255, 255);
	}

	private void SelectRank()
	{
		playSprite.SetSprite("MainMenu_Play_OFF");
		quitSprite.SetSprite("QuitButton");
		rankSprite.color = new Color32(255, 180, 84, 255);
	}

	private void SelectQuit()
	{
		playSprite.SetSprite("MainMenu_Play_OFF");
		quitSprite.SetSprite("QuitButton_On");
		rankSprite.color = new Color32(255, 255, 255, 255);
	}

	/// <summary>
	/// The play button drops after a quarter of the button clip, and the hand-off to the Loader
	/// (target 5, Level Selector) follows after the full clip plus 0.1 s.
	/// </summary>
	private IEnumerator Load()
	{
		aud.clip = buttonSound;
		aud.Play();
		yield return new WaitForSeconds(buttonSound.length / 4);
		raise = false;
		yield return new WaitForSeconds(buttonSound.length + 0.1f);
		loadScript.loadTarget = 5;
		loadScript.closing = true;
		loadScript.StartCoroutine(loadScript.Order());
		StartCoroutine(DrumsFade());
	}

	/// <summary>
	/// Lowers the drum volume by 0.1 every frame, so from 1 it reaches 0 in ten frames. The loop
	/// never ends on its own and stops only when this object is destroyed.
	/// </summary>
	private IEnumerator DrumsFade()
	{
		while(true)
		{
			drums.volume -= 0.1f;
			yield return null;
		}
	}
}
