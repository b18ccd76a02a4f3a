using UnityEngine;
using ThinksquirrelSoftware.Thinkscroller;
/* * * Module: Scroll Speed Slider
* * * This basic module demonstrates how the base scroll speed can
* be increased and decreased using a slider, which is displayed using
* OnGUI and its related helper functions.
* * * This script must be added to a GameObject and a profile must
*exist and be assigned for it to function correctly. Make sure that a
*profile exists before testing this script.
* */
[AddComponentMenu("Thinkscroller Example Project/Scroll Speed Slider")]
public class ScrollSpeedSlider : MonoBehaviour
{
	public GUISkin skin = null;
	void OnGUI()
	{
		GUI.skin = skin;
		GUILayout.BeginArea(new Rect(10, 10, 450, 100));
		{
			// The slider shows the current base speed and writes it back on every GUI pass,
			// limited to -10..10. Parallax.instance must exist.
			Parallax.instance.SetBaseSpeed(GUILayout.HorizontalSlider(Parallax.instance.GetBaseSpeed(), -10.0f, 10.0f,
				new GUILayoutOption[] { GUILayout.Width(400) }));
		}
		GUILayout.EndArea();
	}
}
