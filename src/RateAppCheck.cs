using UnityEngine;
using System.Collections;

/// <summary>
/// Asks the player once to rate the game: the first end screen records that it asked and opens
/// the store page; later calls do nothing.
/// </summary>
public class RateAppCheck : MonoBehaviour {

	public string storeURL;
	
	public void EndScreen () {
		if(!PlayerPrefs.HasKey("RateAsked")) {
			PlayerPrefs.SetInt("RateAsked", 1);
			Application.OpenURL(storeURL);
		}
	}
}
