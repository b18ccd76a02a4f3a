/*
 * Pauses the game while no joystick is connected and resumes it when one returns. Start waits 7
 * seconds and then hands off to ControllerCheck. ControllerCheck and DisconnectedController take
 * turns through the shared controllerDisconnected flag: the first polls each frame for zero
 * joysticks and starts the second. The second spawns the warning GUI, pauses the game, polls until
 * a joystick appears, undoes the pause and restarts the first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ControllerDisconnect : MonoBehaviour
{
	public Transform controllerGUI;
	/// <summary>
	/// Each coroutine's loop ends once the other one flips this flag, so only one poller runs at a
	/// time.
	/// </summary>
	bool controllerDisconnected;
	
	IEnumerator Start() {	
		yield return new WaitForSeconds(7);
		StartCoroutine(ControllerCheck());
		yield return null;
	}
	
	IEnumerator ControllerCheck() {	
		// The loop exits on the same frame the flag is set, so DisconnectedController becomes the
		// only poller.
		while (!controllerDisconnected) {
			int _controllersConnected = Input.GetJoystickNames().Length;
			if (_controllersConnected == 0) {
				controllerDisconnected = true;
				StartCoroutine(DisconnectedController());
			}	
			yield return null;
		}
	}
	
	IEnumerator DisconnectedController() {
		bool _isLevel = false;
		Vector3 _camPos = Camera.main.transform.position;
		
		GameObject _controlObj = null;
		// The warning is placed 1 unit further along z than the main camera, using the camera
		// position at the moment of disconnect.
		Transform _controllerGUI = PoolManager.Pools["GameStuff"].Spawn(controllerGUI, new Vector3(_camPos.x, _camPos.y, _camPos.z + 1), Quaternion.identity);
		// With a "10a" object present, pausing goes through its Control script; otherwise time is
		// frozen directly, and the matching branch below undoes it.
		if (GameObject.FindGameObjectWithTag("10a")) {
			_isLevel = true;
			_controlObj = GameObject.FindGameObjectWithTag("10a");
			StartCoroutine(_controlObj.GetComponent<Control>().Pause());
		}
		else {
			Time.timeScale = 0;
		}
		
		while (controllerDisconnected) {
			int _controllersConnected = Input.GetJoystickNames().Length;
			if (_controllersConnected > 0) {
				controllerDisconnected = false;
				PoolManager.Pools["GameStuff"].Despawn(_controllerGUI);
				if (_isLevel) 
					_controlObj.GetComponent<Control>().Unpause();
				else
					Time.timeScale = 1;
			}
			// A `yield return null` still resumes every frame at timeScale 0, so polling goes on
			// while the game is frozen.
			yield return null;
		}
		
		StartCoroutine(ControllerCheck());
	}
}
