// Shared setup: one engine per process, so tests run one at a time; and the ways into a level.
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	/// <summary>The start, through the menu and the selector into "Level 1", ready for input at 9.05 s.</summary>
	public static Runner Level1()
	{
		Runner run = MenuTests.Menu();
		run.Run("key:Space", "wait:3", "key:Space", "wait:3");
		Assert.Equal("Level 1", Application.loadedLevelName);
		return run;
	}

	/// <summary>As Level1, into "Level 2" through its row, unlocked by a pending score on Level 1.</summary>
	public static Runner Level2()
	{
		Runner run = MenuTests.Menu();
		PlayerPrefs.SetInt("Level 1newScore", 1);
		run.Run("key:Space", "wait:3", "key:DownArrow", "key:Space", "wait:3");
		Assert.Equal("Level 2", Application.loadedLevelName);
		return run;
	}

	public static Control Control => GameObject.FindGameObjectWithTag("10a").GetComponent<Control>();

	/// <summary>Two bombs on each tower in the first pass: both towers gone by 14.1 s.</summary>
	public static void BombTowers(Runner run) =>
		run.Run("wait:1.65", "key:Space", "key:Space", "wait:1.15", "key:Space", "key:Space", "wait:2.2");

	/// <summary>Runs until the level's win screen is up and counted.</summary>
	public static WinScreen Win(Runner run, float seconds = 50)
	{
		for (int i = 0; i < seconds * 60 && !WinScreen(); i++) run.Frames(1);
		run.Wait(5);
		WinScreen w = WinScreen();
		Assert.NotNull(w);
		return w;
	}

	public static WinScreen WinScreen() => Host.Find("winScreen(Clone)")?.GetComponent<WinScreen>() is WinScreen w && w.gameObject.activeSelf ? w : null;
}
