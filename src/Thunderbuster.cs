/*
 * Drives a falling projectile aimed at one target transform. It drops at a fixed 2.5 units per
 * second and explodes when it touches the target or a direct child of it, or when it falls below y
 * -0.92. The explosion coroutine spawns three randomly chosen, randomly rotated explosions, acts
 * on the target according to _targetType, then hides itself and freezes its rigidbody, returning
 * to the GameStuff pool 2.5 s later. Because it is pooled, OnSpawned resets its state on each
 * reuse and calls Start itself when the rigidbody was never cached.
 */
using UnityEngine;
using System.Collections;

//  Script used for both the heavy bomb thunderbusters AND the big momma hit thunderbusters

public class Thunderbuster : MonoBehaviour 
{
    public Transform _target;   //  The object who was hit

   public int _targetType;  //  "1" = Cargo   "2" = Heavy Bomb   "3" = Power Tree   "4" = Tower   "5" = Cart    "6" = Tank   "7" = Power Lines   "8" = Boat
   
    public Transform exp1;
    public Transform exp2;

    public AudioClip whistle1;
    public AudioClip whistle2;

    /// <summary>
    /// This source also carries a particle system, switched on and off together with the whistle.
    /// </summary>
    public AudioSource whistleSource;

    private MeshRenderer _renderer;

    private Transform[] exp;
    private Transform randomExplosion;
    private Transform t;

    /// <summary>
    /// Set first thing in DestroyTarget, so Update and OnTriggerEnter cannot start a second
    /// explosion sequence.
    /// </summary>
    private bool exploded;

    private Rigidbody r;

    void Start()
    {
        t = transform;
        r = rigidbody;

        exp = new Transform[2];
        exp[0] = exp1;
        exp[1] = exp2;

        AudioClip[] whistleC = new AudioClip[2];
        whistleC[0] = whistle1;
        whistleC[1] = whistle2;

        // Picks whistle 0 or 1, since the integer Random.Range excludes its max.
        whistleSource.clip = whistleC[Random.Range(0, whistleC.Length)];

        whistleSource.Play();

        _renderer = gameObject.GetComponent<MeshRenderer>();
    }

    /// <summary>
    /// Pool spawn callback; if it runs before Start, r is still null, so Start is called here to
    /// set up the fields.
    /// </summary>
    IEnumerator OnSpawned()
    {
        if (!r)
        {
            Start();
        }

        exploded = false;

        _renderer.enabled = true;

        r.isKinematic = false;

        r.WakeUp();

        whistleSource.particleSystem.enableEmission = true;

        yield return null;

        // For type 2, after one frame, flags the target's Towers, which then skips its +500 and
        // +1000 score awards.
        if (_targetType == 2)    //  Heavy Bomb
        {
            _target.GetComponent<Towers>().hitIsHeavyBomb = true;
        }
    }

    void FixedUpdate()
    {
        if (!r.isKinematic)
        {
            // Velocity is overwritten every physics step, so gravity and collisions never change
            // the fall speed; this stops once the body is kinematic.
            r.velocity = new Vector3(0f, -2.5f, 0f);
        }
    }

    void Update()
    {
        if (exploded)
        {
            return; //  Return if exploded already
        }

        if (t.position.y < -0.92f)
        {
            StartCoroutine(DestroyTarget());
        }
    }

    void OnTriggerEnter(Collider _c)
    {
        if (exploded)
        {
            return; //  Return if exploded already
        }

        // Matches the target or its direct children only, not deeper descendants.
        if (_c.transform == _target || _c.transform.parent == _target)
        {
            StartCoroutine(DestroyTarget());
        }
    }

    IEnumerator DestroyTarget()
    {
        #region Create Explosions
        exploded = true;

        Vector3 pos = t.position;

        randomExplosion = exp[Random.Range(0, exp.Length)];

        // The first explosion spawns at the bomb's position at z -3; its scale and sound are set a
        // frame after spawning.
        Transform ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform, new Vector3(pos.x, pos.y, -3f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));

        yield return null;

        ex.GetComponent<tk2dSprite>().scale = new Vector3(1, 1, 1);

        ex.GetComponent<ExplosionSound>().BigMommaExplosion();

        yield return new WaitForSeconds(0.01f);

        randomExplosion = exp[Random.Range(0, exp.Length)];

        pos = t.position;

        // The follow-up explosions use the bomb's current position, since it keeps falling, plus
        // up to ±0.2 on x and y.
        ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform, new Vector3(pos.x - Random.Range(-0.2f, 0.2f), pos.y + Random.Range(-0.2f, 0.2f), -3f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));

        yield return null;

        ex.GetComponent<tk2dSprite>().scale = new Vector3(0.6f, 0.6f, 1);

        ex.GetComponent<ExplosionSound>().BigMommaExplosion();

        yield return new WaitForSeconds(0.01f);

        randomExplosion = exp[Random.Range(0, exp.Length)];

        pos = t.position;

        ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform, new Vector3(pos.x - Random.Range(-0.2f, 0.2f), pos.y + Random.Range(-0.2f, 0.2f), -3f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));

        yield return null;

        ex.GetComponent<tk2dSprite>().scale = new Vector3(0.7f, 0.7f, 1);

        ex.GetComponent<ExplosionSound>().BigMommaExplosion();
        #endregion

        switch (_targetType)
        {
            case 1: //  Cargo
                _target.gameObject.SetActive(false);
                break;

            case 2: //  Heavy Bomb
                // Adds 7 pending hits to the tower, then spawns six more explosions 0.01 s apart,
                // each of random size 0.4 to 0.9.
                _target.GetComponent<Towers>().HeavyBombHit(t);

                for (int i = 0; i < 6; i++)
                {
                    yield return new WaitForSeconds(0.01f);

                    randomExplosion = exp[Random.Range(0, exp.Length)];

                    pos = t.position;

                    ex = PoolManager.Pools["GameStuff"].Spawn(randomExplosion.transform, new Vector3(pos.x - Random.Range(-0.2f, 0.2f), pos.y + Random.Range(-0.2f, 0.2f), -3f), Quaternion.Euler(0f, 0f, Random.Range(0, 360)));

                    yield return null;

                    float size = Random.Range(0.4f, 0.9f);

                    ex.GetComponent<tk2dSprite>().scale = new Vector3(size, size, 1);

                    ex.GetComponent<ExplosionSound>().BigMommaExplosion();
                }
                break;

            // Types 3 and 7, and any value outside 1 to 8, leave the target untouched.
            case 3: //  Power tree (Unused)

                break;

            case 4: //  Tower
                // Towers, carts and boats are returned to the Waste pool.
                PoolManager.Pools["Waste"].Despawn(_target);
                break;

            case 5: //  Cart
                PoolManager.Pools["Waste"].Despawn(_target);
                break;

            case 6: //  Tank
                // Destroys the tank directly, regardless of its hit count.
                _target.GetComponent<Tank>().Destroy();
                break;

            case 7: //  Power Line (Unused)
                break;

            case 8: //  Boat
                PoolManager.Pools["Waste"].Despawn(_target);
                break;
        }

        // The bomb stays hidden and frozen in place for 2.5 s before it returns to the pool.
        _renderer.enabled = false;  //  Disable us

        r.isKinematic = true;

        whistleSource.Stop();

        whistleSource.particleSystem.enableEmission = false;

        yield return new WaitForSeconds(2.5f);

        PoolManager.Pools["GameStuff"].Despawn(t);  //  Destroy us
    }
}
