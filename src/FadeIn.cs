/*
 * Fades in this object's audio. Start mutes it, and one frame later In plays it and raises the
 * volume 0.1 per frame up to 0.8 when _isDesert is set, otherwise up to 1.
 */
using UnityEngine;
using System.Collections;

public class FadeIn : MonoBehaviour 
{
	public bool _isDesert;
	AudioSource _aud;
	float maxVolume = 1f;
	
	void Start () 
	{
		_aud = audio;
		_aud.volume = 0;
		if (_isDesert) {
			maxVolume = 0.8f;
		}
		StartCoroutine(In());
	}
	
	IEnumerator In()
	{
		yield return null;
		_aud.Play();
		while (_aud.volume < maxVolume) {
			_aud.volume += 0.1f;
			yield return null;
		}
	}
}
