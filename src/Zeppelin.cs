/*
 * Moves the zeppelin along its own up axis every frame until a trigger contact with one of three
 * tags. It then spawns one of two explosion prefabs, picked once in Start, and despawns itself
 * into a pool. A contact with the "1a" tag also destroys the plane fetched at start.
 */
using UnityEngine;
using System.Collections;

public class Zeppelin : MonoBehaviour {

    public GameObject exp1, exp2; //Explosions
    public float speed = 1f;
    private GameObject[] exp;
    private GameObject rEx;
    private Transform t;
    /// <summary>
    /// Set once on the first matching contact; it ends the UpdateY loop and makes later triggers
    /// ignored.
    /// </summary>
    private bool exploded;
    private Airplane pScript;

	void Start () {

        t = transform;
        StartCoroutine(GetPlane());
        t.position = new Vector3(t.position.x, t.position.y, 0.034f);

        //Get Explosions array
        exp = new GameObject[2];
        exp[0] = exp1;
        exp[1] = exp2;

        //Select an explosion randomly
        rEx = exp[Random.Range(0, exp.Length)];

        StartCoroutine(UpdateY());
	
	}

    IEnumerator GetPlane() {
        // Control sets its pScript in Awake, so it is there before the wait.
        pScript = GameObject.FindGameObjectWithTag("10a").GetComponent<Control>().pScript;
        yield return new WaitForSeconds(0.1f);
    }

    IEnumerator UpdateY() {

        //Move this Zeppelin until collision
        while (exploded == false)
        {
            // Scaling by deltaTime makes speed units per second; for example, speed 1 over 0.5 s
            // moves 0.5 units.
            t.position += t.up * speed * Time.deltaTime;
            yield return null;
        }

    }

    void OnTriggerEnter (Collider other) {

        if (exploded == false) {

            if (other.gameObject.tag == "4a" || other.gameObject.tag == "1a" || other.gameObject.tag == "16a")
            {
               
                exploded = true;
                // Only this tag also ends the plane; "4a" and "16a" just explode the zeppelin.
                if (other.gameObject.tag == "1a") {
                    pScript.DestroyPlane();
                }
                DestroyThis(other);

            }
        }
	}

    /// <summary>
    /// Spawns rEx offset 7 units along negative z with a random roll of 0 to 359 degrees, then
    /// returns this transform to the "Waste" pool.
    /// </summary>
    void DestroyThis(Collider other) {

        //Create an explosion
        PoolManager.Pools["GameStuff"].Spawn(rEx.transform, t.position + new Vector3(0, 0, -7), Quaternion.Euler(0, 0, Random.Range(0, 360)));

        //Destroy this Zeppelin
        PoolManager.Pools["Waste"].Despawn(t);

    }
}
