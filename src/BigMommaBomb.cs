/*
 * Drives a pooled bomb that drifts down, fires after 1.1 s, then flies sideways while gaining
 * speed, and scores by flight time until it detonates or falls out. OnDespawned caches components
 * and fills the lookup arrays on its first call, so it must run before the first OnSpawned.
 * OnSpawned then resets the bomb's appearance, starts the Launch, CheckY and Bend coroutines, and
 * adds one to currentWeapons on the Control found by tag 10a. Update moves the bomb and counts the
 * score, and OnTriggerEnter reacts according to the other object's tag. Detonation and dropping
 * below y −1.164 each take the weapon count back down before despawning through the GameStuff
 * pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class BigMommaBomb : MonoBehaviour
{
   
    public TextMesh scoreText;
    public tk2dSpriteAnimator flames;
    public float speed;
    /// <summary>
    /// Set to false on despawn and by OnTriggerExit; CheckY keeps polling, and tag 2a hits score,
    /// only while it is false.
    /// </summary>
    public bool used;
    public AudioClip fireSound;
    public AudioClip towerHit1;
    public AudioClip towerHit2;
    public AudioClip towerHit3;
    public AudioSource childAud;
    public GameObject dirtExplosion;
    public GameObject scorePlus;
    public GameObject c1;
    public GameObject c2;
    public GameObject c3;
    public GameObject c4;
    public GameObject c5;
    public GameObject c6;
    public GameObject crack1;
    public GameObject crack2;
    public GameObject crack3;
    public GameObject crack4;
    public GameObject launchStars;
    public GameObject sExp1;
    public GameObject sExp2;
    public GameObject exp1;
    public GameObject exp2;
    /// <summary>
    /// Six debris prefabs built from c1–c6, scattered on tag 2a hits.
    /// </summary>
    GameObject[] cr;
    /// <summary>
    /// Four crack prefabs; one is picked per spawn into rCrack.
    /// </summary>
    GameObject[] cracks;
    /// <summary>
    /// Two explosion prefabs; randomExplosion is picked from them at spawn and again between side
    /// explosions.
    /// </summary>
    GameObject[] randExp;
    /// <summary>
    /// Small explosion prefabs used on tag 16a and 2a hits.
    /// </summary>
    GameObject[] sExp;
    GameObject rCrack;
    GameObject randomExplosion;
    GameObject c;
    AudioClip[] towerHits;
    AudioClip randomSound;
    /// <summary>
    /// Downward drift in units per second: 0.2 until launch, then eased toward zero; reset on
    /// despawn.
    /// </summary>
    float launchSpeed=0.2f;
    /// <summary>
    /// Turn rate in degrees per second once launched.
    /// </summary>
    float rotSpeed=7;
    /// <summary>
    /// Set one second after spawn by Bend, or earlier by OnCollisionEnter.
    /// </summary>
    bool bent;
    bool launched;
    bool detonated;
    bool hasHitTower;
    /// <summary>
    /// Blocks repeat hit effects until JustTouched clears it after the clip length plus 0.3 s.
    /// </summary>
    bool justTouched;
    /// <summary>
    /// Makes OnDespawned's one-time caching run once per instance.
    /// </summary>
    bool startDone;
    /// <summary>
    /// -1 freezes the score; otherwise it holds the spawn time that Update measures from.
    /// </summary>
    float startTime=-1;
    Transform t;
    Transform scoreT;
    tk2dSprite sp;
    ParticleSystem partS;
    Material textMat;
    SphereCollider sCol;
    CapsuleCollider cCol;
    /// <summary>
    /// Read once per spawn; selects the wrap bounds in Update.
    /// </summary>
    float camAspect;
    Control controlScript;
    /// <summary>
    /// Milliseconds since spawn, e.g. 2.4 s of flight gives 2400.
    /// </summary>
    int score;
    
    /// <summary>
    /// Undoes what detonation changed: sprite, flames and score text return to full alpha, and both
    /// colliders are re-enabled. The currentWeapons++ here is balanced by the decrement on
    /// detonation or in CheckY.
    /// </summary>
    void OnSpawned () {
        name="BigMomma";
        randomExplosion = randExp[UnityEngine.Random.Range(0,randExp.Length)];
        camAspect=Camera.main.aspect;
        partS.Clear();
        rCrack = cracks[UnityEngine.Random.Range(0,cracks.Length)];
        StartCoroutine("Launch");
        StartCoroutine("CheckY");
        c = GameObject.FindGameObjectWithTag("10a");
        controlScript = c.GetComponent<Control>();
        controlScript.currentWeapons++;
        startTime = Time.time;
        sp.color = new Color(1,1,1,1);
        flames.Sprite.color = new Color(1,1,1,1);
        textMat.color = new Color(1,1,1,1);
        cCol.enabled = true;
        sCol.enabled=true;
        StartCoroutine("Bend");
    }
    /// <summary>
    /// Resets flight state for reuse; speed returns to 1.2 so LerpSpeed starts from the same value
    /// each flight.
    /// </summary>
    void OnDespawned() {
        hasHitTower=false;
        speed=1.2f;
        detonated=false;
        score=0;
        startTime=-1;
        launched=false;
        launchSpeed=0.2f;
        bent=false;
        used=false;
        justTouched=false;
        // First call only: caches components and builds the arrays that OnSpawned and
        // OnTriggerEnter index, so a spawn relies on an earlier despawn.
        if (startDone==false) {
            t=transform;
            cCol = GetComponent<CapsuleCollider>();
            sCol = GetComponent<SphereCollider>();
            scoreT = scoreText.transform;
            textMat = scoreText.renderer.material;
            partS = GetComponentInChildren<ParticleSystem>();
            sp=GetComponent<tk2dSprite>();
            sExp = new GameObject[2];
            sExp[0] = sExp1;
            sExp[1] = sExp2;
            randExp = new GameObject[2];
            randExp[0]=exp1;
            randExp[1]=exp2;
            cracks = new GameObject[4];
            cracks[0]=crack1;
            cracks[1]=crack2;
            cracks[2]=crack3;
            cracks[3]=crack4;
            cr = new GameObject[6];
            cr[0]=c1;
            cr[1]=c2;
            cr[2]=c3;
            cr[3]=c4;
            cr[4]=c5;
            cr[5]=c6;
            towerHits = new AudioClip[3];
            towerHits[0]=towerHit1;
            towerHits[1]=towerHit2;
            towerHits[2]=towerHit3;
            startDone=true;
        }
    }
    void Update () {
        // While startTime is -1 the score keeps its last value; this is how a detonation freezes
        // it.
        if (startTime!=-1) {
            score = Mathf.RoundToInt((Time.time-startTime)*1000);
        }
        // The drift along local down runs every frame, including before launch: at 0.2 units/s the
        // bomb sinks about 0.22 units in the 1.1 s before Launch fires.
        t.position -= t.up*launchSpeed*Time.deltaTime;
        if (launched==true) {
            // Lerping by 2*deltaTime removes about that fraction each frame; at 60 fps that is
            // about 3.3% per frame, so after one second roughly 13% of the drift remains while
            // sideways speed grows.
            launchSpeed = Mathf.Lerp(launchSpeed, 0,2*Time.deltaTime);
            t.position += t.right*speed*Time.deltaTime;
            if (bent==false) {
                if (t.rotation.z>-45) {
                    t.Rotate(new Vector3(0,0,-1)*rotSpeed*Time.deltaTime);
                }
            }
            else {
                if (t.rotation.z<359) {
                    t.Rotate(new Vector3(0,0,-1)*rotSpeed*Time.deltaTime);
                }
            }
        }
        // Wrap bounds depend on the aspect band: 16:9 (≈1.78) wraps at x ≥ 2.01 to −2, 3:2 wraps
        // at 1.5 to −1.55, 4:3 (≈1.33) at 1.64 to −1.61, and 16:10 (1.6) at 1.84 to −1.74. Other
        // aspects never wrap.
        if (camAspect > 1.7f && camAspect < 1.8f) {
            if(t.position.x>=2.01f) {
                t.position = new Vector3(-2,t.position.y,t.position.z);
            }
        }
        else if (camAspect == 1.5f) {
                if(t.position.x>=1.5f) {
                t.position = new Vector3(-1.55f,t.position.y,t.position.z);
            }
        }
        else if (camAspect > 1.3f && camAspect < 1.4f) {
            if(t.position.x>=1.64f) {
                t.position = new Vector3(-1.61f,t.position.y,t.position.z);
            }
        }
        else if (camAspect >= 1.6f && camAspect < 1.7f) {
            if(t.position.x>=1.84f) {
                t.position = new Vector3(-1.74f,t.position.y,t.position.z);
            }
        }
        scoreText.text = "+"+score.ToString();
        scoreT.rotation = new Quaternion(0,0,0,scoreT.rotation.w);
    }
    /// <summary>
    /// Polls every 0.5 s rather than each frame. Below y −1.164 it lowers the weapon count,
    /// subtracts 500 collateral and despawns without exploding.
    /// </summary>
    IEnumerator CheckY () {
        while (used == false) {
            if (t.position.y < -1.164f) {
                controlScript.currentWeapons--;
                controlScript.collateral-=500;
                PoolManager.Pools["GameStuff"].Despawn(t);
            }
            yield return new WaitForSeconds(0.5F);
        }
    }
    /// <summary>
    /// After 1.1 s of drifting, starts the flames, the particle trail and the launch stars, which
    /// are offset slightly left and to z −1. Setting launched lets Update begin the sideways flight
    /// while LerpSpeed raises speed.
    /// </summary>
    IEnumerator Launch() {
        yield return new WaitForSeconds(1.1F);
        flames.Play("PlaneFire");
        partS.enableEmission=true;
        partS.Play();
        PoolManager.Pools["GameStuff"].Spawn(launchStars.transform, t.position + new Vector3(-0.05F,0,-1), Quaternion.identity);
        StartCoroutine("LerpSpeed");
        launched=true;
        audio.clip=fireSound;
        audio.Play();
    }
    IEnumerator LerpSpeed() {
        // This adds 1.2 per second until 5, so going from 1.2 to 5 takes about 3.2 s at any frame
        // rate.
        while(speed<5f) {
            speed+=1.2f*Time.deltaTime;
            yield return null;
        }
    }
    /// <summary>
    /// Sets bent after one second unless a collision has already done so.
    /// </summary>
    IEnumerator Bend() {
        yield return new WaitForSeconds(1F);
        bent=true;
    }
    /// <summary>
    /// Runs as a coroutine so the detonation branch can wait across frames. A hit clip is drawn
    /// from the three tower sounds on every trigger, even for tags that play none.
    /// </summary>
    IEnumerator OnTriggerEnter(Collider other) {
        Vector3 pos = t.position;
        string cGT = other.gameObject.tag;
        randomSound = towerHits[UnityEngine.Random.Range(0,towerHits.Length)];
        if (cGT == "3a" || cGT == "6a" || cGT == "26a") {
            // detonated allows only one ground detonation per flight, even if several ground
            // triggers fire.
            if (detonated==false) {
                Crack();
                detonated=true;
                // The main blast spawns at z −3 with a random angle and is enlarged to 1.3 one
                // frame after spawning.
                Transform ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform,new Vector3(pos.x,pos.y,-3),Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360)));
                yield return null;
                ex.GetComponent<tk2dSprite>().scale = new Vector3 (1.3f,1.3f,1);
                StartCoroutine("SideExplosions");
                // Airtime is credited only after a tag 2a hit this flight; e.g. detonating 2.4 s
                // after spawn adds 2400. Without such a hit, FireScore below still shows the
                // running score, but nothing is banked.
                if (hasHitTower==true) {
                    controlScript.airtime+=score;
                    startTime=-1;
                }
                controlScript.StartCoroutine("ShakeCamera",3);
                if (cGT == "3a") {
                    PoolManager.Pools["GameStuff"].Spawn(dirtExplosion.transform, pos, Quaternion.identity);
                }
                // Balances the currentWeapons++ from OnSpawned.
                controlScript.currentWeapons--;
                partS.Stop();
                // The bomb is hidden and its colliders switched off rather than despawned at once,
                // so its particle trail can finish first.
                sp.color = new Color(1,1,1,0);
                flames.Sprite.color = new Color(1,1,1,0);
                launched = false;
                textMat.color = new Color(1,1,1,0);
                partS.enableEmission=false;
                speed=0;
                cCol.enabled=false;
                sCol.enabled=false;
                FireScore(score);
                while (partS.IsAlive()) {
                    yield return null;
                }
                PoolManager.Pools["GameStuff"].Despawn(t);
            }
        }
        else if (cGT == "21a" || cGT == "19a") {
            childAud.clip=randomSound;
            childAud.Play();
            controlScript.enemiesScore+=250;
            FireScore(250);
        }
        else if (cGT == "24a" || cGT == "27a") {
            childAud.clip=randomSound;
            childAud.Play();
            FireScore(500);
            controlScript.airtime+=score;
            controlScript.enemiesScore+=500;
        }
        else if (cGT == "20a") {
            childAud.clip=randomSound;
            childAud.Play();
        }
        else if (cGT == "16a") {
            if (justTouched == false) {
                justTouched=true;
                GameObject randomExp2 = sExp[UnityEngine.Random.Range(0,sExp.Length)];
                childAud.clip=randomSound;
                childAud.Play();
                StartCoroutine("JustTouched");
                PoolManager.Pools["GameStuff"].Spawn(randomExp2.transform,pos+new Vector3(0,0,-4),Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360)));
                Collider[] colliders = Physics.OverlapSphere(pos,0.5f);
                foreach (Collider hit in colliders) {
                    if (!hit) {
                        continue;
                    }
                    if (hit.rigidbody && hit.rigidbody.tag=="16a") {
                        hit.rigidbody.AddExplosionForce(1000, pos, 0.5f, 1.0F);
                    }
                }
            }
        }
        else if (cGT == "2a" && used == false) {
            int n = UnityEngine.Random.Range(3,5);
            for (int i = 0; i < n; ++i) {
                GameObject rC = cr[UnityEngine.Random.Range(0,cr.Length)];
                PoolManager.Pools["LevelPool"].Spawn(rC.transform,pos+new Vector3(UnityEngine.Random.Range(-0.2f,0.2f),UnityEngine.Random.Range(-0.2f,0.2f),-4),Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360)));
            }
            hasHitTower=true;
            controlScript.enemiesScore+=1000;
            FireScore(1000);
            GameObject randomExp = sExp[UnityEngine.Random.Range(0,sExp.Length)];
            if (justTouched == false) {
                justTouched=true;
                childAud.clip=randomSound;
                childAud.Play();
                StartCoroutine("JustTouched");
            }
            PoolManager.Pools["GameStuff"].Spawn(randomExp.transform,pos+ new Vector3(0,0,-4),Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360)));
            yield return new WaitForSeconds(0.1f);
        }
    }
    /// <summary>
    /// Shows a floating number at z −8 from the bomb. Zero shows nothing, positives get a '+', and
    /// negatives keep the minus from ToString, e.g. −500 reads "-500".
    /// </summary>
    void FireScore(int theScore) {
        if (theScore == 0) {
            return;
        }
        Transform s = PoolManager.Pools["GameStuff"].Spawn(scorePlus.transform, t.position+new Vector3(0,0,-8), Quaternion.identity);
        if (theScore > 0) {
            s.GetComponent<TextMesh>().text="+"+theScore.ToString();
        }
        else {
            s.GetComponent<TextMesh>().text=theScore.ToString();
        }
    }
    /// <summary>
    /// Any collision with an object not tagged 1a starts the bend early.
    /// </summary>
    void OnCollisionEnter(Collision collision) {
        if (bent==false && collision.gameObject.tag != "1a") {
            bent=true;
        }
    }
    void OnTriggerExit() {
        used = false;
    }
    /// <summary>
    /// Clears the gate after the last chosen hit clip plus 0.3 s, e.g. 0.7 s for a 0.4 s clip.
    /// </summary>
    IEnumerator JustTouched() {
        yield return new WaitForSeconds(randomSound.length+0.3f);
        justTouched=false;
    }
    /// <summary>
    /// Places the crack chosen at spawn within ±0.5 units of the bomb, at z −17, with a random
    /// angle.
    /// </summary>
    void Crack() {
        PoolManager.Pools["GameStuff"].Spawn(rCrack.transform,t.position + new Vector3(UnityEngine.Random.Range(-0.5f,0.5f),UnityEngine.Random.Range(-0.5f,0.5f),-17),Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360)));
    }
    /// <summary>
    /// Seven smaller explosions, sized 0.5 to 0.8, are placed around the point captured here, so
    /// the bomb's continuing drift does not shift them. Each is spawned, scaled the next frame and
    /// has BigMommaExplosion called on its ExplosionSound, 0.1 s apart. The first reuses the main
    /// blast's prefab; the later ones re-pick.
    /// </summary>
    IEnumerator SideExplosions() {
        Vector3 pos = t.position;
        Transform ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform,new Vector3(pos.x-0.3f,pos.y+0.2f,-3),Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360)));
        yield return null;
        ex.GetComponent<tk2dSprite>().scale = new Vector3 (0.6f,0.6f,1);
        ex.GetComponent<ExplosionSound>().BigMommaExplosion();
        randomExplosion = randExp[UnityEngine.Random.Range(0,randExp.Length)];
        yield return new WaitForSeconds(0.1F);
        ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform,new Vector3(pos.x+0.2f,pos.y+0.1f,-3),Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360)));
        yield return null;
        ex.GetComponent<tk2dSprite>().scale = new Vector3 (0.7f,0.7f,1);
        ex.GetComponent<ExplosionSound>().BigMommaExplosion();
        yield return new WaitForSeconds(0.1F);
        randomExplosion = randExp[UnityEngine.Random.Range(0,randExp.Length)];
        ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform,new Vector3(pos.x+0.5f,pos.y,-3),Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360)));
        yield return null;
        ex.GetComponent<tk2dSprite>().scale = new Vector3 (0.8f,0.8f,1);
        ex.GetComponent<ExplosionSound>().BigMommaExplosion();
        yield return new WaitForSeconds(0.1F);
        randomExplosion = randExp[UnityEngine.Random.Range(0,randExp.Length)];
        ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform,new Vector3(pos.x-0.5f,pos.y,-3),Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360)));
        yield return null;
        ex.GetComponent<tk2dSprite>().scale = new Vector3 (0.6f,0.6f,1);
        ex.GetComponent<ExplosionSound>().BigMommaExplosion();
        yield return new WaitForSeconds(0.1F);
        randomExplosion = randExp[UnityEngine.Random.Range(0,randExp.Length)];
        ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform,new Vector3(pos.x+0.8f,pos.y+0.3f,-3),Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360)));
        yield return null;
        ex.GetComponent<tk2dSprite>().scale = new Vector3 (0.7f,0.7f,1);
        ex.GetComponent<ExplosionSound>().BigMommaExplosion();
        yield return new WaitForSeconds(0.1F);
        randomExplosion = randExp[UnityEngine.Random.Range(0,randExp.Length)];
        ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform,new Vector3(pos.x+1f,pos.y+0.05f,-3),Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360)));
        yield return null;
        ex.GetComponent<tk2dSprite>().scale = new Vector3 (0.8f,0.8f,1);
        ex.GetComponent<ExplosionSound>().BigMommaExplosion();
        yield return new WaitForSeconds(0.1F);
        randomExplosion = randExp[UnityEngine.Random.Range(0,randExp.Length)];
        ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform,new Vector3(pos.x-0.9f,pos.y+0.1f,-3),Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360)));
        yield return null;
        ex.GetComponent<tk2dSprite>().scale = new Vector3 (0.5f,0.5f,1);
        ex.GetComponent<ExplosionSound>().BigMommaExplosion();
    }
}
