/*
 * Holds one public paused flag and has no behaviour of its own.
 */
using UnityEngine;

public class AudioPaused : MonoBehaviour {

	public bool paused;
	
}
