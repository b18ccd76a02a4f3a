/*
 * Checks the level selector: the highlight stops at rows 1 and 60, the row list scrolls, locked
 * rows do not load, and Escape goes back. It also checks pending results saved in PlayerPrefs.
 * These are counted into the best score and stars only where they beat the saved best, and they
 * unlock the next row.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SelectorTests
{
	static readonly Color Highlight = new Color32(255, 185, 0, 255);

	static Runner Selector(params (string key, int value)[] prefs)
	{
		Runner run = MenuTests.Menu();
		// The prefs are written before Space opens the selector, so the selector sees them when it
		// loads.
		foreach (var (key, value) in prefs) PlayerPrefs.SetInt(key, value);
		run.Run("key:Space", "wait:3");
		Assert.Equal("Level Selector", Application.loadedLevelName);
		return run;
	}

	/// <summary>
	/// A row counts as highlighted when its sprite has exactly the highlight colour.
	/// </summary>
	static bool Highlighted(int row) => Host.Find("highlight " + row).GetComponent<tk2dSprite>().color.Equals(Highlight);

	/// <summary>
	/// A row counts as locked when it has an active padlock child.
	/// </summary>
	static bool Locked(int row) =>
		Host.Find("Level " + row).transform.Cast<Transform>().Any(c => c.name == "padlock(Clone)" && c.gameObject.activeSelf);

	[Fact]
	public void TheHighlightStopsAtBothEndsAndOnlyUnlockedRowsLoad()
	{
		Runner run = Selector();
		float top = Host.Find("rows").transform.position.y;
		// UpArrow on row 1 keeps row 1 highlighted, and the rows do not move.
		run.Run("key:UpArrow", "wait:0.2");
		Assert.True(Highlighted(1));
		Assert.Equal(top, Host.Find("rows").transform.position.y);
		// A stick value of -0.7 leaves row 1 highlighted, and +0.7 moves to row 2.
		run.Run("axis:LAnalogY:-0.7:0.05", "wait:0.2");
		Assert.True(Highlighted(1));
		run.Run("axis:LAnalogY:0.7:0.05", "wait:0.2");
		Assert.True(Highlighted(2));
		// Each row down shifts the rows up by 0.45.
		Assert.Equal(top + 0.45f, Host.Find("rows").transform.position.y, 3);
		// 61 presses stop at row 60. The rows then sit at 59 × 0.45 above the start.
		for (int i = 0; i < 61; i++) run.Run("key:DownArrow", "wait:0.2");
		Assert.True(Highlighted(60));
		Assert.Equal(top + 59 * 0.45f, Host.Find("rows").transform.position.y, 3);
		// Space on locked row 60 loads nothing.
		run.Run("key:Space", "wait:2");
		Assert.Equal("Level Selector", Application.loadedLevelName);
		for (int i = 0; i < 59; i++) run.Run("key:UpArrow", "wait:0.2");
		Assert.True(Highlighted(1));
		run.Run("key:Space", "wait:2");
		Assert.Equal("Level 1", Application.loadedLevelName);
	}

	[Fact]
	public void EscapeGoesBackToTheMainMenu()
	{
		Runner run = Selector();
		run.Run("key:Escape", "wait:2");
		Assert.Equal("Main Menu", Application.loadedLevelName);
	}

	[Fact]
	public void AWonLevelCountsUpItsScoreShowsItsStarsAndUnlocksTheNextRow()
	{
		Runner run = Selector(("Level 1newScore", 4500), ("Level 1stars", 2), ("TotalStars", 2));
		// The pending result on row 1 unlocks row 2. Row 3 stays locked.
		Assert.True(Locked(3));
		Assert.False(Locked(2));
		run.Wait(3);
		Assert.EndsWith("text levelScore 1: 4500", run.Lines.Last(l => l.Contains("text levelScore 1:")));
		// The score counts up over more than ten printed steps and ends at 4500. Two stars are
		// spawned, and the score and stars are saved as the best.
		Assert.True(run.Lines.Count(l => l.Contains("text levelScore 1:")) > 10);
		Assert.Equal(2, run.Lines.Count(l => l.EndsWith("spawn SelectorStuff starOn")));
		Assert.Equal(4500, PlayerPrefs.GetInt("Level 1HighScore"));
		Assert.Equal(2, PlayerPrefs.GetInt("Level 1HighStars"));
	}

	[Theory]
	[InlineData(5000, 3, 5000, 3, false)]
	[InlineData(3000, 1, 4500, 2, true)]
	public void APendingResultCountsOnlyWhereItBeatsTheBest(int highScore, int highStars, int shownScore, int shownStars, bool starsAnimate)
	{
		// The first case keeps a better best of 5000 and 3 stars. The second replaces a lower best
		// of 3000 and 1 star.
		Runner run = Selector(("Level 1HighScore", highScore), ("Level 1HighStars", highStars), ("Level 1newScore", 4500), ("Level 1stars", 2));
		run.Wait(3);
		Assert.Equal(shownScore, PlayerPrefs.GetInt("Level 1HighScore"));
		Assert.Equal(shownStars, PlayerPrefs.GetInt("Level 1HighStars"));
		Assert.EndsWith("text levelScore 1: " + shownScore, run.Lines.Last(l => l.Contains("text levelScore 1:")));
		// The pending stars key is removed only when the stars are animated. The next row unlocks
		// either way.
		Assert.Equal(!starsAnimate, PlayerPrefs.HasKey("Level 1stars"));
		Assert.Equal(starsAnimate ? 2 : 0, run.Lines.Count(l => l.EndsWith("spawn SelectorStuff starOn")));
		Assert.False(Locked(2));
	}
}
