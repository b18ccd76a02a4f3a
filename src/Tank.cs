/*
 * Drives a ground tank that, once settled, fires at the plane while the plane is landing, and
 * blows up on its second counted hit. Start picks one of two explosion prefabs and starts a delay
 * coroutine. Update does nothing until that delay ends, and then acts only while the tank's y
 * stays within 0.1 of where it was at that moment. Update starts Shoot, which plays effects and
 * opens a 0.2 second window through RayC; during that window Update casts a ray that can destroy
 * the plane or crates. OnTriggerEnter counts hits from unused projectiles: the first goes through
 * FirstHit to start fire and smoke, and the next calls Destroy, which detaches particles, spawns
 * pooled effects and despawns the tank.
 */
using UnityEngine;
using System.Collections;

public class Tank : MonoBehaviour
{
    public GameObject bullet;
    /// <summary>
    /// Pause after a shot before the next may start, and part of the initial delay; a full shot
    /// cycle is 0.1 + 0.1 + this, so 1.2 s with the default.
    /// </summary>
    public float timeBetweenShots = 1f;
    /// <summary>
    /// Start picks one of these two at random into exp, which Destroy spawns.
    /// </summary>
    public GameObject exp1;
    public GameObject exp2;
    public GameObject dirtExp;
    public GameObject ex;
    public float breakTime = 1f;
    public GameObject towerSpray;
    public GameObject scorePlus;
    public tk2dSpriteAnimator muzzle;
    public tk2dSpriteAnimator flame;
    public AudioClip shot;
    
    /// <summary>
    /// Played on each shot; Destroy unparents it so it is not despawned with the tank.
    /// </summary>
    public ParticleSystem cannonSmoke;

    /// <summary>
    /// Damage smoke, enabled 0.4 s after the first hit and unparented by Moved or Destroy.
    /// </summary>
    public ParticleSystem partS;
    public ParticleSystem smoke2;

    private GameObject[] rExp;
    private GameObject exp;
    private GameObject plane;
    private Transform t;
    private Control c;
    private Airplane planeScript;
    private Vector3 startPos;
    private tk2dSpriteAnimator anim;

    /// <summary>
    /// Set before Destroy on the second hit or on contact with a 1a collider; it blocks further
    /// shots and trigger handling.
    /// </summary>
    private bool destroyed;
    /// <summary>
    /// Keeps a single Shoot running: Update clears it and Shoot sets it again at the end.
    /// </summary>
    private bool canShoot;
    /// <summary>
    /// True only during the 0.2 s window opened by RayC.
    /// </summary>
    private bool doRay;
    /// <summary>
    /// Set only when a trigger consumed an unused projectile; reset at the end of each trigger
    /// handling.
    /// </summary>
    private bool canContinue;
    /// <summary>
    /// Latched when the tank first leaves the band around startPos; Moved then runs once and the
    /// tank never shoots again.
    /// </summary>
    private bool moved;
    private bool startUpdate;

    /// <summary>
    /// FirstHit raises this from 0 to 1; a later counted hit while it is 1 destroys the tank.
    /// </summary>
    private int hitCount;

    /// <summary>
    /// With the default timeBetweenShots of 1, StartBreak waits 2.5 s before the tank may act.
    /// </summary>
    private float startBreak = 1.5f; 
	// Use this for initialization
	void Start () 
    {
        t = transform;

        // Shared Control, read for the plane, planeDestroyed and enemiesScore.
        c = GameObject.FindGameObjectWithTag("10a").GetComponent<Control>();

        anim = GetComponent<tk2dSpriteAnimator>();

        rExp = new GameObject[2];
        rExp[0] = exp1;
        rExp[1] = exp2;

        // Integer Random.Range excludes the max, so the index is 0 or 1.
        exp = rExp[Random.Range(0, rExp.Length)];

        t.position = new Vector3(t.position.x, t.position.y, .01f);

        hitCount = 0;
        
        StartCoroutine(StartBreak());
    }

    IEnumerator StartBreak()
    {
        yield return new WaitForSeconds(startBreak + timeBetweenShots);

        // The reference height for the band check is captured after the delay, not in Start.
        startPos = t.position;

        // planeScript is null until here, which is why Update does nothing before startUpdate is
        // set.
        plane = c._plane.gameObject;
        planeScript = plane.GetComponent<Airplane>();

        canShoot = true;

        startUpdate = true;
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (startUpdate)
        {
            // The tank counts as in place while y is within startPos.y ± 0.1; with startPos.y =
            // -0.5, that is -0.6 to -0.4.
            if (t.position.y >= startPos.y - 0.1)
            {
                if (t.position.y <= startPos.y + 0.1)
                {
                    if (planeScript.landing)    //  Check
                    {
                        if (canShoot && !destroyed && !moved)
                        {
                            canShoot = false;

                            StartCoroutine(Shoot());
                        }
                    }

                    //Ray
                    
                    if (doRay)
                    {
                        RaycastHit hit;
                        // The ray starts at the tank's x and y but at the plane's z, and runs 20
                        // units along the tank's negative right axis.
                        if (Physics.Raycast(new Vector3(t.position.x, t.position.y, plane.transform.position.z), -t.right, out hit, 20f))
                        {
                            if (hit.collider)
                            {
                                if (hit.collider.tag == "1a")
                                {
                                    // The ray is cast every frame of the window, so this check
                                    // skips DestroyPlane once Control reports the plane destroyed.
                                    if (!c.planeDestroyed)
                                    {
                                        planeScript.DestroyPlane();
                                    }
                                }

                                if (hit.collider.tag == "16a")
                                {
                                    // Passes this tank's own tag, not the crate's.
                                    hit.collider.GetComponent<Crates>().DestroyCrate(tag);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (!moved)
                    {
                        moved = true;

                        Moved();
                    }
                }
            }
            else
            {
                if (!moved)
                {
                    moved = true;

                    Moved();
                }
            }
        }
	}

    void Moved()
    {
        // Stops new smoke and unparents the emitter, so it no longer follows the tank.
        partS.enableEmission = false;
        partS.gameObject.transform.parent = null;
    }

    IEnumerator Shoot()
    {
        // When the plane is already destroyed, canShoot is never set back, so the tank stops
        // firing.
        if (!c.planeDestroyed)
        {
            anim.Play();

            audio.clip = shot;
            audio.Play();

            // The muzzle flash, smoke and ray follow the body animation and sound by 0.1 s.
            yield return new WaitForSeconds(.1f);

            muzzle.Play("Muzzle");

            cannonSmoke.enableEmission = true;
            cannonSmoke.Play();
            
            StartCoroutine(RayC());

            yield return new WaitForSeconds(.1f);

            yield return new WaitForSeconds(timeBetweenShots);

            canShoot = true;
        }
    }

    void OnTriggerEnter(Collider collision)
    {
        if (!destroyed)
        {
            string tag = collision.gameObject.tag;

            if (tag == "4a")
            { 
                // The first child with a TextMesh decides which projectile type this is; its tag
                // selects the branch.
                Transform _c = null;

                foreach (Transform child in collision.transform)
                {
                    if (child.GetComponent<TextMesh>()) //  Letter
                    {
                        _c = child; break;
                    }
                }

                    if (_c.tag == "x")  //  Bomb
                    {
                        // Each branch marks the projectile used, so one projectile is counted
                        // once.
                        Bomb _bombScript = collision.gameObject.GetComponent<Bomb>();

                        if (!_bombScript.used)
                        {
                            _bombScript.used = true;

                            canContinue = true;
                        }
                    }
                    else if (_c.tag == "o")//    Mamma
                    {
                        BigMommaBomb _bombScript = collision.gameObject.GetComponent<BigMommaBomb>();

                        if (!_bombScript.used)
                        {
                            _bombScript.used = true;

                            canContinue = true;
                        }
                    }
                    else  if (_c.tag == "m")  //  Missile
                    {
                        Missile _bombScript = collision.gameObject.GetComponent<Missile>();

                        if (!_bombScript.used)
                        {
                            _bombScript.used = true;

                            canContinue = true;
                        }
                    }

                    if (canContinue)
                    {
                        // At one prior hit the tank is destroyed; at zero, FirstHit(false) starts
                        // fire without score.
                        if (hitCount == 1)
                        {
                            destroyed = true;
                            Destroy();
                        }
                        else if (hitCount == 0)
                        {
                            FirstHit(false);
                        }
                    }

                    canContinue = false;
            }
            else if (tag == "1a")
            {
                // Touching a 1a collider destroys both the plane and the tank at once.
                destroyed = true;

                planeScript.DestroyPlane();
                Destroy();
            }
        }
    }

    /// <summary>
    /// OnTriggerEnter passes false; a caller passing true also spawns a +500 label and adds 500 to
    /// enemiesScore.
    /// </summary>
    public void FirstHit(bool isBigMommaExplosion)
    {
        if (hitCount > 0)  //  Already hit once? Don't bother
        {
            return;
        }

        if (isBigMommaExplosion)
        {
            Transform s = PoolManager.Pools["GameStuff"].Spawn(scorePlus.transform, t.position + new Vector3(0f, 0.2f, -8f), Quaternion.identity);

            TextMesh textMesh = s.gameObject.GetComponent<TextMesh>();
            textMesh.text = "+500";

            c.enemiesScore += 500;
        }
            
        hitCount++;

        flame.Play("PlaneFire");

        StartCoroutine(FadeFlame());

        StartCoroutine(StartPart());
    }

    /// <summary>
    /// After 0.4 s, enables smoke only if the tank has taken exactly one hit and is not destroyed.
    /// </summary>
    IEnumerator StartPart()
    {
        yield return new WaitForSeconds(0.4f);

        if (hitCount == 1 && !destroyed)
        {
            partS.enableEmission = true;
            smoke2.enableEmission = true;
        }
    }

    /// <summary>
    /// Fades the flame in from alpha 0 by 0.05 per frame, reaching 1 in about 20 frames, while its
    /// audio volume rises by the same steps.
    /// </summary>
    IEnumerator FadeFlame()
    {
        tk2dSprite flame1S = flame.gameObject.GetComponent<tk2dSprite>();

        Color flameCol = flame1S.color;

        flame1S.color = new Color(flameCol.r, flameCol.g, flameCol.b, 0f);

        flame.audio.volume = 0f;

        while (flame1S.color.a < 1f)
        {
            flame1S.color = new Color(flameCol.r, flameCol.g, flameCol.b, flame1S.color.a + 0.05f);

            flame.audio.volume += 0.05f;

            yield return null;
        }
    }

    /// <summary>
    /// Public, so Thunderbuster can call it directly without going through hitCount. The particle
    /// systems are unparented first, so they are not despawned with the tank.
    /// </summary>
    public void Destroy()
    {
        cannonSmoke.transform.parent = null;

        partS.enableEmission = false;

        partS.gameObject.transform.parent = null;

        smoke2.enableEmission = false;

        smoke2.gameObject.transform.parent = null;

        PoolManager.Pools["FlakPool"].Spawn(towerSpray.transform, t.position + new Vector3(0f, 0f, -5f), Quaternion.identity);

        PoolManager.Pools["GameStuff"].Spawn(exp.transform, t.position + new Vector3(0f, 0f, -0.02f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));

        PoolManager.Pools["FlakPool"].Spawn(dirtExp.transform, t.position + new Vector3(0f, 0f, -0.02f), Quaternion.identity);

        // The tank returns to FlakPool 0.1 s after the effects spawn.
        PoolManager.Pools["FlakPool"].Despawn(t, 0.1f);
    }

    /// <summary>
    /// Opens the window in which Update raycasts, from 0 to 0.2 s after the muzzle flash.
    /// </summary>
    IEnumerator RayC()
    {
        doRay = true;

        yield return new WaitForSeconds(0.2f);

        doRay = false;
    }
}
