// Stand-in for the FingerGestures asset, written from the game's calls: the static finger-down
// event that the host raises when its user puts a finger on the screen.
using UnityEngine;

public static class FingerGestures
{
	public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);

	public static event FingerDownEventHandler OnFingerDown;

	/// <summary>The host's side: a finger goes down at that screen position.</summary>
	public static void RaiseFingerDown(int fingerIndex, Vector2 fingerPos) => OnFingerDown?.Invoke(fingerIndex, fingerPos);
}
