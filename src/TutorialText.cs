/*
 * Shows a tutorial sprite fully opaque, pauses the game through the shared Control and blocks its
 * clicks. It then waits for the A button or Space to resume play and return itself to
 * TutorialPool.
 */
using UnityEngine;
using System.Collections;

public class TutorialText : MonoBehaviour
{
    Control cScript;
    Transform t;

    bool touched;

	// Use this for initialization
	void Start ()
    {
        t = transform;

        tk2dSprite s = GetComponentInChildren<tk2dSprite>();
        s.color = new Color(s.color.r, s.color.g, s.color.b, 1);

        cScript = GameObject.FindGameObjectWithTag("10a").GetComponent<Control>();

        // Control's Pause coroutine runs on this object, so it stops if this object is disabled.
        StartCoroutine(cScript.Pause());

        cScript.canClick = false;

	    StartCoroutine(Check());
	}
    
    IEnumerator Check()
    {
        while (!touched)
        {
            if (Input.GetButtonDown("A") || Input.GetKeyDown(KeyCode.Space))
            {
                // Unpausing happens one frame after the press.
                yield return null;

                touched = true;

                cScript.Unpause();
                cScript.canClick = true;

                PoolManager.Pools["TutorialPool"].Despawn(t);
            }

            yield return null;
        }
    }
}
