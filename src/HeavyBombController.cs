/*
 * Holds stocks of three heavy bombs, selected by the codes 1, 2 and 3, shows each count and
 * mirrors it into the Control component. Fire, run as a coroutine, spends one bomb and saves the
 * new count to PlayerPrefs. It gathers every object carrying any of eight tags, shuffles them, and
 * plays a chatter clip for its full length. It then spawns one bomb per target from the
 * "GameStuff" pool at set intervals and gives each its target. Control.heavyBombsFiring is cleared
 * only after the last interval.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeavyBombController : MonoBehaviour
{
	public Transform _thunderbuster;
	public Transform _skyfire;
	
	public Transform _sheepBarrage1;
	public Transform _sheepBarrage2;
	public Transform _sheepBarrage3;

	public AudioClip _artilleryFire1;
	public AudioClip _artilleryFire2;
	public AudioClip _artilleryFire3;

	public AudioClip _artilleryChatter;
	public AudioClip _thunderChatter;
	public AudioClip _skyfireChatter;
	public AudioSource _chatterAudio;

	public GameObject _sheepIcon;
	public GameObject _thunderbusterIcon;
	public GameObject _skyfireIcon;
	public GameObject _getMoreIcon;

	public int _thunderRemaining;
	public int _skyfireRemaining;
	public int _sheepRemaining;
	
	public TextMesh _thunderText;
	public TextMesh _skyfireText;
	public TextMesh _sheepText;

	public List<GameObject> _targets;

	private AudioSource _audio;

	private Transform[] _sheepBarrage;

	private AudioClip[] _artillery;

	private Transform _airplane;
	private float _planeZ;

	private Control _control;

	private bool assignedSlowMo;

	void Start ()
	{
		_audio = audio;
		_control = GameObject.FindGameObjectWithTag("10a").GetComponent<Control>();
		_airplane = GameObject.FindGameObjectWithTag("1a").transform;
		
		_sheepBarrage = new Transform[3];
		_sheepBarrage[0] = _sheepBarrage1;
		_sheepBarrage[1] = _sheepBarrage2;
		_sheepBarrage[2] = _sheepBarrage3;

		_artillery = new AudioClip[3];
		_artillery[0] = _artilleryFire1;
		_artillery[1] = _artilleryFire2;
		_artillery[2] = _artilleryFire3;

		// Every stock starts at 6 each time the scene starts, so the all-zero branch below does
		// not run with these values.
		_thunderRemaining = 6;
		_skyfireRemaining = 6;
		_sheepRemaining = 6;

		if (_thunderRemaining == 0 && _skyfireRemaining == 0 && _sheepRemaining == 0)
		{
			_sheepIcon.SetActive(false);
			_thunderbusterIcon.SetActive(false);
			_skyfireIcon.SetActive(false);

			_getMoreIcon.SetActive(true);
			_control.getMoreIconOn = true;
		}
		else
		{
			_thunderText.text = "x" + _thunderRemaining.ToString();
			_skyfireText.text = "x" + _skyfireRemaining.ToString();
			_sheepText.text = "x" + _sheepRemaining.ToString();

			_control._thunderRemaining = _thunderRemaining;
			_control._skyfireRemaining = _skyfireRemaining;
			_control._sheepRemaining = _sheepRemaining;
		}
	}

	/// <summary>
	/// Keeps the label, the Control copy and the saved PlayerPrefs value in step; codes other than
	/// 1 to 3 change nothing.
	/// </summary>
	void UpdateScores(int bomb)
	{
		switch (bomb)
		{
		case 1:
			_skyfireRemaining--;
			_skyfireText.text = "x" + _skyfireRemaining.ToString();
			_control._skyfireRemaining = _skyfireRemaining;
			PlayerPrefs.SetInt("Skyfires", _skyfireRemaining);
			break;
		case 2:
			_thunderRemaining--;
			_thunderText.text = "x" + _thunderRemaining.ToString();
			_control._thunderRemaining = _thunderRemaining;
			PlayerPrefs.SetInt("Thunderbusters", _thunderRemaining);
			break;
		case 3:
			_sheepRemaining--;
			_sheepText.text = "x" + _sheepRemaining.ToString();
			_control._sheepRemaining = _sheepRemaining;
			PlayerPrefs.SetInt("SheepBarrages", _sheepRemaining);
			break;
		}
	}

	/// <summary>
	/// Only code 3 plays a sound here, a random artillery clip; codes 1 and 2 are silent.
	/// </summary>
	void FireAudio(int bomb)
	{
		switch (bomb)
		{
		case 1:
			break;
		case 2:
			break;
		case 3:
			_audio.clip = _artillery[Random.Range(0,_artillery.Length)];
			_audio.Play();
			break;
		}
	}

	public IEnumerator Fire(int bomb)
	{
		UpdateScores(bomb);

		// Captured once, so every bomb in this volley spawns 0.02 in front of the depth the plane
		// had when firing began.
		_planeZ = _airplane.position.z;

		// The public list is reused, so it is emptied before it is refilled.
		_targets.Clear();

		// A GameObject has exactly one tag, so no object is added twice across these eight
		// searches.
		GameObject[] _tempObjects = GameObject.FindGameObjectsWithTag("26a");
		foreach (GameObject _temp in _tempObjects)
		{
			_targets.Add(_temp);
		}

		_tempObjects = GameObject.FindGameObjectsWithTag("2a");
		foreach (GameObject _temp in _tempObjects)
		{
			_targets.Add(_temp);
		}

		_tempObjects = GameObject.FindGameObjectsWithTag("16a");
		foreach (GameObject _temp in _tempObjects)
		{
			_targets.Add(_temp);
		}

		_tempObjects = GameObject.FindGameObjectsWithTag("19a");
		foreach (GameObject _temp in _tempObjects)
		{
			_targets.Add(_temp);
		}

		_tempObjects = GameObject.FindGameObjectsWithTag("27a");
		foreach (GameObject _temp in _tempObjects)
		{
			_targets.Add(_temp);
		}

		_tempObjects = GameObject.FindGameObjectsWithTag("24a");
		foreach (GameObject _temp in _tempObjects)
		{
			_targets.Add(_temp);
		}

		_tempObjects = GameObject.FindGameObjectsWithTag("22a");
		foreach (GameObject _temp in _tempObjects)
		{
			_targets.Add(_temp);
		}

		_tempObjects = GameObject.FindGameObjectsWithTag("20a");
		foreach (GameObject _temp in _tempObjects)
		{
			_targets.Add(_temp);
		}

		// Fisher–Yates shuffle: the integer Random.Range excludes its upper bound, so slot i swaps
		// with a random slot from i to the end. With 3 targets, slot 0 picks among 0 to 2 and slot
		// 1 among 1 to 2, which makes every order equally likely.
		int _i = 0;
		
		while (_i < _targets.Count)
		{
			GameObject _swap = _targets[_i];
			
			int _j = Random.Range(_i,_targets.Count)	;
			_targets[_i] = _targets[_j];
			_targets[_j] = _swap;
			
			_i = _i + 1;
		}

		switch (bomb)
		{
		case 1:
			_chatterAudio.clip = _skyfireChatter;
			break;
		case 2:
			_chatterAudio.clip = _thunderChatter;
			break;
		case 3:
			_chatterAudio.clip = _artilleryChatter;
			// Changes the artillery source's pan and volume, not the chatter source, and these
			// settings stay for later plays.
			_audio.pan = -1.0f;
			_audio.volume = 0.7f;
			break;
		}
		_chatterAudio.Play();
		// With no targets, the chatter still plays and the flag is then cleared.
		yield return new WaitForSeconds(_chatterAudio.clip.length);

		foreach (GameObject _target in _targets)
		{
			Transform _bombInstance;
			switch (bomb)
			{
			case 1:
				// A skyfire starts 6 left of and 5 above its target, tilted by a whole-degree
				// angle from -20 to 19.
				_bombInstance = PoolManager.Pools["GameStuff"].Spawn(_skyfire, new Vector3(_target.transform.position.x - 6.0f, _target.transform.position.y + 5.0f, _planeZ - 0.02f), Quaternion.Euler(0,0,Random.Range(-20,20)));
				Skyfire _skyfireScript = _bombInstance.GetComponent<Skyfire>();
				_skyfireScript._target = _target.transform;
				_skyfireScript._targetType = 1;
				yield return new WaitForSeconds(0.4f);
				break;
			case 2:
				_bombInstance = PoolManager.Pools["GameStuff"].Spawn(_thunderbuster, new Vector3(_target.transform.position.x, _target.transform.position.y + 5.0f, _planeZ - 0.02f), Quaternion.identity);
				Thunderbuster _thunderScript = _bombInstance.GetComponent<Thunderbuster>();
				_thunderScript._target = _target.transform;
				_thunderScript._targetType = 1;
				yield return new WaitForSeconds(0.4f);
				break;
			case 3:
				Transform _randomSheep = _sheepBarrage[Random.Range(0,_sheepBarrage.Length)];
				// Each sheep barrage prefab is picked at random and starts 16 units left of the
				// target at a fixed height of -0.72.
				_bombInstance = PoolManager.Pools["GameStuff"].Spawn(_randomSheep, new Vector3(_target.transform.position.x - 16.0f, -0.72f, _planeZ - 0.02f), Quaternion.identity);
				SheepBarrage _sheepScript = _bombInstance.GetComponent<SheepBarrage>();
				_sheepScript._target = _target.transform;
				_sheepScript._targetType = 1;
				// The flag is not reset here, so only the first sheep barrage this controller ever
				// spawns gets doSlowMo, followed by a 0.6 s pause instead of 0.4 s.
				if (!assignedSlowMo)
				{
					assignedSlowMo = true;
					_sheepScript.doSlowMo = true;
					yield return new WaitForSeconds(0.6f);
				}
				else
				{
					yield return new WaitForSeconds(0.4f);
				}
				break;					
			}
		}

		// The pause after the last target also runs, so 5 thunderbuster targets keep the flag set
		// for the chatter length plus 2.0 s.
		_control.heavyBombsFiring = false;
	}
}
