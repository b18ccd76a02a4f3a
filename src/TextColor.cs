using UnityEngine;

/// <summary>
/// Tints the TextMesh material once at start.
/// </summary>
public class TextColor : MonoBehaviour
{
    public Color c;

	// Use this for initialization
	void Start () 
    {
	    // Setting renderer.material instantiates a per-object material copy.
	    GetComponent<TextMesh>().renderer.material.color = c;
	}
	
}
