/*
 * Drives a pooled falling bomb that whistles, spins and scores by how long it falls. It explodes
 * on the first trigger whose tag is not 7a, 11a, 18a or 29a. OnDespawned caches components and
 * builds the random-pick arrays on its first call. OnSpawned picks a whistle, explosion and crack,
 * adds one to currentWeapons on the Control tagged 10a and, a frame later, starts CheckY, the
 * score fade-in and Update's work. OnTriggerEnter hands out airtime, enemy points or collateral
 * penalties by tag, and each despawn path, guarded by despawned, lowers currentWeapons by one.
 */
using UnityEngine;
using System.Collections;

public class Bomb: MonoBehaviour {
    public TextMesh scoreText;
    public GameObject exp1;
    public GameObject exp2;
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
    public GameObject crack5;
    public GameObject crack6;
    public GameObject crack7;
    public GameObject disintegrate;
    /// <summary>
    /// Public, but OnDespawned replaces both arrays with ones built from c1–c6 and crack1–crack7.
    /// </summary>
    public GameObject[] cr;
    public GameObject[] cracks;
    public AudioClip whistle1;
    public AudioClip whistle2;
    public bool used;
    public Airplane pScript;
    GameObject rCrack;
    GameObject randomExplosion;
    GameObject[] randExp;
    AudioClip randomWhistle;
    AudioClip[] randWhistle;
    /// <summary>
    /// Search radius for rigidbodies to push when the bomb explodes.
    /// </summary>
    float radius = 5.0f;
    /// <summary>
    /// Drawn from 5–15 per spawn; Update turns the bomb by 4×zRot degrees per second, so 20–60.
    /// </summary>
    float zRot = 10;
    /// <summary>
    /// Guards every despawn path so currentWeapons drops only once per spawn.
    /// </summary>
    bool despawned;
    bool startDone;
    /// <summary>
    /// Gates Update: false from despawn until one frame after spawn.
    /// </summary>
    bool startUpdate;
    /// <summary>
    /// Set by the first trigger that counts; it ends CheckY and blocks later triggers.
    /// </summary>
    bool exploded;
    float startTime=-1;
    Control controlScript;
    Transform t;
    Transform scoreT;
    Rigidbody r;
    AudioSource aud;
    Material scoreMat;
    int score;

    // Use this for initialization
    IEnumerator OnSpawned () {
        zRot = Random.Range(5f,15f);
        name="Bomb";
        randomWhistle = randWhistle[Random.Range(0,randWhistle.Length)];
        randomExplosion = randExp[Random.Range(0,randExp.Length)];
        r.velocity = new Vector3(0.5f,r.velocity.y,0);
        rCrack = cracks[Random.Range(0,cracks.Length)];
        aud.clip = randomWhistle;
        aud.Play();
        GameObject c = GameObject.FindGameObjectWithTag("10a");
        controlScript = c.GetComponent<Control>();
        controlScript.currentWeapons++;
        exploded = false;
        despawned = false;
        score=0;
        used = false;
        startTime = Time.time; 
        // The score material is fetched once and reused; it starts fully transparent for
        // FadeScore.
        if (!scoreMat) {
       	   scoreMat = scoreText.renderer.material;
        }
        scoreMat.color = new Color(1,1,1,0);
        yield return null;
        StartCoroutine("CheckY");
        startUpdate=true;
        StartCoroutine("FadeScore");
    }
    void OnDespawned() {
        startUpdate=false;
        // First call only: OnSpawned indexes these arrays, so a despawn must come before the first
        // spawn.
        if (startDone==false) {
            scoreT = scoreText.transform;
            cr = new GameObject[6];
            cr[0]=c1;
            cr[1]=c2;
            cr[2]=c3;
            cr[3]=c4;
            cr[4]=c5;
            cr[5]=c6;
            t=transform;
            r=rigidbody;
            randWhistle = new AudioClip[2];
            randWhistle[0]=whistle1;
            randWhistle[1]=whistle2;
            randExp = new GameObject[2];
            randExp[0]=exp1;
            randExp[1]=exp2;
            cracks = new GameObject[7];
            cracks[0]=crack1;
            cracks[1]=crack2;
            cracks[2]=crack3;
            cracks[3]=crack4;
            cracks[4]=crack5;
            cracks[5]=crack6;
            cracks[6]=crack7;
            aud=audio;
            GetComponent<tk2dSprite>().scale = new Vector3 (0.7f,0.7f,1);
            startDone=true;
        }
    }
    /// <summary>
    /// Each physics step divides vertical speed by 1.2 (e.g. −1.2 becomes −1.0), damping the fall,
    /// and zeroes z velocity to keep the bomb in its plane.
    /// </summary>
    void FixedUpdate() {
        r.velocity = new Vector3(r.velocity.x,r.velocity.y/1.2f,0);
    }
    // Update is called once per frame
    void Update () {
        if (startUpdate) {
            if (startTime!=-1) {
                // 200 points per second of fall, e.g. 2.5 s gives 500.
                score = Mathf.RoundToInt((Time.time-startTime)*200);
            }
            scoreText.text = "+"+score.ToString();
            scoreT.rotation = new Quaternion(0,0,0,scoreT.rotation.w);
            // Wraps the bomb from x ≥ 1.732 to −1.69.
            if (t.position.x >= 1.732f) {
                t.position = new Vector3(-1.69f,t.position.y,t.position.z);
            }
            t.Rotate(new Vector3(0,0,-4)*zRot*Time.deltaTime);
        }
    }
    void OnTriggerEnter(Collider collision) {
        string collisionTag = collision.gameObject.tag;
        // Tags 7a, 11a, 18a and 29a do not set the bomb off; 11a goes to the pickup branch below.
        if (collisionTag != "7a" && collisionTag != "11a" && collisionTag != "18a"&& collisionTag != "29a") {
            if (exploded==false)
            {
                exploded = true;
                // Freezes the score at Update's last value, which the awards below use.
                startTime=-1;
                PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform,new Vector3(t.position.x,t.position.y,-3),Quaternion.Euler(0,0,Random.Range(0,360)));
                Vector3 explosionPos = t.position;
                Collider[] colliders = Physics.OverlapSphere(explosionPos,radius);
                controlScript.StartCoroutine(controlScript.ShakeCamera(1));
                foreach (Collider hit in colliders) {
                    if (!hit) {
                        continue;
                    }
                    if (hit.rigidbody && hit.rigidbody.tag=="16a") {
                        hit.rigidbody.AddExplosionForce(1000, explosionPos, 0.5f, 1.0F);
                    }
                }
                // Range(0,2) returns 0 or 1, so half of the hits on 19a, 22a, 24a, 27a or 16a
                // leave a crack.
                int n = Random.Range(0,2);
                if (n == 1) {
                    if (collisionTag == "19a" || collisionTag == "22a" ||collisionTag == "24a" || collisionTag == "27a"|| collisionTag == "16a") {
                        PoolManager.Pools["GameStuff"].Spawn(rCrack.transform,t.position + new Vector3(Random.Range(-0.25f,0.25f),Random.Range(-0.25f,0.25f),-17),Quaternion.Euler(0,0,Random.Range(0,360)));
                    }
                }
                // Tags 22a, 2a and 19a award 500 plus the fall score; e.g. after 2.5 s of fall,
                // 500 + 500 shows as +1000. Tag 2a also starts a second camera shake.
                if (collisionTag == "22a" || collisionTag == "2a" || collisionTag == "19a") {
                    if (collisionTag == "2a") {
                        controlScript.StartCoroutine("ShakeCamera",1);
                    }
                    controlScript.airtime+=score;
                    controlScript.enemiesScore+=500;
                    FireScore(500+score);

                    if (despawned == false) {
                        despawned = true;
                        controlScript.currentWeapons-=1;
                        PoolManager.Pools["GameStuff"].Despawn(t);
                    }
                }
                // Disintegration particles for 22a, 24a and 2a still spawn after the despawn
                // above, at the bomb's position.
                if (collisionTag == "22a" || collisionTag == "24a" || collisionTag == "2a") {
                    Transform disintegration = PoolManager.Pools["GameStuff"].Spawn(disintegrate.transform,t.position + new Vector3(0,0,-5),Quaternion.Euler(0,0,Random.Range(0,360)));
                    ParticleSystem disintegrationPart = disintegration.gameObject.GetComponent<ParticleSystem>();
                    disintegrationPart.enableEmission=true;
                    disintegrationPart.Play();
                }
                else if (collisionTag == "3a" || collisionTag == "6a"  || collisionTag == "26a") {
                    if (collisionTag != "26a") {
                        if (collisionTag=="3a") {
                            Crater cScript = collision.GetComponent<Crater>();
                            if (cScript) {
                                cScript.StartCoroutine("Blow");
                            }
                        }
                        controlScript.collateral-=1000;
                        FireScore(-1000);
                    }
                    else if (collisionTag == "26a") {
                        controlScript.collateral-=500;
                        FireScore(-500);
                    }
                    if (despawned == false) {
                        despawned = true;
                        controlScript.currentWeapons-=1;
                        PoolManager.Pools["GameStuff"].Despawn(t);
                    }
                }
                // This chain runs after the blocks above, and the despawned flag stops a second
                // decrement. Tags 24a and 27a award as 22a does, 16a and 20a add only the fall
                // score, and any other tag just despawns.
                if (collisionTag == "24a" || collisionTag == "27a") {
                    controlScript.airtime+=score;
                    controlScript.enemiesScore+=500;
                    FireScore(500+score);
                    if (despawned == false) {
                        despawned = true;
                        controlScript.currentWeapons-=1;
                        PoolManager.Pools["GameStuff"].Despawn(t);
                    }
                }
                else if (collisionTag == "16a" || collisionTag == "20a") {
                    controlScript.airtime+=score;
                    FireScore(score);
                    if (despawned == false) {
                        despawned = true;
                        controlScript.currentWeapons-=1;
                        PoolManager.Pools["GameStuff"].Despawn(t);
                    }
                }
                else {
                    if (despawned == false) {
                        despawned = true;
                        controlScript.currentWeapons-=1;
                        PoolManager.Pools["GameStuff"].Despawn(t);
                    }
                }
            }
        }
        else if (collisionTag == "11a") {
            if (exploded == false && despawned == false) {
                if (collision.gameObject.GetComponent<Pickup>()) {
                    Pickup pick = collision.GetComponent<Pickup>();
                    if (pick.used == false) {
                        pick.used=true;
                        exploded = true;
                        controlScript.airtime+=score;
                        FireScore(score);
                        despawned = true;
                        controlScript.currentWeapons-=1;
                        PoolManager.Pools["GameStuff"].Despawn(t);
                    }
                    else {
                        return;
                    }
                }
                else if (collision.GetComponent<Boost>()) {
                    Boost booster = collision.gameObject.GetComponent<Boost>();
                    if (booster.used == false) {
                        booster.used=true;
                        controlScript.currentWeapons--;
                        controlScript.airtime+=score;
                        FireScore(score);
                        exploded = true;
                        despawned = true;
                        PoolManager.Pools["GameStuff"].Despawn(t);
                    }
                    else {
                        return;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Zero shows nothing; collateral penalties such as −1000 keep their own minus sign.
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
    /// Adds 0.05 alpha per frame, so the label is fully visible after 20 frames.
    /// </summary>
    IEnumerator FadeScore() {
        while (scoreMat.color.a < 1) {
            scoreMat.color = new Color(1,1,1,scoreMat.color.a+0.05f);
            yield return null;
        }
    }
    /// <summary>
    /// Polls every 0.5 s until the bomb explodes. Below y −1.16 it costs 200 collateral and
    /// despawns once.
    /// </summary>
    IEnumerator CheckY () {
        while (exploded == false) {
            if (t.position.y < -1.16f) {
                if (despawned == false) {
                    despawned = true;
                    controlScript.currentWeapons--;
                    controlScript.collateral-=200;
                    PoolManager.Pools["GameStuff"].Despawn(t);
                }
            }
            yield return new WaitForSeconds(0.5F);
        }
    }
}
