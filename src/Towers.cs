/*
 * Drives a tower that sinks into the ground step by step as it takes hits, and is removed with a
 * score once its roof is low enough. Trigger hits, heavy bombs and plane contact only raise the
 * hit counter. The CheckDone loop, started in Start and running every frame, consumes one hit at a
 * time: it lowers the target height newPos by 0.24 and starts TowerFall, and it eases the tower
 * toward newPos. TowerFall spawns five random smoke puffs and keeps beenHit set for 0.3 s so no
 * further hit is consumed, then starts a short Shake. When the roof reaches y -0.88, SpawnText
 * decrements Control's tower count, awards score unless a heavy bomb struck, and deactivates the
 * tower.
 */
using UnityEngine;
using System.Collections;

public class Towers : MonoBehaviour 
{
    public GameObject smokePuffD;
    public GameObject smokePuffM;
    public GameObject smokePuffL;

    public GameObject scoreText;

    public GameObject towerSpray;

    public GameObject scorePlus;

    public Transform roof;
    
    /// <summary>
    /// Pending hits not yet consumed; CheckDone takes one at a time, so a heavy bomb's 7 lower
    /// newPos by 7 × 0.24 = 1.68 over several cycles.
    /// </summary>
    public int hit;

    /// <summary>
    /// Units per second, used both by TowerFall's slide and by CheckDone's MoveTowards.
    /// </summary>
    private float speed = 3f;

    /// <summary>
    /// Target y the tower moves toward; it starts at the spawn y and drops by dropNum with each
    /// TowerFall.
    /// </summary>
    private float newPos;

    /// <summary>
    /// Seconds beenHit stays set after each fall, so hits are consumed at most once per fall plus
    /// this delay.
    /// </summary>
    private float time = 0.3f;

    private float dropNum = 0.24f;

    /// <summary>
    /// Shake sets this to +0.2 and then -0.2, each for 0.05 s, giving about 0.01 units each way.
    /// </summary>
    private float shakeSpeed;

    /// <summary>
    /// Limits sprays from plane contact; the check runs before the increment, so at most three
    /// spawn.
    /// </summary>
    private int spawnedSpray;

    /// <summary>
    /// While set, CheckDone neither consumes hits nor applies shake movement.
    /// </summary>
    private bool beenHit;
    private bool canShake;

    private bool canHit;

    private bool done;

    private Transform t;
    private GameObject go;

    private Control c;
    private AddExplosionForce addForceScript;

    /// <summary>
    /// Set by Thunderbuster for heavy-bomb hits; it suppresses the +500 and +1000 awards but not
    /// the falling.
    /// </summary>
    public bool hitIsHeavyBomb;

    //  Not in the object pool!


	// Use this for initialization
	void Start () 
    {
        t = transform;
        go = gameObject;

        // Fixes the tower's depth at z 0.2.
        t.position = new Vector3(t.position.x, t.position.y, .2f);

        newPos = t.position.y;

        c = GameObject.FindGameObjectWithTag("10a").GetComponent<Control>();

        StartCoroutine(CheckDone());
	}
    

    /// <summary>
    /// Adds 7 pending hits at once and sprays at the bomb's position, 4 units in front of the
    /// tower.
    /// </summary>
    public void HeavyBombHit(Transform bomb)
    {
        hit += 7;

        PoolManager.Pools["GameStuff"].Spawn(towerSpray.transform, new Vector3(bomb.position.x, bomb.position.y, t.position.z - 4f), Quaternion.identity);
    }

    void OnTriggerEnter(Collider collision)
    {
        string tag = collision.gameObject.tag;
        Transform objT = collision.gameObject.transform;

        // Only unused projectiles add a hit, but the spray spawns for every 4a contact, used or
        // not.
        if (tag == "4a")    //  Bomb
        {
            Transform _c = null;

            foreach (Transform child in objT)
            {
                if (child.GetComponent<TextMesh>()) //  Letter
                {
                    _c = child; break;
                }
            }

            if (_c.tag == "x")  //  Bomb
            {
                Bomb _bombScript = objT.GetComponent<Bomb>();

                if (!_bombScript.used)
                {
                    _bombScript.used = true;

                    hit++;
                }
            }
            else if (_c.tag == "o")//    Mamma
            {
                BigMommaBomb _bombScript = objT.GetComponent<BigMommaBomb>();

                if (!_bombScript.used)
                {
                    _bombScript.used = true;
    
                    hit++;
                }
            }
            else  if (_c.tag == "m")  //  Missile
            {
                Missile _bombScript = objT.GetComponent<Missile>();

                if (!_bombScript.used)
                {
                    _bombScript.used = true;

                    hit++;
                }
            }

            PoolManager.Pools["GameStuff"].Spawn(towerSpray.transform, new Vector3(objT.position.x, objT.position.y, t.position.z - 4f), Quaternion.identity);
        }
        else if (tag == "1a")   //  Plane (Wing)
        {
            // Every contact adds a hit; only the spray is capped by spawnedSpray.
            hit++;

            if (spawnedSpray <= 2)
            {
                PoolManager.Pools["GameStuff"].Spawn(towerSpray.transform, new Vector3(objT.position.x, objT.position.y, t.position.z - 4f), Quaternion.identity);

                spawnedSpray++;
            }
        }
    }

    /// <summary>
    /// Calls TowerFall directly without consuming a hit; the activeInHierarchy check matters
    /// because StartCoroutine cannot run on an inactive object.
    /// </summary>
    public void BigMommaExplosion(Vector3 pos)
    {
        if (done)
        {
            return; // Return if we are done already
        }

        if (!go.activeInHierarchy)
        {
            return; //  Return if not active
        }


        PoolManager.Pools["GameStuff"].Spawn(towerSpray.transform, new Vector3(pos.x, pos.y, t.position.z - 4f), Quaternion.identity);

        StartCoroutine(TowerFall());

        // Heavy-bomb hits still get the spray and the fall; only the score is skipped.
        if (hitIsHeavyBomb)
        {
            return; //  Return if hit by a heavy bomb
        }

        c.enemiesScore += 500;

        Transform s = PoolManager.Pools["GameStuff"].Spawn(scorePlus.transform, pos + new Vector3(0f, 0.1f, -8f), Quaternion.identity);

        TextMesh textMesh = s.gameObject.GetComponent<TextMesh>();
        textMesh.text = "+500";
    }

    /// <summary>
    /// When the count reaches zero, Control's CanLand coroutine is started by name.
    /// </summary>
    void SpawnText()
    {
        c.totalTowers--;

        if (c.totalTowers == 0)
        {
            c.StartCoroutine("CanLand");
        }

        newPos = t.position.y;

        // Stops this tower's TowerFall and Shake before deactivating; CheckDone has already set
        // done.
        StopAllCoroutines();

        if (!hitIsHeavyBomb)
        {
            Transform s = PoolManager.Pools["GameStuff"].Spawn(scoreText.transform, t.position + new Vector3(0f, 1f, -8f), Quaternion.identity);

            TextMesh textMesh = s.gameObject.GetComponent<TextMesh>();
            textMesh.text = "+1000";

            c.enemiesScore += 1000;
        }

        gameObject.SetActive(false);
    }
	
	IEnumerator CheckDone() 
    {
		while(!done)
		{
            // The roof threshold is checked before hits, so a tower that has sunk far enough ends
            // even with hits pending.
            if (roof.position.y <= -0.88f)
            {
                done = true;

                SpawnText();
            }
            else if (!canHit)
            {
                canHit = true;
            }

            // Consumes one pending hit per frame at most, and none while a fall's 0.3 s lock
            // holds.
            if (hit > 0 && !beenHit)
            {
                beenHit = true;

                hit--;

                // Shake is started by name in TowerFall, which is what lets this string stop it.
                StopCoroutine("Shake");

                canShake = false;

                if (go.activeInHierarchy)
                {
                    StartCoroutine(TowerFall());
                }
            }

            if (!beenHit)
            {
                if (canShake)
                {
                    t.position += t.up * shakeSpeed * Time.deltaTime;
                }
            }

            // Each frame eases y toward newPos at speed units per second; this also pulls back any
            // shake offset.
            float newY = Vector3.MoveTowards(t.position, new Vector3(t.position.x, newPos, t.position.z), speed * Time.deltaTime).y;

            t.position = new Vector3(t.position.x, newY, t.position.z);
			
            yield return null;
		}
	}

    IEnumerator TowerFall()
    {
        StopCoroutine("YieldSmoke");

        newPos = newPos - dropNum;

        // Switches on the count left after CheckDone's decrement; remaining counts 1 to 4 add a
        // direct slide down, while 0 or more than 4 leave the sinking to CheckDone's MoveTowards
        // alone.
        switch (hit)
        {
            case 1: 
            {
                while (t.position.y > newPos) 
                {
                    t.position -=  t.up * speed * Time.deltaTime;
                    
                    yield return null;
                }
                    
            } 
            break;
        
        case 2:
        {
            while (t.position.y > newPos) 
            {
                t.position -=  t.up * speed * Time.deltaTime;
                    
                yield return null;
            }
                
        } 
        break;

        case 3:
        {
            while (t.position.y > newPos) 
            {
                t.position -=  t.up * speed * Time.deltaTime;
                    
                yield return null;
            }
                
            } 
        break;

        case 4:
        {
            while (t.position.y > newPos) 
            {
                t.position -=  t.up * speed * Time.deltaTime;
                    
                yield return null;
            }
                
        } 
        break;

        }

        // SPAWN THE SMOKE PUFFS YO

        int rLeft = Random.Range(0, 3);
        int rRight = Random.Range(0, 3);
        int rMiddle = Random.Range(0, 3);
        int rMiddleR = Random.Range(0, 3);
        int rMiddleL = Random.Range(0, 3);

        // Each of the five puffs takes a shade from Random.Range(0, 3), which gives 0 to 2. Each
        // spawns at fixed y -0.8 and z -0.2, at x offsets -0.17, +0.17, 0, +0.1 and -0.1 from the
        // tower.
        if (rLeft == 0) //  Dark
        {
            PoolManager.Pools["GameStuff"].Spawn(smokePuffD.transform, new Vector3(t.position.x - 0.17f, -0.8f, -0.2f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
        }
        else if (rLeft == 1) //  Medium
        {
            PoolManager.Pools["GameStuff"].Spawn(smokePuffM.transform, new Vector3(t.position.x - 0.17f, -0.8f, -0.2f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
        }
        else //  Light
        {
            PoolManager.Pools["GameStuff"].Spawn(smokePuffL.transform, new Vector3(t.position.x - 0.17f, -0.8f, -0.2f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
        }

        if (rRight == 0) //  Dark
        {
            PoolManager.Pools["GameStuff"].Spawn(smokePuffD.transform, new Vector3(t.position.x + 0.17f, -0.8f, -0.2f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
        }
        else if (rRight == 1) //  Medium
        {
            PoolManager.Pools["GameStuff"].Spawn(smokePuffM.transform, new Vector3(t.position.x + 0.17f, -0.8f, -0.2f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
        }
        else //  Light
        {
            PoolManager.Pools["GameStuff"].Spawn(smokePuffL.transform, new Vector3(t.position.x + 0.17f, -0.8f, -0.2f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
        }

        if (rMiddle == 0) //  Dark
        {
            PoolManager.Pools["GameStuff"].Spawn(smokePuffD.transform, new Vector3(t.position.x, -0.8f, -0.2f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
        }
        else if (rMiddle == 1) //  Medium
        {
            PoolManager.Pools["GameStuff"].Spawn(smokePuffM.transform, new Vector3(t.position.x, -0.8f, -0.2f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
        }
        else //  Light
        {
            PoolManager.Pools["GameStuff"].Spawn(smokePuffL.transform, new Vector3(t.position.x, -0.8f, -0.2f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
        }

        Transform puff;

        float tXUpdated = t.position.x;

        if (rMiddleR == 0) //  Dark
        {
            puff = PoolManager.Pools["GameStuff"].Spawn(smokePuffD.transform, new Vector3(tXUpdated + 0.1f, -0.8f, -0.2f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
        }
        else if (rMiddleR == 1) //  Medium
        {
            puff = PoolManager.Pools["GameStuff"].Spawn(smokePuffM.transform, new Vector3(tXUpdated + 0.1f, -0.8f, -0.2f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
        }
        else //  Light
        {
            puff = PoolManager.Pools["GameStuff"].Spawn(smokePuffL.transform, new Vector3(tXUpdated + 0.1f, -0.8f, -0.2f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
        }

        // Only the two inner puffs get their SmokePuff scale range set to 1 to 2 after spawning.
        SmokePuff puffScript = puff.gameObject.GetComponent<SmokePuff>();

        puffScript.minScale = 1;
        puffScript.maxScale = 2;

        if (rMiddleL == 0) //  Dark
        {
            puff = PoolManager.Pools["GameStuff"].Spawn(smokePuffD.transform, new Vector3(t.position.x - 0.1f, -0.8f, -0.2f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
        }
        else if (rMiddleL == 1) //  Medium
        {
            puff = PoolManager.Pools["GameStuff"].Spawn(smokePuffM.transform, new Vector3(t.position.x - 0.1f, -0.8f, -0.2f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
        }
        else //  Light
        {
            puff = PoolManager.Pools["GameStuff"].Spawn(smokePuffL.transform, new Vector3(t.position.x - 0.1f, -0.8f, -0.2f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
        }

        puffScript = puff.gameObject.GetComponent<SmokePuff>();

        puffScript.minScale = 1;
        puffScript.maxScale = 2;

        // Holds the lock for time seconds after the fall; Shake is then started by name so
        // CheckDone can stop it.
        beenHit = true;

        yield return new WaitForSeconds(time);

        beenHit = false;

        StartCoroutine("Shake");
    }

    /// <summary>
    /// Moves the tower up and then down for 0.05 s each, through CheckDone, which applies
    /// shakeSpeed while canShake is set.
    /// </summary>
    IEnumerator Shake()
    {
        canShake = true;

        shakeSpeed = 0.2f;

        yield return new WaitForSeconds(0.05f);

        shakeSpeed = -0.2f;

        yield return new WaitForSeconds(0.05f);

        canShake = false;
    }
}
