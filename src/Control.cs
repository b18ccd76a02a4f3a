/*
 * Runs one level of a side-scrolling bomber, covering plane movement, weapons, landing, pausing
 * and the end-of-level menu. Start places the plane, HUD, land trigger and cameras, and gives
 * audio sources an AudioPaused marker; it then starts WinScreenIsOff, which serves as the
 * per-frame game loop. That loop moves the plane by xVel and yVel, wraps it at the right edge onto
 * the next lev marker through SwitchLevel, reads the bomb, missile, land and heavy-strike inputs,
 * and decides when to land, fail or win. Boosts, landing, nose-dive, missile aiming and HUD slides
 * run as separate coroutines that coordinate only through shared bool flags, which each one checks
 * every frame. WinScreenF replaces the loop with the WinScreenIsOn menu, Pause and Unpause freeze
 * and restore Time.timeScale and audio, and every scene change sets Loader's loadTarget and
 * closing before starting its Order coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Control : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Row index for the plane's altitude. Start uses 1 to 4 to pick the lev marker height,
    /// SwitchLevel advances it on each wrap, and Boost moves it up or down. The value 5 means the
    /// plane has passed lev4, and it makes crossing x -0.31 turn on autoLand.
    /// </summary>
    public int startLev = 1;

    //MOVEMENT, PLAYER
    public int bombsLeft = 10;
    /// <summary>
    /// Horizontal speed in units per second along the plane's own right axis. Start copies it into
    /// startXVel, the value the loop eases back to after a boost.
    /// </summary>
    public float xVel = 0.5f;
    /// <summary>
    /// Picks the clip AudioChange plays. Values 1 to 3 cycle the engine clips, 4 is landing and 5
    /// is diving. DestroyedPlane sets it to 0, which matches no case.
    /// </summary>
    public int planeSoundCounter = 1;
    public Rigidbody _plane;
    /// <summary>
    /// NoseDive turns the plane by noseDiveSpeed * 4, which is 28 degrees per second.
    /// </summary>
    int noseDiveSpeed = 7;
    /// <summary>
    /// Lerp rate per second used in Update for the HUD score boxes. At 60 fps the factor is 3/60 =
    /// 0.05, so a box covers 5% of its remaining distance each frame.
    /// </summary>
    int pickupSpeed = 3;
    public TextMesh bLText;
    /// <summary>
    /// Rate per second at which the plane audio pan moves toward 0.7. Boost(1) raises it to 0.25,
    /// and Land and BoostSub set it back to 0.2.
    /// </summary>
    float audioLerp = 0.2f;
    /// <summary>
    /// bombUp is the absolute Y of the active weapon's score box. bombDown is the offset below
    /// missilePos.y where inactive boxes rest.
    /// </summary>
    float bombUp = -0.94f;
    float bombDown = -0.3f;

    //Camera
    public Camera sc;

    //Paused
    public tk2dSprite pauseSprite;
    /// <summary>
    /// Keeps the blink loop in CanLand running. HitLandTrig clears it.
    /// </summary>
    bool landButtonFlash = false;
    public tk2dSprite landButton;
    public tk2dSprite landButtonOn;
    public GameObject landTrig;

    //Prologue
    public bool tutorial;
    public Transform tutPopup;

    //Missiles
    public tk2dSprite mx1;
    public tk2dSprite mx2;
    public tk2dSprite mx3;
    /// <summary>
    /// The three missile icons in the order MissileScore hides them: mx[2] goes first and mx[0]
    /// goes last.
    /// </summary>
    tk2dSprite[] mx;
    /// <summary>
    /// Together with bombShake, this stops ShakeCamera from starting a new shake while another one
    /// and its 0.2 s tail are still running.
    /// </summary>
    bool missileShake = false;
    /// <summary>
    /// Set only in WinScreenF. It ends the WinScreenIsOff loop, keeps the WinScreenIsOn menu loop
    /// running, and stops CanLand's blinking.
    /// </summary>
    bool winScreenOn;

    //autoland
    public bool autoLand;
    /// <summary>
    /// Guards most plane coroutines. Once it is set, WinScreenIsOff skips all movement and input,
    /// and AudioChange, StopPlane, CanLand and Land do nothing.
    /// </summary>
    public bool planeDestroyed;
    public bool noseDive;
    /// <summary>
    /// While true, the loop zeroes yVel, turns on gravity for the plane's Rigidbody and starts
    /// StopPlane, which shows the win screen after 2 s.
    /// </summary>
    public bool touchedGround;
    /// <summary>
    /// Once set, WinScreenF will not show the win screen. It is set on destruction and when the
    /// plane enters a trigger tagged "1a".
    /// </summary>
    public bool planeCrater;
    /// <summary>
    /// Becomes true when CanLand runs. It enables the B/L land input and makes the loop's fail
    /// check, and FailLand, treat the level as not failed.
    /// </summary>
    public bool canClickLand;

    //Pause and functionality
    public bool isPaused;
    public bool lastLevel;
    public bool setRate;
    public bool autoLandText;


    /// <summary>
    /// Master gate for gameplay input in Update, in the A, land and heavy-strike handlers, in
    /// AimMissile and in the win menu.
    /// </summary>
    public bool canClick;

    //Heavy bomb
    public bool hasUsedHeavy;
    public bool getMoreIconOn;
	
	//New stuff	
	public AudioClip planeSound1;
	public AudioClip planeSound2;
	public AudioClip planeSound3;
	public AudioClip noseDiveSound;
	AudioClip[] button;
	public AudioClip land1;
	public AudioClip land2;
	public AudioClip button1;
	public AudioClip button2;
	AudioClip[] lands;
	AudioClip rButton;
	AudioClip rLand;
	public AudioClip landGlitch;
	
	/// <summary>
	/// With hasUsedHeavy this limits heavy strikes to one per level: both are set when a strike
	/// starts, and the loop calls WinScreenF once hasUsedHeavy is set and this is false again.
	/// </summary>
	public bool heavyBombsFiring;
	
	public bool thisLevelGivesFreeHeavys;

    public Vector3 camPos;
	
	//Level Upgrading
	public Transform lev1;
	public Transform lev2;
	public Transform lev3;
	public Transform lev4;
	
	public int winStarBound;
	
	//win screen 
	public int totalPigeons;
    /// <summary>
    /// Missiles still held. While above zero with no big bomb ready, the loop keeps AimMissile
    /// running, and plain bombs cannot be dropped.
    /// </summary>
    public int missiles;
    public int bigMommaVal;
	public int currentWeapons;
	public int collateral;
	public int enemiesScore;
	public int airtime;
	public int bridgesDestroyed;
	/// <summary>
	/// Count of objects tagged "18a", taken once in Start.
	/// </summary>
	public int totalPidgeons;
	/// <summary>
	/// Incremented once for each object tagged "17a" found in Start. FailLand only forces autoLand
	/// when it is above zero.
	/// </summary>
	public int totalTowers;
	public int _thunderRemaining;
	public int _skyfireRemaining;
	public int _sheepRemaining;
	
	private Transform bMScoreTrans;
	private Transform mScoreTrans;
	private Transform bLScoreTrans;
	private Transform wScreen;
	
	//Loading screen
	private Transform pressedButton;
	
	//Gameobjects
	
	public GameObject planeFire;
	public GameObject bomb;
	public GameObject missileScore;
	public GameObject missile;
	public GameObject bigMommaScore;
	public GameObject bigMommaBomb;
	public GameObject winScreen;
	public GameObject bombScore;
	private GameObject sNext;
	private GameObject sRetry;
	private GameObject sQuit;
	public GameObject landButtonParticles;
	public GameObject newCol;
	public GameObject autoLandTextGo;
	public GameObject pausePlayReset;
	public GameObject lens;
	public GameObject scorePlus;
	private GameObject scoreNum;
	public GameObject scope;
	
	//Other Scripts
	public Airplane pScript;
	public Loader lScript;
	public HeavyBombController hScript;
	
	//Runtime transforms
	private Transform planeTransform;
	private Transform trans;
	private Transform landTrigTrans;
	
	//Audio Stuff
	AudioSource[] allAudioSources;
	AudioSource landAudio;
	AudioSource bgAudio;
	AudioSource planeAudio;
	
	/// <summary>
	/// boostDir selects what BoostIt does: 1 is speed, 2 moves toward a lower lev index and 3
	/// toward a higher one. boostNum counts pending boosts so that only the BoostSub that finishes
	/// last restores normal flight.
	/// </summary>
	private int boostDir;
	private int boostNum;
	
	/// <summary>
	/// yVel as set at Start. BoostSub restores it when a boost ends.
	/// </summary>
	private float startYVel;
	public float yVel;
	/// <summary>
	/// Target Y for boosts 2 and 3, taken from a lev marker. boostX is the extra speed added to
	/// startXVel during boost 1.
	/// </summary>
	private float boostLevel;
	private float boostX;
	public float startXVel;
	
	
	bool buttonChosen;

	//Script Fire
	bool booster;
	/// <summary>
	/// True during a type-1 camera shake and its 0.2 s tail. ShakeCamera ignores other requests
	/// meanwhile.
	/// </summary>
	private bool bombShake;
	/// <summary>
	/// Set once when landing begins. It blocks weapon input, bobbing, wrap effects and speed
	/// recovery, and it pulls yVel toward 2.
	/// </summary>
	bool startLand;
	/// <summary>
	/// Ensures NoseDiveStarted runs only once. While set, NoseDive rotates the plane every frame.
	/// </summary>
	bool noseDiveStarted;
	/// <summary>
	/// While true, the loop does not ease xVel back to startXVel, so the boost-1 speed can last
	/// after the boost ends.
	/// </summary>
	bool slowBoosterFor;
	/// <summary>
	/// Stops the loop from starting FailLand again while one is pending. FailLand clears it if the
	/// out-of-weapons condition no longer holds.
	/// </summary>
	bool failed;
	/// <summary>
	/// Keeps the SlideLand loop running. SlideChange clears it 3 s after CanLand starts.
	/// </summary>
	bool slideLand;
	bool tempCanLand;
	/// <summary>
	/// Set by WinScreenF so that Update stops moving the score boxes once the win screen is up.
	/// </summary>
	bool stopSlide;
	bool stopped;
	
	//Missiles
	Vector3 missileTarg;
	/// <summary>
	/// Reference point for the score boxes that are not in use, which rest at missilePos.y +
	/// bombDown. SlideLand moves its x along with the boxes.
	/// </summary>
	Vector3 missilePos;
	
	Ray ray;
	RaycastHit hit;
	
	//Pausing stuff
	tk2dSprite retrySprite;
	tk2dSprite quitSprite;
	tk2dSprite[] pauseMenuArray;
	AudioPaused audioPauseScript;
	
	//Win Screen
	WinScreen wScript;
	
	//Missiles
	Vector3 lastScopePos = new Vector3(0, 0, 0);
	/// <summary>
	/// The pooled scope object AimMissile moves. Its position becomes the missile target.
	/// </summary>
	Transform missileTarget;
	Camera mc;
	/// <summary>
	/// True while an AimMissile loop is running. The loop uses it to avoid starting a second aim,
	/// and the A bomb handler uses it to leave the press to the scope. canDropMissile is a 0.2 s
	/// cooldown after each launch.
	/// </summary>
	bool missileAiming = false;
	bool canDropMissile = true;
	
	#endregion
    

	#region Main

    /// <summary>
    /// Caches the plane transform and Airplane script in Awake, so both are ready before this
    /// object's Start and before the game loop reads them.
    /// </summary>
    void Awake()
    {
        planeTransform = _plane.transform;
        pScript = _plane.GetComponent<Airplane>();
    }

	// Use this for initialization
	void Start ()
    {
        trans = transform;
        mc = Camera.main;
        // The off and on land-button sprites get the same 0.94 scale, so CanLand can swap them by
        // alpha alone without a jump in size.
        landButton.scale = new Vector3(0.94f, 0.94f, 1);
        landButtonOn.scale = landButton.scale;
        landTrigTrans = landTrig.transform;
        bMScoreTrans = bigMommaScore.transform;
        mScoreTrans = missileScore.transform;
        bLScoreTrans = bombScore.transform;
        planeAudio = _plane.audio;
        // Base speeds. The loop eases xVel back to startXVel, and BoostSub restores yVel to
        // startYVel.
        startXVel = xVel;
        startYVel = yVel;

        //radar lens depth
        if (lens)
        {
            Vector3 pos = lens.transform.position;
            lens.transform.position = new Vector3(pos.x, pos.y, -8.3F);
        }


        //Plane
        planeTransform.position = new Vector3(-3.5f, planeTransform.position.y, -0.3f);
        // The plane starts at x -3.5, left of the -2 that later wraps place it at.
        trans.position = new Vector3(trans.position.x, -1.4f, trans.position.z);


        //Trigger
        landTrig.collider.enabled = false;
        // The land trigger's collider stays off until CanLand enables it. One landing clip is
        // picked at random for the whole level and played by AudioChange case 4.
        landAudio = landTrig.audio;
        lands = new AudioClip[2];
        lands[0] = land1;
        lands[1] = land2;
        rLand = lands[Random.Range(0, lands.Length)];
        button = new AudioClip[2];
        button[0] = button1;
        button[1] = button2;
        landTrigTrans.position = new Vector3(-2, -0.956f, -9.58f);


        //Missile icons
        mx = new tk2dSprite[3];
        // Icon order matters: MissileScore treats the count left after a launch as the index of
        // the icon to hide, so mx[2] disappears first.
        mx[0] = mx1;
        mx[1] = mx2;
        mx[2] = mx3;
        foreach (tk2dSprite i in mx)
        {
            i.transform.localPosition = new Vector3(i.transform.localPosition.x, 0.014f, -.16f);
        }


        //Canvasses
        retrySprite = GameObject.FindGameObjectWithTag("rt").GetComponent<tk2dSprite>();
        // Pause's selection index relies on this array order: 0 is Continue (pauseSprite), 1 is
        // Retry and 2 is Quit. Retry and Quit are found by the tags "rt" and "qu".
        quitSprite = GameObject.FindGameObjectWithTag("qu").GetComponent<tk2dSprite>();
        pauseMenuArray = new tk2dSprite[3];
        pauseMenuArray[0] = pauseSprite;
        pauseMenuArray[1] = retrySprite;
        pauseMenuArray[2] = quitSprite;

        // Each object tagged "17a" is pushed to z 0.008 and counted into totalTowers.
        GameObject[] towerMarkers = GameObject.FindGameObjectsWithTag("17a");

        foreach (GameObject marker in towerMarkers)
        {
            marker.transform.position = new Vector3(marker.transform.position.x, marker.transform.position.y, 0.008f);
            totalTowers++;
        }

        // With no "17a" objects, landing is allowed at once. CanLand is started by name here so
        // that HitLandTrig's StopCoroutine("CanLand") can stop it.
        if (towerMarkers.Length == 0)
        {
            canClickLand = true;
            StartCoroutine("CanLand");
        }


        //Audio
        bgAudio = pausePlayReset.audio;
        // Background music loops until BgFadeOut lowers its volume before a scene change.
        bgAudio.loop = true; 

        // Snapshot of every AudioSource at Start. Pause and Unpause act only on the sources in
        // this array.
        allAudioSources = (AudioSource[])FindObjectsOfType(typeof(AudioSource));

        // Every source not tagged "Ld" gets an AudioPaused component. Pause uses its paused flag
        // to record what it stopped, so Unpause resumes only those sources.
        foreach (AudioSource i in allAudioSources)
        {
            if (i.tag != "Ld")
            {
                i.gameObject.AddComponent<AudioPaused>();
            }
        }


        //Pause button move in
        pausePlayReset.transform.position = new Vector3(1.42f, -0.87f, -12.93f);
        //Score Moving
        mScoreTrans.position = new Vector3(-1.5f, -1.54f, mScoreTrans.position.z);
        // All three score boxes start at y -1.54. The bomb box is then raised to bombUp below, so
        // it begins as the active box.
        bMScoreTrans.position = new Vector3(-1.5f, -1.54f, bMScoreTrans.position.z);
        bLScoreTrans.position = new Vector3(-1.5f, bLScoreTrans.position.y, bMScoreTrans.position.z);

        //Camera setting

        mc.orthographicSize = 1.03f;
        // Both cameras share orthographic size 1.03. The camera in sc is offset 0.064 in x from
        // the main camera.
        sc.orthographicSize = 1.03f;
        mc.transform.position = new Vector3(0, 0, -20);
        sc.transform.position = new Vector3(0.064f, 0, -20);
        
		
		//Assorted
        missilePos = mScoreTrans.position;
        // missilePos was taken just before this move, so it keeps the lowered y -1.54 that
        // inactive boxes rest below.
        bLScoreTrans.position = new Vector3(bLScoreTrans.position.x, bombUp, bLScoreTrans.position.z);
        // Resting position of the main camera. ShakeCamera puts the camera back here after each
        // iTween shake.
        camPos = mc.transform.position;
        
        
		//Win screen
        totalPidgeons = GameObject.FindGameObjectsWithTag("18a").Length;
        // Shows the starting bomb count. DropBomb updates this text on each drop.
        bLText.text = bombsLeft.ToString();
		
		//Trigger scale
        landTrigTrans.localScale = new Vector3(0.94f, 0.94f, 1);

        // startLev 1 to 4 places the plane at that lev marker's height. Any other value leaves the
        // y it already has.
        switch (startLev)
        {
            case 1:
                planeTransform.position = new Vector3(planeTransform.position.x, lev1.position.y, planeTransform.position.z);
                break;
            case 2:
                planeTransform.position = new Vector3(planeTransform.position.x, lev2.position.y, planeTransform.position.z);
                break;
            case 3:
                planeTransform.position = new Vector3(planeTransform.position.x, lev3.position.y, planeTransform.position.z);
                break;
            case 4:
                planeTransform.position = new Vector3(planeTransform.position.x, lev4.position.y, planeTransform.position.z);
                break;
        }

        // Starts the main loop, which runs once per frame until the win screen is shown.
        StartCoroutine(WinScreenIsOff());
    }

    void Update()
    {
        // The HUD slides and the pause key are both gated by canClick. Pausing does not stop this
        // method, but WinScreenIsOff skips bobbing while paused.
        if (canClick)
        {
            // Exactly one score box is raised to bombUp and the others are lowered to missilePos.y
            // + bombDown. The priority is big bomb, then missiles, then bombs. With no weapon
            // left, all three go down.
            if (!stopSlide)
            {
                //Score box
                if (bigMommaVal == 1)
                {
                    // Only Y is lerped for the big-bomb box, so SlideLand can still move its x at
                    // the same time.
                    bMScoreTrans.position = new Vector3(bMScoreTrans.position.x, Vector3.Lerp(bMScoreTrans.position, new Vector3(bMScoreTrans.position.x, bombUp, bMScoreTrans.position.z), pickupSpeed * Time.deltaTime).y, bMScoreTrans.position.z);
                    mScoreTrans.position = Vector3.Lerp(mScoreTrans.position, missilePos + new Vector3(0, bombDown, 0), pickupSpeed * Time.deltaTime);
                    bLScoreTrans.position = new Vector3(bLScoreTrans.position.x, Vector3.Lerp(bLScoreTrans.position, missilePos + new Vector3(0, bombDown, 0), pickupSpeed * Time.deltaTime).y, bMScoreTrans.position.z);
                }
                else if (bigMommaVal == 0)
                {
                    bMScoreTrans.position = new Vector3(bMScoreTrans.position.x, Vector3.Lerp(bMScoreTrans.position, missilePos + new Vector3(0, bombDown, 0), pickupSpeed * Time.deltaTime).y, bMScoreTrans.position.z);
                    // When missiles is above zero the missile box rises. Only when missiles
                    // reaches 0 does the bomb box get its turn.
                    if (missiles == 0)
                    {
                        mScoreTrans.position = Vector3.Lerp(mScoreTrans.position, missilePos + new Vector3(0, bombDown, 0), pickupSpeed * Time.deltaTime);

                        if (bombsLeft > 0)
                        {
                            bLScoreTrans.position = new Vector3(bLScoreTrans.position.x, Vector3.Lerp(bLScoreTrans.position, new Vector3(bLScoreTrans.position.x, bombUp, bLScoreTrans.position.z), pickupSpeed * Time.deltaTime).y, bMScoreTrans.position.z);
                        }
                        else if (bombsLeft == 0)
                        {
                            bLScoreTrans.position = new Vector3(bLScoreTrans.position.x, Vector3.Lerp(bLScoreTrans.position, missilePos + new Vector3(0, bombDown, 0), pickupSpeed * Time.deltaTime).y, bMScoreTrans.position.z);
                        }
                    }
                    else if (missiles > 0)
                    {
                        mScoreTrans.position = Vector3.Lerp(mScoreTrans.position, new Vector3(mScoreTrans.position.x, bombUp, mScoreTrans.position.z), pickupSpeed * Time.deltaTime);
                        bLScoreTrans.position = new Vector3(bLScoreTrans.position.x, Vector3.Lerp(bLScoreTrans.position, missilePos + new Vector3(0, bombDown, 0), pickupSpeed * Time.deltaTime).y, bMScoreTrans.position.z);
                    }
                }
            }

            //Pause Button
            if (Input.GetButtonDown("Start") || Input.GetKeyDown(KeyCode.Escape))
            {
                // The pause key is only read while unpaused. Once Pause is running, its own loop
                // reads the same keys to resume.
                if (!isPaused)
                {
                    StartCoroutine(Pause());
                }
            }
        }
    }

	#endregion

	#region WinScreenIsOff

    /// <summary>
    /// Game loop: one pass per frame until winScreenOn is set. After the plane is destroyed it
    /// keeps yielding but skips everything.
    /// </summary>
    IEnumerator WinScreenIsOff()
    {
        while (!winScreenOn)
        {
            //Bomb Plane.
            if (!planeDestroyed)
            {
                //Stop the plane in the event of a coroutine-escaping F-up
                if (!stopped)
                {
                    // stopped is only latched here on autoLand.
                    if (autoLand)
                    {
                        stopped = true;
                    }
                }

                //Plane Transformation
                planeTransform.position += planeTransform.right * xVel * Time.deltaTime;
                // Horizontal movement follows the plane's own right axis, so nose-dive rotation
                // bends its path. Vertical movement subtracts this object's up axis times yVel.
                planeTransform.position -= transform.up * yVel * Time.deltaTime;


                // Pan eases toward 0.7 while the plane crosses, and each wrap resets it to -0.7.
                // At audioLerp 0.2 a full sweep from -0.7 to 0.7 takes 7 s.
                planeAudio.pan = Mathf.MoveTowards(planeAudio.pan, 0.7F, audioLerp * Time.deltaTime);


                //Plane Oscillation, iTween refuses to function after initialization. 
                if (!noseDive)
                {
                    if (!booster)
                    {
                        if (!startLand)
                        {
                            //Stupid Autoland
                            if(!autoLand)
                            {
                                // Only after SwitchLevel has moved startLev to 5 does crossing x
                                // -0.31 begin the automatic landing.
                                if (planeTransform.position.x >= -0.31f)
                                {
                                    if (startLev == 5)
                                    {
                                        autoLand = true;
                                    }
                                }

                                // Bobbing is skipped while paused. Time.timeScale is 0 by then,
                                // but Time.time-based offsets would still be added.
                                if (!isPaused)
                                {
                                    // The amplitude ping-pongs between 0 and 0.002 over time.
                                    float max = Mathf.PingPong(Time.time, 0.002f);

                                    float offset = Mathf.Sin(Time.time * 5.0f) * max;

                                    // The offset is added to the current y instead of setting it,
                                    // so each frame nudges the plane by at most 0.002.
                                    planeTransform.position = new Vector3(planeTransform.position.x, planeTransform.position.y + offset, planeTransform.position.z);
                                }
                            }
                        }
                    }
                }

                // Rotation is applied every frame once the dive has begun. The one-time setup is
                // below.
                if (noseDiveStarted)
                {
                    NoseDive();
                }

                // Each frame this stays true, another StopPlane starts. They all end in
                // WinScreenF, which acts only once because of winScreenOn.
                if (touchedGround)
                {
                    yVel = 0;
                    _plane.useGravity = true;
                    StartCoroutine(StopPlane());
                }


                //Nose Diving
                if (!touchedGround)
                {
                    // When noseDive becomes true before touching the ground, the fire effect and
                    // Airplane call run once, latched by noseDiveStarted.
                    if (noseDive)
                    {
                        if (!noseDiveStarted)
                        {
                            noseDiveStarted = true;
                            NoseDiveStarted();
                        }
                    }
                }


                //Speeding back up
                if (!startLand)
                {
                    // Normal flight eases xVel back to startXVel at rate 1 per second. It is held
                    // off while slowBoosterFor is set after boost 1.
                    if (!noseDive)
                    {
                        if (!slowBoosterFor)
						{
							if (!autoLand)
							{
                            	xVel = Mathf.Lerp(xVel, startXVel, 1 * Time.deltaTime);
							}
						}
                    }
                }


                //Land
                if (startLand)
                {
                    // Landing pulls yVel toward 2. Because the position subtracts up * yVel, the
                    // plane sinks faster as it lands.
                    yVel = Mathf.Lerp(yVel, 2, 0.8f * Time.deltaTime);
                }

                // Once the heavy strikes are done, the level ends with the win screen.
                if (hasUsedHeavy && !heavyBombsFiring)
                {
                    // WinScreenF guards itself with winScreenOn, so calling it every frame here
                    // has effect only once.
                    WinScreenF();
                }

                if (!autoLand)
                {
                    // Fail check: no bombs, big bomb, missiles or current weapons, and landing is
                    // not yet allowed. failed keeps FailLand from being started twice, and
                    // FailLand re-checks after 2 s.
                    if (!failed)
                    {
                        if (bombsLeft == 0 && bigMommaVal == 0 && missiles == 0 && !canClickLand && currentWeapons == 0)
                        {
                            failed = true;
                            StartCoroutine(FailLand());
                        }
                    }

                    // Sinking to y -0.6 or below forces autoLand.
                    if (planeTransform.position.y <= -0.6f)
                    {
                        autoLand = true;
                    }
                }
    
                // autoLand becomes a landing once: startLand latches, Land starts and xVel is
                // fixed at 1. This is deferred while nose-diving.
                if (autoLand)
                {
                    if (!startLand)
                    {
                        if (!noseDive)
                        {
                            startLand = true;
                            StartCoroutine(Land());
                            xVel = 1;
                        }
                    }
                }


                //"Hit" the end of the screen
                bool isPoint = false;
                // The right edge wraps to x -2 and resets pan to the left, so the engine sound
                // sweeps again.
                if (planeTransform.position.x >= 2.01f)
                {
                    isPoint = true;

                    planeTransform.position = new Vector3(-2, planeTransform.position.y, planeTransform.position.z);
                    planeAudio.pan = -0.7f;
                }

                if (isPoint)
                {
                    // Wrap effects apply only while not landing. The engine clip advances unless
                    // diving.
                    if (!startLand)
                    {
                        if (!noseDive)
                        {
                            AudioChange();
                        }

                        // During a boost, only the speed boost (dir 1) still steps the row on a
                        // wrap. Up and down boosts have already changed startLev themselves.
                        if (!booster)
                        {
                            SwitchLevel();
                        }
                        else
                        {
                            if (boostDir == 1)
                            {
                                SwitchLevel();
                            }
                        }
                    }
                }


                //Missiles
                if (missiles > 0)
                {
                    // Aiming starts automatically whenever missiles are held, no big bomb is
                    // ready, no aim is running and the cooldown is over.
                    if (bigMommaVal == 0)
                    {
                        if (!missileAiming)
                        {
                            if (canDropMissile)
                            {
                                StartCoroutine(AimMissile());
                            }
                        }
                    }
                }

                //*****************
                //*****************
                //*****INPUTS HERE*****
                //*****************
                //*****************

                //Button A - bomb/missile drop
                if ((Input.GetButtonDown("A") || Input.GetKeyDown(KeyCode.Space)) && canClick && !missileAiming)
                {
                    // A press drops the big bomb first when bigMommaVal is 1, and a plain bomb
                    // only when no missiles are held. Missiles are fired by AimMissile's own A
                    // check, which is why this branch needs !missileAiming.
                    if (!startLand)
                    {
                        if (!noseDive)
                        {
                            if (!isPaused)
                            {
                                if (bigMommaVal == 0)
                                {
                                    if (missiles == 0)
                                    {
                                        if (bombsLeft > 0)
                                        {
                                            StartCoroutine(DropBomb());
                                        }
                                    }
                                }
                                else if (bigMommaVal == 1)
                                {
                                    // The big bomb is single use. It spawns from the pool slightly
                                    // behind the plane in z.
                                    bigMommaVal = 0;
                                    PoolManager.Pools["GameStuff"].Spawn(bigMommaBomb.transform, planeTransform.position + new Vector3(0, 0, 0.02f), Quaternion.identity);
                                }
                            }
                        }
                    }
                }
                //Land
                else if (Input.GetButtonDown("B") || Input.GetKeyDown(KeyCode.L))
                {
                    // Landing by button needs canClickLand. HitLandTrig stops the blinking before
                    // autoLand turns this into a landing on the next pass.
                    if (canClick)
                    {
                        if (canClickLand)
                        {
                            HitLandTrig();
                            autoLand = true;
                        }
                    }
                }
                //Keys 1, 2, 3 - skyfire, thunderbuster, sheep barrage: one heavy strike a level
                else if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Alpha3))
                {
                    // If several number keys are pressed in the same frame, the lowest one wins.
                    // The strike number 1 to 3 indexes the counts in the order skyfire, thunder,
                    // sheep.
                    int strike = Input.GetKeyDown(KeyCode.Alpha1) ? 1 : (Input.GetKeyDown(KeyCode.Alpha2) ? 2 : 3);
                    int[] remaining = { _skyfireRemaining, _thunderRemaining, _sheepRemaining };

                    // A strike needs its own count above zero, no earlier strike this level, and
                    // normal unpaused flight.
                    if (canClick && !hasUsedHeavy && !startLand && !autoLand && !noseDive && !isPaused && remaining[strike - 1] > 0)
                    {
                        hasUsedHeavy = true;
                        heavyBombsFiring = true;
                        // Plane colliders are switched off before the strike and the climb out
                        // start.
                        pScript.HeavyBombSwitchOffColliders();
                        StartCoroutine(HeavyBombLand());
                        // Fire runs on the HeavyBombController, so its lifetime is tied to that
                        // object and not to this one.
                        hScript.StartCoroutine(hScript.Fire(strike));
                    }
                }
            }
            // One pass per frame. Coroutines that yield null keep running even at timeScale 0.
            yield return null;
        }
    }

	#endregion

	#region WinScreenIsOn

    /// <summary>
    /// Win menu loop: runs until winScreenOn is cleared, moving a one-step-per-press highlight over
    /// three buttons and starting one load on A.
    /// </summary>
    IEnumerator WinScreenIsOn()
    {
        // Button order from btnArray is Quit (0), Retry (1), Next (2). The highlight starts on
        // Next.
        int currentSelection = 2; //Next
        bool analogDown = false;
        bool dPadDown = false;

        //Load sprite array
        tk2dSprite[] winScreenArray = wScript.btnArray();
        // Initial sprite state matches currentSelection 2.
        winScreenArray[0].SetSprite("btn_QUIT_off");
        winScreenArray[1].SetSprite("btn_RETRY_off");
        winScreenArray[2].SetSprite("btn_NEXT_on");


        // Stops reading input after a choice, while paused, or while canClick is false.
        while (winScreenOn)
        {
            //Lock out inputs at given times

            if (!buttonChosen)
            {
                if (!isPaused)
                {
                    if (canClick)
                    {
                        //Artifice for keyboard
                        float analog = Input.GetAxisRaw("LAnalogX");
                        // Raw axes give -1, 0 or 1. Arrow keys override the stick for one frame
                        // because GetKeyDown fires only on the press frame.
                        float dPad = Input.GetAxisRaw("DPadH");
                        
                        if (Input.GetKeyDown(KeyCode.LeftArrow))
                        {
                            analog = -1;
                        }
                        else if (Input.GetKeyDown(KeyCode.RightArrow))
                        {
                            analog = 1;
                        }


                        // 0 means no step this frame.
                        int newDir = 0;

                        // Edge detection: analogDown latches while the stick is held, so holding
                        // it moves the highlight once. It clears only when the stick returns to 0.
                        if (!analogDown)
                        {
                            if (analog != 0)
                            {
                                newDir = (int)Mathf.Sign(analog);
                                analogDown = true;
                            }
                        }
                        else
                        {
                            if (analog == 0)
                            {
                                analogDown = false;
                            }
                        }


                        //Alternate for dPad
                        if (!dPadDown)
                        {
                            // The D-pad uses its own latch. If both fire in the same frame, the
                            // D-pad direction wins because it is written last.
                            if (dPad != 0)
                            {
                                newDir = Mathf.RoundToInt(dPad);
                                dPadDown = true;
                            }
                        }
                        else
                        {
                            if (dPad == 0)
                            {
                                dPadDown = false;
                            }
                        }


                        //Overall
                        if (newDir != 0)             //Not 0 = not neutral, has been hit in some way
                        {
                            // The current button is turned off before the index changes. The new
                            // one is turned on below.
                            switch (currentSelection)
                            {
                                case 0:
                                    winScreenArray[currentSelection].SetSprite("btn_QUIT_off");
                                    break;
                                case 1:
                                    winScreenArray[currentSelection].SetSprite("btn_RETRY_off");
                                    break;
                                case 2:
                                    winScreenArray[currentSelection].SetSprite("btn_NEXT_off");
                                    break;
                                default:
                                    break;
                            }
                        }


                        //Quit(0), Retry(1), Next(2)
                        if (newDir == -1)            //Clockwise
                        {
                            // The selection wraps at both ends. For example, 0 with -1 becomes 2,
                            // and 2 with +1 becomes 0.
                            if (currentSelection == 0)    //Currently on Quit?
                            {
                                currentSelection = 2;        //Switch to Next
                            }
                            else
                            {
                                currentSelection -= 1;
                            }
                        }
                        else if (newDir == 1)               //Counterclockwise
                        {
                            if (currentSelection == 2)          //Currently on Next?
                            {
                                currentSelection = 0;           //Switch to Quit
                            }
                            else
                            {
                                currentSelection += 1;
                            }  
                        }


                        // Turns on the sprite for the new selection.
                        if (newDir != 0)
                        {
                            switch (currentSelection)
                            {
                                case 0:
                                    winScreenArray[currentSelection].SetSprite("btn_QUIT_on");
                                    break;
                                case 1:
                                    winScreenArray[currentSelection].SetSprite("btn_RETRY_on");
                                    break;
                                case 2:
                                    winScreenArray[currentSelection].SetSprite("btn_NEXT_on");
                                    break;
                                default:
                                    break;
                            }
                                
                        }


                        // A is ignored while the loader is busy. buttonChosen then locks the menu,
                        // so only one of QuitWin, RetryWin or Next starts, each after a 1 s delay.
                        if (Input.GetButtonDown("A") || Input.GetKeyDown(KeyCode.Space))
                        {
                            if (!lScript.loading)
                            {
                                if (currentSelection == 0)
                                {
                                    buttonChosen = true;
                                    wScript.On(); wScript.SnapFinish();
                                    StartCoroutine(QuitWin());
                                }
                                else if (currentSelection == 1)
                                {
                                    buttonChosen = true;
                                    wScript.On(); wScript.SnapFinish();
                                    StartCoroutine(RetryWin());
                                }
                                else if (currentSelection == 2)
                                {
                                    buttonChosen = true;
                                    wScript.On(); wScript.SnapFinish();
                                    StartCoroutine(Next());
                                }
                            }   
                        }
                    }
                }
            }
            

            yield return null;
        }
    }

	#endregion

	#region endgame stuff

    /// <summary>
    /// Called on each wrap. From row 1 the plane always moves to lev2. In rows 2 to 4 it advances
    /// only if its y is within 0.1 of the current row's marker, otherwise it is snapped back to
    /// that row. For example, with startLev 2 and lev2 at y 0.3, a plane at 0.35 moves to lev3,
    /// while one at 0.5 returns to 0.3 and stays on 2.
    /// </summary>
    void SwitchLevel()
    {
        // Read before any move, so the band test uses the height the plane had when it wrapped.
        float planeY = planeTransform.position.y;

        switch (startLev)
        {
            case 1:
                planeTransform.position = new Vector3(planeTransform.position.x, lev2.position.y, planeTransform.position.z);
                startLev = 2;
                break;
            case 2:
                if (planeY <= (lev2.position.y + 0.1f))
                {
                    if (planeY >= (lev2.position.y - 0.1f))
                    {
                        planeTransform.position = new Vector3(planeTransform.position.x, lev3.position.y, planeTransform.position.z);
                        startLev = 3;
                    }
                    else
                    {
                        planeTransform.position = new Vector3(planeTransform.position.x, lev2.position.y, planeTransform.position.z);
                        startLev = 2;
                    }
                }
                else
                {
                    planeTransform.position = new Vector3(planeTransform.position.x, lev2.position.y, planeTransform.position.z);
                    startLev = 2;
                }
                break;
            case 3:
                if (planeY <= (lev3.position.y + 0.1f))
                {
                    if (planeY >= (lev3.position.y - 0.1f))
                    {
                        planeTransform.position = new Vector3(planeTransform.position.x, lev4.position.y, planeTransform.position.z);
                        startLev = 4;
                    }
                    else
                    {
                        planeTransform.position = new Vector3(planeTransform.position.x, lev3.position.y, planeTransform.position.z);
                        startLev = 3;
                    }
                }
                else
                {
                    planeTransform.position = new Vector3(planeTransform.position.x, lev3.position.y, planeTransform.position.z);
                    startLev = 3;
                }
                break;
            case 4:
                // In row 4, passing the band keeps the lev4 height but sets startLev to 5, which
                // arms the autoland at x -0.31.
                if (planeY <= (lev4.position.y + 0.1f))
                {
                    if (planeY >= (lev4.position.y - 0.1f))
                    {
                        planeTransform.position = new Vector3(planeTransform.position.x, lev4.position.y, planeTransform.position.z);
                        startLev = 5;
                    }
                    else
                    {
                        planeTransform.position = new Vector3(planeTransform.position.x, lev4.position.y, planeTransform.position.z);
                        startLev = 4;
                    }
                }
                else
                {
                    planeTransform.position = new Vector3(planeTransform.position.x, lev4.position.y, planeTransform.position.z);
                    startLev = 4;
                }
                break;
            // Row 5 never changes the row again.
            case 5:
                if (planeY <= (lev4.position.y + 0.1f))
                {
                    if (planeY >= (lev4.position.y - 0.1f))
                    {
                        planeTransform.position = new Vector3(planeTransform.position.x, lev4.position.y, planeTransform.position.z);
                        startLev = 5;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// One-time dive setup. The pooled fire effect is parented to the plane so it follows the dive,
    /// and the Airplane script is notified.
    /// </summary>
    void NoseDiveStarted()
    {
        // Spawned 0.2 in front of the plane in z.
        Transform fire = PoolManager.Pools["GameStuff"].Spawn(planeFire.transform, planeTransform.position + new Vector3(0, 0, -0.2f), Quaternion.identity);
        fire.parent = planeTransform;
        pScript.ShitSheep();
    }

    void NoseDive()
    {
        // Rotates about -z at 28 degrees per second, scaled by deltaTime.
        planeTransform.Rotate(new Vector3(0, 0, -1) * (noseDiveSpeed * 4) * Time.deltaTime);
    }

    /// <summary>
    /// planeCrater blocks the win screen, Lose reloads the level 3 s later, and shake 2 plays.
    /// Counter 0 matches no AudioChange case.
    /// </summary>
    public void DestroyedPlane()
    {
        planeCrater = true;
        StartCoroutine(Lose());
        StartCoroutine(ShakeCamera(2));
        planeDestroyed = true;
        planeSoundCounter = 0;
    }

    /// <summary>
    /// Lets the player land. It slides the land trigger and score boxes in for 3 s and enables the
    /// trigger collider. After one frame it blinks the land button every 0.25 s, playing landGlitch
    /// each cycle, until HitLandTrig stops it, the win screen appears or the plane is destroyed.
    /// </summary>
    public IEnumerator CanLand()
    {
        if (!planeDestroyed)
        {
            // SlideLand runs while slideLand is true, and SlideChange clears it after 3 s.
            slideLand = true;
            StartCoroutine(SlideLand());
            StartCoroutine(SlideChange());

            landTrig.collider.enabled = true;
            canClickLand = true;
            // Waits one frame before the flash test.
            yield return null;

            if (canClickLand || tempCanLand)
            {
                landButtonFlash = true;
                // WaitForSeconds uses scaled time, so the blinking freezes while Time.timeScale is
                // 0.
                while (landButtonFlash && !winScreenOn && !planeDestroyed)
                {
                    landButton.color = new Color(1, 1, 1, 0);
                    landButtonOn.color = new Color(1, 1, 1, 1);

                    landAudio.clip = landGlitch;
                    landAudio.Play();

                    yield return new WaitForSeconds(0.25f);

                    landButton.color = new Color(1, 1, 1, 1);
                    landButtonOn.color = new Color(1, 1, 1, 0);

                    yield return new WaitForSeconds(0.25f);
                }
            }
        }
        else
        {
            yield break;
        } 
    }

    IEnumerator StopPlane()
    {
        // Runs 2 s after touching down. Destruction during the wait cancels the win.
        yield return new WaitForSeconds(2);

        if (!planeDestroyed)
        {
            yVel = 0;
            pScript.Stopped();
            WinScreenF();
        }
    }

    /// <summary>
    /// Gives the player 2 s after running out of weapons. If still empty and towers were counted,
    /// it forces autoLand and shows the auto-land text. If weapons or landing came back meanwhile,
    /// it clears autoLand and failed so the check can run again.
    /// </summary>
    IEnumerator FailLand()
    {
        yield return new WaitForSeconds(2);

        if (!canClickLand && bombsLeft == 0 && missiles == 0 && bigMommaVal == 0 && currentWeapons == 0)
        {
            if (totalTowers > 0)
            {
                autoLand = true;
                autoLandText = true;

                AutoLandText autoScript = autoLandTextGo.GetComponent<AutoLandText>();
                autoScript.StartCoroutine(autoScript.Do());
            }
        }
        else
        {
            autoLand = false;
            failed = false;
        }
    }

    /// <summary>
    /// Landing sequence: marks the Airplane as landing, cancels boost state and plays the level's
    /// landing clip at volume 0.5 through AudioChange case 4. After 2 s it fades the engine 0.001
    /// per frame, which takes 500 frames from 0.5.
    /// </summary>
    IEnumerator Land()
    {
        if (!planeDestroyed)
        {
            pScript.landing = true;
            booster = false;
            audioLerp = 0.2f;
            slowBoosterFor = false;
            planeSoundCounter = 4;
            AudioChange();

            yield return new WaitForSeconds(2);

            // Stops if the plane object has been destroyed, since Unity's null check then fails.
            while (_plane && planeAudio.volume > 0)
            {
                planeAudio.volume -= 0.001f;

                yield return null;
            }
        }
        else
        {
            yield break;
        }
    }

    /// <summary>
    /// Public braking step: after 0.5 s it clears the auto-land text flag and lowers xVel by 0.02
    /// per frame. From the landing speed of 1 this takes 50 frames.
    /// </summary>
    public IEnumerator TouchDown()
    {
        yield return new WaitForSeconds(0.5f);

        autoLandText = false;
        if (!planeDestroyed)
        {
            while (xVel > 0)
            {
                xVel -= 0.02f;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Climb out for a heavy strike: a speed boost, a quick growth to 1.2 scale, then a steady
    /// climb.
    /// </summary>
    IEnumerator HeavyBombLand()
    {
        StartCoroutine(Boost(1));

        // MoveTowards at 2 units per second grows from scale 1 to 1.2 in 0.1 s.
        while (planeTransform.localScale.x < 1.2f)
        {
            planeTransform.localScale = Vector3.MoveTowards(planeTransform.localScale, new Vector3(1.2f, 1.2f, 1), 2 * Time.deltaTime);
            yield return null;
        }

        // Clearing booster ends the BoostIt loop started by the Boost(1) call above.
        booster = false;
		
        // Climbs 1 unit per second (MoveTowards step of deltaTime) on every frame. The loop has no
        // exit.
        while (true)
        {
            planeTransform.position = new Vector3(planeTransform.position.x, Mathf.MoveTowards(planeTransform.position.y, planeTransform.position.y + 2, Time.deltaTime), planeTransform.position.z);
            yield return null;
        }
    }


    /// <summary>
    /// Spends the bomb and updates the text before the delay, so quick repeated presses never spend
    /// the same bomb twice. Update already requires bombsLeft above zero.
    /// </summary>
    IEnumerator DropBomb()
    {
        bombsLeft -= 1;
        bLText.text = bombsLeft.ToString();

        yield return new WaitForSeconds(0.025f);
        // The pooled bomb spawns 0.1 behind the plane in z after a 0.025 s delay.
        Transform b = PoolManager.Pools["GameStuff"].Spawn(bomb.transform, planeTransform.position + new Vector3(0, 0, 0.1f), Quaternion.identity);

        Bomb bombS = b.gameObject.GetComponent<Bomb>();
        bombS.pScript = pScript;

        // The Airplane's own release coroutine runs alongside the drop.
        pScript.StartCoroutine(pScript.ReleaseBomb());
    }

    /// <summary>
    /// Missile aiming loop: places a pooled scope, moves it by stick, D-pad or arrows inside a
    /// fixed box, and on A hands the target to MissileDrop. MissileDrop clears missileAiming, which
    /// ends this loop.
    /// </summary>
    IEnumerator AimMissile()
    {
        // Set before the first yield, so the game loop does not start a second aim on the next
        // frame.
        missileAiming = true;
        yield return null;

        Vector3 _newScopePos;

        //Begin Aim
        if (lastScopePos != new Vector3(0, 0, 0))
        {
            // The last aim point is reused. A zero vector means no missile has been fired yet, so
            // the scope starts on the plane at z -10.
            _newScopePos = lastScopePos;
        }
        else
        {
            _newScopePos = new Vector3(planeTransform.position.x, planeTransform.position.y, -10);
        }

        missileTarget = PoolManager.Pools["MissilePool"].Spawn(scope.transform, _newScopePos, Quaternion.identity);

        //Center missile target
        Vector3 missileTargetPosition = missileTarget.position;
        // Clamps the starting point into x -1.7 to 1.7 and y -0.73 to 0.89, the same box the
        // movement checks below use.
        float newTargetX = missileTargetPosition.x;
        float newTargetY = missileTargetPosition.y;

        if (missileTargetPosition.x > 1.7f)
        {
            newTargetX = 1.7f;
        }
        else if (missileTargetPosition.x < -1.7f)
        {
            newTargetX = -1.7f;
        }

        if (missileTargetPosition.y > 0.89f)
        {
            newTargetY = 0.89f;
        }
        else if (missileTargetPosition.y < -0.73f)
        {
            newTargetY = -0.73f;
        }

        missileTarget.position = new Vector3(newTargetX, newTargetY, missileTargetPosition.z);



        // Step per frame per unit of input. It is not scaled by deltaTime, so speed depends on
        // frame rate.
        float targetSpeed = 0.15f;

        Scope _scope = missileTarget.GetComponent<Scope>();

        while (missileAiming)
        {
            if (canClick)
            {
                if (!isPaused)
                {
                    // Landing or destruction fades the scope and leaves the loop at once.
                    if (startLand || planeDestroyed)
                    {
                        StartCoroutine(_scope.Fade());
                        yield break;
                    }

                    // Frozen scopes ignore input until the Scope reports otherwise.
                    if (!_scope.isFrozen())
                    {
                        //Artifice for keyboard and dPad
                        float analogX = Input.GetAxis("LAnalogX");
                        float analogY = Input.GetAxis("LAnalogY");
                        float dPadX = Input.GetAxis("DPadH");
                        float dPadY = Input.GetAxis("DPadV");

                        // The stick's Y is inverted, so pushing up makes it positive. Arrow keys
                        // then override the stick at full strength.
                        analogY = -(analogY);

                        if (Input.GetKey(KeyCode.LeftArrow))
                        {
                            analogX = -1;
                        }
                        if (Input.GetKey(KeyCode.RightArrow))
                        {
                            analogX = 1;
                        }
                        if (Input.GetKey(KeyCode.UpArrow))
                        {
                            analogY = 1;
                        }
                        if (Input.GetKey(KeyCode.DownArrow))
                        {
                            analogY = -1;
                        }


                        //Set raw positions and new positions
                        float newRawX = 0;
                        float newRawY = 0;
                        float newX = missileTarget.position.x;
                        float newY = missileTarget.position.y;


                        //Analog overrides dPad.
                        if (analogX != 0)
                        {
                            // The stick wins over the D-pad on each axis. The D-pad's Y is negated
                            // to match.
                            newRawX = analogX;
                        }
                        else if (dPadX != 0)
                        {
                            newRawX = dPadX;
                        }
                        if (analogY != 0)
                        {
                            newRawY = analogY;
                        }
                        else if (dPadY != 0)
                        {
                            newRawY = -dPadY;
                        }

                        //rawX and rawY dictate upper bound-lower bound logic

                        if (newRawX > 0)
                        {
                            // The bound is checked before the step, so the scope can pass the edge
                            // by up to one step. For example, x 1.65 + 0.15 gives 1.8.
                            if (newX < 1.7f)
                            {
                                newX += newRawX * targetSpeed;
                            }
                        }
                        else if (newRawX < 0)
                        {
                            if (newX > -1.7f)
                            {
                                newX += newRawX * targetSpeed;
                            }
                        }

                        if (newRawY > 0)
                        {
                            if (newY < 0.89f)
                            {
                                newY += newRawY * targetSpeed;
                            }
                        }
                        else if (newRawY < 0)
                        {
                            if (newY > -0.73f)
                            {
                                newY += newRawY * targetSpeed;
                            }
                        }

                        //Overall update
                        missileTarget.position = new Vector3(newX, newY, missileTarget.position.z);



                        //Sender
                        if (Input.GetButtonDown("A") || Input.GetKeyDown(KeyCode.Space))
                        {
                            // Fires only when the cooldown is over. The target is stored with z 0,
                            // and lastScopePos keeps the point for the next aim.
                            if (canDropMissile)
                            {
                                lastScopePos = missileTarget.position;
                                missileTarg = new Vector3(missileTarget.position.x, missileTarget.position.y, 0);
                                StartCoroutine(MissileDrop());
                                _scope.PlayScope();
                            }
                        }
                    }
                }
            }

            yield return null;
        }
    }

    IEnumerator MissileDrop()
    {
        // Waits a frame so the A press that fired does not also reach other handlers as a new
        // action.
        yield return null;

        // Ends the aim loop and starts the cooldown that stops the game loop from reopening aiming
        // straight away.
        missileAiming = false;
        canDropMissile = false;

        // The count is lowered before MissileScore reads it to pick the icon.
        missiles -= 1;
        MissileScore();

        // A pooled newCol marker is placed at the target point, and the missile spawns at the
        // plane with that marker as its target.
        Transform newTarg = PoolManager.Pools["MissilePool"].Spawn(newCol.transform, missileTarg, Quaternion.identity);
        Transform newMissile = PoolManager.Pools["GameStuff"].Spawn(missile.transform, planeTransform.position, Quaternion.identity);

        Missile misScript = newMissile.GetComponent<Missile>();
        misScript.pScript = pScript;
        misScript.targ = newTarg.gameObject;

        yield return new WaitForSeconds(0.2f);
        // After 0.2 s the game loop may start a new aim if missiles remain.
        canDropMissile = true;
    }

    /// <summary>
    /// Updates the icons from the count left after a launch. For example, going from 3 to 2 hides
    /// mx[2] and shows mx[1], and 3 shows mx[2]. Any count outside 0 to 3 resets missiles to 0 and
    /// leaves the icons unchanged.
    /// </summary>
    void MissileScore()
    {
        switch (missiles)
        {
            case 0:
                mx[0].color = new Color(1, 1, 1, 0);
                break;
            case 1:
                mx[1].color = new Color(1, 1, 1, 0);
                mx[0].color = new Color(1, 1, 1, 1);
                break;
            case 2:
                mx[2].color = new Color(1, 1, 1, 0);
                mx[1].color = new Color(1, 1, 1, 1);
                break;
            case 3:
                mx[2].color = new Color(1, 1, 1, 1);
                break;
            default:
                missiles = 0;
                break;
        }
    }

    /// <summary>
    /// Shows the third icon, the first one MissileScore will hide.
    /// </summary>
    public void MissileStart()
    {
        mx[2].color = new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// Applies the current boost every frame while booster stays true. Landing, diving or autoLand
    /// cancel it.
    /// </summary>
    IEnumerator BoostIt()
    {
        while (booster)
        {
            if (startLand || noseDive || autoLand)
            {
                booster = false;
                break;
            }

            switch (boostDir)
            {
                //Speed
                case 1:
                    // Speed boost: xVel eases toward startXVel + boostX. With a start speed of 0.5
                    // and boostX 0.4 it approaches 0.9.
                    xVel = Mathf.Lerp(xVel, startXVel + boostX, 1 * Time.deltaTime);
                    break;
                //Boost up
                case 2:
                    // Up and down boosts move y toward the chosen lev marker at 1 unit per second.
                    planeTransform.position = new Vector3(planeTransform.position.x, Mathf.MoveTowards(planeTransform.position.y, boostLevel, 1 * Time.deltaTime), planeTransform.position.z);
                    break;
                //Boost down
                case 3 :
                    planeTransform.position = new Vector3(planeTransform.position.x, Mathf.MoveTowards(planeTransform.position.y, boostLevel, 1 * Time.deltaTime), planeTransform.position.z);
                    break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Public entry for boosts. dir 1 is speed, 2 moves to the next lower lev index and 3 to the
    /// next higher one, refused at rows 1 and 4. The first request starts BoostSub. A request made
    /// while a boost runs only redirects boostDir, and its count is undone.
    /// </summary>
    public IEnumerator Boost(int dir)
    {
        if (noseDive || startLand || autoLand)
        {
            yield break;
        }
        else
        {
            // runThrough goes false when the requested row is already at its limit.
            bool runThrough = true;

            boostNum += 1;

            switch (dir)
            {
                case 1:
                    audioLerp = 0.25f;
                    slowBoosterFor = true;
                    boostX = 0.4f;
                    // Clearing booster ends any running BoostIt, and the one-frame yield gives it
                    // time to exit before BoostSub starts a new one.
                    booster = false;
                    yield return null;
                    break;
                case 2:
                    // startLev changes as soon as the boost is accepted. This is why a wrap during
                    // an up or down boost does not call SwitchLevel.
                    switch (startLev)
                    {
                        case 1:
                            runThrough = false;
                            break;
                        case 2:
                            startLev = 1;
                            boostLevel = lev1.position.y;
                            break;
                        case 3:
                            startLev = 2;
                            boostLevel = lev2.position.y;
                            break;
                        case 4 :
                            startLev = 3;
                            boostLevel = lev3.position.y;
                            break;
                    }
                    break;
                case 3:
                    switch (startLev)
                    {
                        case 1:
                            startLev = 2;
                            boostLevel = lev2.position.y;
                            break;
                        case 2:
                            startLev = 3;
                            boostLevel = lev3.position.y;
                            break;
                        case 3 :
                            startLev = 4;
                            boostLevel = lev4.position.y;
                            break;
                        case 4:
                            runThrough = false;
                            break;
                    }
                    break;
            }

            if (runThrough)
            {
                boostDir = dir;

                // A boost that is already running carries on with the new boostDir, so this
                // request's count is taken back.
                if (!booster)
                {
                    StartCoroutine(BoostSub());
                }
                else
                {
                    boostNum -= 1;
                }
            }
            else
            {
                boostNum -= 1;
            }
        }
    }

    /// <summary>
    /// Holds a boost for 2 s. If no other boost is counted by then, it ends the boost, restores
    /// yVel and the pan rate, and 1.5 s later releases slowBoosterFor and boostX.
    /// </summary>
    IEnumerator BoostSub()
    {
        if (noseDive || startLand || autoLand)
        {
            yield break;
        }
        else
        {
            booster = true;
            StartCoroutine(BoostIt());

            yield return new WaitForSeconds(2);

            // boostNum 1 means this is the only pending boost. Otherwise the later one ends it.
            if (boostNum == 1)
            {
                if (noseDive || startLand || autoLand)
                {
                    yield break;
                }
                else
                {
                    booster = false;
                    yVel = startYVel;
                    audioLerp = 0.2f;

                    yield return new WaitForSeconds(1.5f);
                    slowBoosterFor = false;
                    boostX = 0;
                }
            }

            boostNum -= 1;
        }
    }

    /// <summary>
    /// Plays one of the two button clips, stops the land-button blinking, and leaves the lit sprite
    /// showing.
    /// </summary>
    void HitLandTrig()
    {
		rButton = button[Random.Range(0, button.Length)];
		landAudio.clip = rButton;
		landAudio.Play();
		
        // CanLand is started by name, so this ends its flashing at once.
        StopCoroutine("CanLand");
        landButtonFlash = false;
        landButton.color = new Color(1, 1, 1, 0);
        landButtonOn.color = new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// Unity allows this trigger callback to be a coroutine. A collider tagged "1a" sets
    /// planeCrater at once, which blocks the win screen, and 0.2 s later tells the Airplane to
    /// destroy itself.
    /// </summary>
    IEnumerator OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "1a")
        {
            planeCrater = true;
            yield return new WaitForSeconds(0.2f);
            pScript.DestroyPlane();
        }
    }



    /// <summary>
    /// Pause-menu retry: loadTarget 2, with the music faded while Loader.Order runs. It is ignored
    /// while a load is in progress.
    /// </summary>
    void Retry()
    {
        if (!lScript.loading)
        {
            lScript.loadTarget = 2;
            lScript.closing = true;
            StartCoroutine(BgFadeOut());
            lScript.StartCoroutine(lScript.Order());
        }
    }


    /// <summary>
    /// Pause-menu quit: the same flow as Retry, with loadTarget 1.
    /// </summary>
    void Quit()
    {
        if (!lScript.loading)
        {
            lScript.loadTarget = 1;
            lScript.closing = true;
            StartCoroutine(BgFadeOut());
            lScript.StartCoroutine(lScript.Order());
        }
    }

    /// <summary>
    /// Restores scale, volume and time, then resumes only the sources Pause marked as paused,
    /// skipping destroyed sources and inactive objects.
    /// </summary>
    public void Unpause()
    {
        isPaused = false;
        foreach (tk2dSprite item in pauseMenuArray)
            item.scale = new Vector3(1, 1, 1);
        // timeScale is back to 1 before Retry or Quit start their loads.
        AudioListener.volume = 1;
        Time.timeScale = 1;

        foreach (AudioSource i in allAudioSources)
        {
            if (i)
            {
                if (i.tag != "Ld")
                {
                    AudioPaused pScript = i.GetComponent<AudioPaused>();

                    if (pScript.paused)
                    {
                        pScript.paused = false;
                        if (pScript.gameObject.activeInHierarchy)
                        {
                            i.Play();
                        }
                    }
                }
            }
        }

        // Started by name so that Pause can stop it if the player pauses again during the slide
        // back.
        StartCoroutine("ResetPauseT");
    }

    /// <summary>
    /// Slides the pause panel back at 10 units per second. MoveTowards lands exactly on the target,
    /// so the exact x comparison does end the loop.
    /// </summary>
    IEnumerator ResetPauseT()
    {
        Transform pauseT = pausePlayReset.transform;

        while (pauseT.position.x != 1.42f)
        {
            pauseT.position = Vector3.MoveTowards(pauseT.position, new Vector3(1.42f, -0.87f, -12.93f), 10 * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Pause flow: blocks gameplay input, mutes, slides the panel in, then sets timeScale to 0 and
    /// pauses playing sources. It then runs a menu loop over Continue (0), Retry (1) and Quit (2)
    /// until Unpause clears isPaused.
    /// </summary>
    public IEnumerator Pause()
    {
        isPaused = true;
        // The panel may still be sliding back from the last pause.
        StopCoroutine("ResetPauseT");
        AudioListener.volume = 0f;
        pauseMenuArray[0].scale = new Vector3(1.2f, 1.2f, 1);
        // Stops running iTween animations, such as a camera shake, before time is frozen.
        iTween.Stop();

        Transform pauseT = pausePlayReset.transform;
        // The slide uses scaled deltaTime, so it must finish before timeScale is set to 0, or it
        // would never move.
        while (pauseT.position.x != 0.65f)
        {
            pauseT.position = Vector3.MoveTowards(pauseT.position, new Vector3(0.65f, -0.87f, -12.93f), 10 * Time.deltaTime);
            yield return null;
        }

        Time.timeScale = 0;

        foreach (AudioSource aud in allAudioSources)
        {
            if (aud)
            {
                if (aud.tag != "Ld")
                {
                    AudioPaused pScript = aud.GetComponent<AudioPaused>();

                    // Only sources that were playing are marked, so Unpause does not start sounds
                    // that were silent.
                    if (aud.isPlaying)
                    {
                        aud.Pause();
                        pScript.paused = true;
                    }
                }
            }
        }
        
        bool analogDown = false;
        bool dPadDown = false;
        int currentSelection = 0;

        // Skips a frame so the press that opened the menu is not read again as a command.
        yield return null;

        //PAUSED LOOP
        while (isPaused)
        {
            //Artifice for keyboard and dPad
            float analog = Input.GetAxisRaw("LAnalogX");
            float dPad = Input.GetAxisRaw("DPadH");

            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                analog = -1;
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                analog = 1;
            }


            int newDir = 0;

            if (!analogDown)
            {
                if (analog != 0)
                {
                    newDir = (int)Mathf.Sign(analog);
                    analogDown = true;
                }
            }
            else
            {
                if (analog == 0)
                {
                    analogDown = false;
                }
            }


            //Alternate for dPad
            if (!dPadDown)
            {
                if (dPad != 0)
                {
                    newDir = Mathf.RoundToInt(dPad);
                    dPadDown = true;
                }
            }
            else
            {
                if (dPad == 0)
                {
                    dPadDown = false;
                }
            }


            //Continue(0), Retry(1), Quit(2)
            if (newDir == -1)               //Clockwise
            {
                // Left and right move the highlight with wraparound, growing the chosen sprite to
                // 1.2 and returning the old one to 1. The edge latches work as in WinScreenIsOn.
                pauseMenuArray[currentSelection].scale = new Vector3(1, 1, 1);

                if (currentSelection == 0)  //Currently on Continue?
                {
                    currentSelection = 2;   //Switch to Quit   
                }
                else                        //Otherwise switch to next
                {
                    currentSelection -= 1;
                }

                pauseMenuArray[currentSelection].scale = new Vector3(1.2f, 1.2f, 1);
            }
            else if (newDir == 1)           //Counterclockwise
            {
                pauseMenuArray[currentSelection].scale = new Vector3(1, 1, 1);

                if (currentSelection == 2)  //Currently on Quit?
                {
                    currentSelection = 0;   //Switch to Continue
                }
                else                        //Otherwise switch to next
                {
                    currentSelection += 1;
                }

                pauseMenuArray[currentSelection].scale = new Vector3(1.2f, 1.2f, 1);
            }

            
            // Every choice calls Unpause first, so time and audio are restored before any load
            // starts.
            if (Input.GetButtonDown("A") || Input.GetKeyDown(KeyCode.Space))
            {
                switch (currentSelection)
                {
                    case 0:
                        Unpause();
                        break;
                    case 1:
                        Unpause();
                        Retry();
                        break;
                    case 2:
                        Unpause();
                        Quit();
                        break;
                }

            }
            else if (Input.GetButtonDown("B") || Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.P) || Input.GetButtonDown("Start"))
            {
                Unpause();
            }
            yield return null;
        }
    }



    //Game Complete

    IEnumerator Next()
    {
        // Waits 1 s after the menu choice, then loads target 6, or target 3 on the last level.
        yield return new WaitForSeconds(1);
        lScript.closing = true;
        lScript.loadTarget = 6;

        if (lastLevel)
        {
            lScript.loadTarget = 3;
        }

        StartCoroutine(BgFadeOut());
        lScript.StartCoroutine(lScript.Order());
    }

    /// <summary>
    /// Reload after a crash: waits 3 s and then until the loader is idle, flags dDestroy for
    /// reloading, and loads target 2.
    /// </summary>
    IEnumerator Lose()
    {
        yield return new WaitForSeconds(3);

        while (lScript.loading)
        {
            yield return null;
        }

        lScript.dDestroy.reloading = true;

        lScript.loadTarget = 2;
        lScript.closing = true;
        StartCoroutine(BgFadeOut());
        lScript.StartCoroutine(lScript.Order());
    }

    /// <summary>
    /// Win-menu quit: after 1 s it loads target 1.
    /// </summary>
    IEnumerator QuitWin()
    {
        yield return new WaitForSeconds(1);
        lScript.loadTarget = 1;
        lScript.closing = true;
        StartCoroutine(BgFadeOut());
        lScript.StartCoroutine(lScript.Order());
    }

    /// <summary>
    /// Win-menu retry: after 1 s it reloads target 2.
    /// </summary>
    IEnumerator RetryWin()
    {
       yield return new WaitForSeconds(1);
       lScript.loadTarget = 2;
       lScript.closing = true;
       StartCoroutine(BgFadeOut());
       lScript.StartCoroutine(lScript.Order()); 
    }

    /// <summary>
    /// Lowers music volume by 0.1 per frame, so it goes from 1 to silent in about 10 frames.
    /// </summary>
    IEnumerator BgFadeOut()
    {
        while (bgAudio.volume > 0)
        {
            bgAudio.volume -= 0.1f;
            yield return null;
        }
    }

	#endregion

	#region AudioChange

    /// <summary>
    /// Called on each wrap and at landing. Cases 1 to 3 play the next engine clip and advance the
    /// counter in a 1→2→3→1 cycle. Cases 4 and 5 keep the counter, so calling again replays the
    /// same clip.
    /// </summary>
    public void AudioChange()
    {
        if (!planeDestroyed)
        {
            switch (planeSoundCounter)
            {
                case 1:
                    planeAudio.clip = planeSound2;
                    planeAudio.Play();
                    planeSoundCounter = 2;
                    break;
                case 2:
                    planeAudio.clip = planeSound3;
                    planeAudio.Play();
                    planeSoundCounter = 3;
                    break;
                case 3:
                    planeAudio.clip = planeSound1;
                    planeAudio.Play();
                    planeSoundCounter = 1;
                    break;
                case 4:  //LAND
                    planeAudio.clip = rLand;
                    planeAudio.volume = 0.5f;
                    planeAudio.Play();
                    break;
                case 5:  //DIVE
                    planeAudio.clip = noseDiveSound;
                    planeAudio.volume = 1;
                    planeAudio.Play();
                    break;
            }
        }
    }

	#endregion

	#region extraCoroutines

    /// <summary>
    /// Waits 2 s and ends.
    /// </summary>
    IEnumerator LoadStorePage()
    {
        yield return new WaitForSeconds(2);
    }

    /// <summary>
    /// Slides the land trigger toward x -1.46 and the three score boxes toward x -0.86 until
    /// slideLand is cleared, then spawns the tutorial popup if this is a tutorial level. From the
    /// Start positions, the trigger's 0.54 takes about 0.22 s at 2.5 per second.
    /// </summary>
    IEnumerator SlideLand()
    {
        float landTrigTarget = -1.46f;
        float scoreTarget = -0.86f;

        // Only x is tracked in locals and written back, so Update can keep lerping the boxes' y at
        // the same time.
        float landTr = landTrigTrans.position.x;
        float bLTr = bLScoreTrans.position.x;
        float mSTr = mScoreTrans.position.x;
        float bMTr = bMScoreTrans.position.x;

        while (slideLand)
        {
            landTr = Mathf.MoveTowards(landTr, landTrigTarget, 2.5f * Time.deltaTime);
            bLTr = Mathf.MoveTowards(bLTr, scoreTarget, 3f * Time.deltaTime);
            mSTr = Mathf.MoveTowards(mSTr, scoreTarget, 3f * Time.deltaTime);
            bMTr = Mathf.MoveTowards(bMTr, scoreTarget, 3f * Time.deltaTime);

            landTrigTrans.position = new Vector3(landTr, landTrigTrans.position.y, landTrigTrans.position.z);
            bLScoreTrans.position = new Vector3(bLTr, bLScoreTrans.position.y, bLScoreTrans.position.z);
            mScoreTrans.position = new Vector3(mSTr, mScoreTrans.position.y, mScoreTrans.position.z);
            bMScoreTrans.position = new Vector3(bMTr, bMScoreTrans.position.y, bMScoreTrans.position.z);

            // missilePos.x moves too, keeping the rest point for inactive boxes under the boxes
            // themselves.
            float newMissilePos = Mathf.MoveTowards(missilePos.x, scoreTarget, 2f * Time.deltaTime);
            missilePos = new Vector3(newMissilePos, missilePos.y, missilePos.z);

            yield return null;
        }

        if (tutorial)
        {
            PoolManager.Pools["TutorialPool"].Spawn(tutPopup, new Vector3(0, 0, 2.29f), Quaternion.identity);
        }
    }

    /// <summary>
    /// Ends SlideLand's loop 3 s after CanLand starts.
    /// </summary>
    IEnumerator SlideChange()
    {
        yield return new WaitForSeconds(3);
        slideLand = false;
    }

    /// <summary>
    /// Plays one shake at a time. Type 1 is light for 0.2 s, type 2 medium for 0.5 s and type 3
    /// large for 1.3 s. The camera is put back at camPos after 0.2 or 0.5 s, and new shakes stay
    /// blocked for another 0.2 s. Other numbers do nothing.
    /// </summary>
    public IEnumerator ShakeCamera(int whichShake)
    {
        if (!bombShake)
        {
            if (!missileShake)
            {
                switch (whichShake)
                {
                    case 1:
                        bombShake = true;
                        iTween.ShakePosition(mc.gameObject, new Vector3(0.03F, 0.03F, 0), 0.2F);
                        yield return new WaitForSeconds(0.2f);
                        mc.transform.position = camPos;
                        yield return new WaitForSeconds(0.2f);
                        bombShake = false;
                        break;
                    case 2:
                        missileShake = true;
                        iTween.ShakePosition(mc.gameObject, new Vector3(0.08F, 0.08F, 0), 0.5F);
                        yield return new WaitForSeconds(0.5f);
                        mc.transform.position = camPos;
                        yield return new WaitForSeconds(0.2f);
                        missileShake = false;
                        break;
                    case 3:
                        missileShake = true;
                        // Type 3 shakes for 1.3 s, but camPos is restored after 0.5 s.
                        iTween.ShakePosition(mc.gameObject, new Vector3(0.16F, 0.1F, 0), 1.3F);
                        yield return new WaitForSeconds(0.5f);
                        mc.transform.position = camPos;
                        yield return new WaitForSeconds(0.2f);
                        missileShake = false;
                        break;
						
                }
            }
        }
    }
	
	/// <summary>
	/// Shows the win screen once, and never after planeCrater has been set.
	/// </summary>
	void WinScreenF()
	{
		if (!winScreenOn)
		{
			if (!planeCrater)
			{
                // Freezes the HUD score boxes.
                stopSlide = true;
				winScreenOn = true;
				// The pooled win screen is placed at a fixed point and given this level's setRate.
				wScreen = PoolManager.Pools["GameStuff"].Spawn(winScreen.transform, new Vector3(0.03f, 0.11f, -10), Quaternion.identity);
				wScript = wScreen.GetComponent<WinScreen>();
                wScript.setRate = setRate;
				// From here the menu loop reads input in place of the game loop.
				StartCoroutine(WinScreenIsOn());
				
				//Sounds
				rButton = button[Random.Range(0, button.Length)];

                // The last level also calls RateAppCheck.EndScreen on this object.
                if (lastLevel)
                {
                    GetComponent<RateAppCheck>().EndScreen();
                }
			}
		}
	}

	#endregion
}
