// The host's part: it registers the scenes, loads "Splash", feeds the steps' input to the frame
// loop, and collects every line the game prints, each led by the seconds since the start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class Runner
{
	public readonly List<string> Lines = new List<string>();
	readonly Action<string> echo;

	public Runner(string prefsFile = null, Action<string> echo = null)
	{
		// Hooks Print to Output before Register and LoadLevel, so lines printed while scenes are
		// built are caught too. The single Frame then runs the loaded scene once.
		Host.Reset();
		Host.UsePrefsFile(prefsFile);
		this.echo = echo;
		Host.Output += Print;
		Scenes.Register();
		Application.LoadLevel(0);
		Host.Frame();
	}

	void Print(string line)
	{
		// The invariant culture keeps the dot, so a clock of 1.5 gives "1.50 " before the line.
		string led = Host.Clock.ToString("0.00", CultureInfo.InvariantCulture) + " " + line;
		Lines.Add(led);
		echo?.Invoke(led);
	}

	public bool Quit => Host.QuitRequested;

	public void Frames(int count)
	{
		// Stops early once the game asks to quit, so fewer than count frames may run.
		for (int i = 0; i < count && !Quit; i++) Host.Frame();
	}

	/// <summary>
	/// Assumes 60 frames a second: 0.5 s gives 30 frames, and 0.01 s rounds 0.6 up to 1.
	/// </summary>
	public void Wait(float seconds) => Frames((int)Math.Round(seconds * 60));

	public void Run(params string[] steps)
	{
		foreach (string step in steps)
		{
			if (Quit) break;
			Step(step);
		}
	}

	/// <summary>One step of the start's command line; see the README.</summary>
	public void Step(string step)
	{
		// Fields are separated by colons. For example "hold:Space:0.5" presses Space, runs 30
		// frames and releases, while "key:Space" holds for one frame. Enum.Parse throws
		// ArgumentException for an unknown key name, which Main reports.
		string[] p = step.Split(':');
		float F(int i) => float.Parse(p[i], CultureInfo.InvariantCulture);
		switch (p[0])
		{
			case "wait":
				Wait(F(1));
				break;
			case "key":
			case "hold":
				var key = Enum.Parse<KeyCode>(p[1]);
				Host.KeyDown(key);
				if (p[0] == "key") Frames(1);
				else Wait(F(2));
				Host.KeyUp(key);
				break;
			case "button":
				Host.ButtonDown(p[1]);
				Frames(1);
				break;
			case "axis":
				Host.SetAxis(p[1], F(2));
				Wait(F(3));
				// The axis goes back to 0 once the wait ends.
				Host.SetAxis(p[1], 0);
				break;
			case "pads":
				Host.SetJoysticks(int.Parse(p[1]));
				break;
			case "tap":
				// The tap is raised at the screen centre on the named object's TBTap.
				Find(p[1]).GetComponent<TBTap>().RaiseTap(0, new Vector2(Screen.width / 2, Screen.height / 2));
				Frames(1);
				break;
			case "longpress":
				Find(p[1]).GetComponent<TBLongPress>().RaiseLongPress(0, new Vector2(Screen.width / 2, Screen.height / 2));
				Frames(1);
				break;
			case "finger":
				FingerGestures.RaiseFingerDown(0, new Vector2(F(1), F(2)));
				Frames(1);
				break;
			case "slider":
				Host.DragSlider(F(1));
				Frames(1);
				break;
			case "show":
				GameObject go = Find(p[1]);
				// Goes through Print, so the report lands in Lines with its time stamp.
				Print($"show {p[1]} {go.transform.position} {(go.activeInHierarchy ? "active" : "inactive")}");
				break;
			default:
				throw new ArgumentException("unknown step " + step);
		}
	}

	/// <summary>
	/// Throws ArgumentException so that Main reports a bad name with exit code 2.
	/// </summary>
	public static GameObject Find(string name) => Host.Find(name) ?? throw new ArgumentException("no object " + name);

	public void PrintPrefs()
	{
		foreach (var p in Host.Prefs) Print($"prefs {p.Key}={p.Value}");
	}
}
