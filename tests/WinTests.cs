/*
 * Plays levels to their end and checks the win screen, saved progress and the pause cards.
 * Play.Win drives the run to the win screen and returns it. The tests then compare
 * WinScreen.totalScore, star alphas and PlayerPrefs keys built from the level name, such as "Level
 * 1stars", "Level 1newScore" and "TotalStars". The setup before the win, such as deactivating
 * pigeons or towers, blowing craters and setting Control fields, decides the deductions and stars.
 * Other tests cover the order of levels after Next, the rating request, and the tutorial and
 * controller cards that pause the game.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WinTests
{
	[Fact]
	public void TheWinScreenCountsTheScoreGivesItsStarsAndSavesThem()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		Play.BombTowers(run);
		run.Run("wait:5.8", "key:L");
		WinScreen w = Play.Win(run, 10);
		// Four towers at 500 and two at 1000 make 4000.
		Assert.Equal(4 * 500 + 2 * 1000, c.enemiesScore);
		// Two pigeons are left, and each takes 500 off the total.
		Assert.Equal(c.airtime + c.enemiesScore - 2 * 500, w.totalScore);
		// The last totalT text must equal the final total, showing that the count-up finished on
		// it.
		Assert.EndsWith("text totalT: " + w.totalScore, run.Lines.Last(l => l.Contains("text totalT:")));
		Assert.True(w.star1.color.a > 0.9f);
		Assert.Equal(0, w.star2.color.a);
		Assert.Equal(w.totalScore, PlayerPrefs.GetInt("Level 1newScore"));
		Assert.Equal(1, PlayerPrefs.GetInt("Level 1stars"));
		Assert.Equal(1, PlayerPrefs.GetInt("TotalStars"));
	}

	/// <summary>A pick during the panel's fade skips the reveal with every button and the badge shown.</summary>
	[Fact]
	public void SkippingDuringTheFadeShowsTheButtons()
	{
		Runner run = Play.Level1();
		WinScreen w;
		while ((w = Play.WinScreen()) == null) run.Frames(1);
		run.Run("wait:1.3", "key:Space", "wait:0.2");
		foreach (tk2dSprite s in new[] { w.quit, w.retry, w.next, w.rankBadge }) Assert.Equal(1, s.color.a);
	}

	/// <summary>A replay that beats its stored stars adds only the gain; 30 stars is the second class.</summary>
	[Fact]
	public void ABetterReplayAddsOnlyTheStarsGained()
	{
		Runner run = Play.Level1();
		PlayerPrefs.SetInt("Level 1stars", 1);
		PlayerPrefs.SetInt("TotalStars", 30);
		// With both pigeons and both towers gone and no enemy score, the win earns 2 stars, one
		// more than stored, so TotalStars goes from 30 to 31.
		foreach (string name in new[] { "pigeon -1.53", "pigeon 0.2", "tower -1.2", "tower -0.6" }) Host.Find(name).SetActive(false);
		Play.Win(run);
		Assert.Contains(run.Lines, l => l.EndsWith("sprite rankClass: Stripes_SecondClass"));
		Assert.Equal(2, PlayerPrefs.GetInt("Level 1stars"));
		Assert.Equal(31, PlayerPrefs.GetInt("TotalStars"));
	}

	[Fact]
	public void NextLeadsToTheNextLevelAndAfterTheLastToRankAskingForARatingOnce()
	{
		Runner run = Play.Level1();
		Play.Win(run);
		// Space on the win screen picks Next, which loads Level 2.
		run.Run("key:Space", "wait:3");
		Assert.Equal("Level 2", Application.loadedLevelName);
		run.Run("wait:3", "key:Space");
		Play.Win(run);
		Assert.Single(run.Lines, l => l.Contains(" url "));
		// LeftArrow moves the pick off Next, and the choice loads Level 2 again, which is why its
		// scene line appears twice.
		run.Run("key:LeftArrow", "key:Space", "wait:3");
		Assert.Equal(2, run.Lines.Count(l => l.EndsWith("scene Level 2")));
		run.Run("wait:3", "key:Space");
		Play.Win(run);
		run.Run("key:Space", "wait:3");
		Assert.Equal("Rank", Application.loadedLevelName);
		// The url line is still single after the last level leads to Rank.
		Assert.Single(run.Lines, l => l.Contains(" url "));
	}

	[Fact]
	public void TheTutorialCardPausesTheGameUntilSpaceAndIsRecorded()
	{
		Runner run = Play.Level2();
		Control c = Play.Control;
		// Level 2 shows its card by 1.5 s, stops time and records the tutorial key at once.
		run.Wait(1.5f);
		Assert.True(c.isPaused);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Host.Find("tutorialCard(Clone)").activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("Level 2Tutorial"));
		// Two more seconds pass, and the game stays paused without input.
		run.Wait(2);
		Assert.True(c.isPaused);
		run.Run("key:Space", "wait:0.5");
		Assert.False(c.isPaused);
		Assert.True(c.canClick);
		Assert.False(Host.Find("tutorialCard(Clone)").activeSelf);
	}

	/// <summary>Level 1's card comes when the plane crosses its trigger, and with tutorial set once landing opens.</summary>
	[Fact]
	public void TheTutorialCardAlsoComesOnItsTriggerAndOnceLandingOpens()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// Forcing tutorial on level 1 makes its trigger show the card.
		c.tutorial = true;
		Play.BombTowers(run);
		run.Wait(3.5f);
		Assert.True(Host.Find("tutorialCard(Clone)").activeSelf);
		Assert.True(c.isPaused);
		run.Run("key:Space", "wait:0.5");
		Assert.False(c.isPaused);
		// The zone is moved just ahead of the plane to trigger a second card, which is the second
		// spawn counted below; level 1 still saves no tutorial key.
		Host.Find("tutorial zone").transform.position = c._plane.transform.position + new Vector3(0.5f, 0, 0);
		run.Wait(1.5f);
		Assert.Equal(2, run.Lines.Count(l => l.EndsWith("spawn TutorialPool tutorialCard")));
		Assert.True(c.isPaused);
		Assert.False(PlayerPrefs.HasKey("Level 1Tutorial"));
	}

	[Fact]
	public void WithNoJoystickForSevenSecondsTheGamePausesUntilOneIsBack()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// With no pads, the game is still running at 4.8 s and paused a second later.
		run.Run("pads:0", "wait:4.8");
		Assert.False(c.isPaused);
		run.Wait(1);
		Assert.True(c.isPaused);
		Assert.True(Host.Find("controllerCard(Clone)").activeSelf);
		run.Run("pads:1", "wait:0.5");
		Assert.False(c.isPaused);
		Assert.False(Host.Find("controllerCard(Clone)").activeSelf);
	}

	/// <summary>WinScreen.Setup: pigeons left, towers left, blown craters, broken bridges and the heavy strike.</summary>
	[Theory]
	[InlineData(2, 2, 0, 0, 0, false, -1000, 0)]
	[InlineData(0, 0, 0, 0, 4000, false, 4000, 3)]
	[InlineData(0, 0, 0, 0, 3999, false, 3999, 2)]
	[InlineData(1, 0, 0, 0, 4500, false, 4000, 1)]
	[InlineData(0, 1, 0, 0, 4000, false, 4000, 1)]
	[InlineData(0, 0, 1, 0, 4300, false, 4000, 1)]
	[InlineData(0, 0, 0, 1, 5000, false, 4000, 1)]
	[InlineData(2, 2, 2, 2, 0, true, 2000, 1)]
	public void TheWinScreenTakesOffForWhatIsLeftAndBroken(int pigeons, int towers, int craters, int bridges, int enemies, bool heavy, int total, int stars)
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// Skip leaves the first N names active, so pigeons and towers count what remains.
		foreach (string name in new[] { "pigeon -1.53", "pigeon 0.2" }.Skip(pigeons)) Host.Find(name).SetActive(false);
		foreach (string name in new[] { "tower -1.2", "tower -0.6" }.Skip(towers)) Host.Find(name).SetActive(false);
		for (int i = 1; i <= craters; i++)
		{
			Crater k = Host.Find("tile " + i).GetComponent<Crater>();
			k.StartCoroutine(k.Blow());
		}
		c.bridgesDestroyed = bridges;
		// Adds on top of any enemy score already earned.
		c.enemiesScore += enemies;
		c.hasUsedHeavy = heavy;
		WinScreen w = Play.Win(run);
		Assert.Equal(total, w.totalScore);
		Assert.Equal(stars, PlayerPrefs.GetInt("Level 1stars"));
	}

	/// <summary>Save keeps a score only above the best, and stars only above those stored.</summary>
	[Theory]
	[InlineData(1000, 0, true, 1, 1)]
	[InlineData(3000, 0, false, 1, 1)]
	[InlineData(1000, 2, true, 2, 0)]
	public void SavingKeepsOnlyABetterScoreOrMoreStars(int best, int storedStars, bool newScore, int stars, int total)
	{
		Runner run = Play.Level1();
		// The run scores between 1000 and 3000 and earns 1 star. A 1000 best is beaten, a 3000
		// best is not, and a stored 2 stars stays, adding none to TotalStars.
		PlayerPrefs.SetInt("Level 1HighScore", best);
		if (storedStars > 0) PlayerPrefs.SetInt("Level 1stars", storedStars);
		Play.Control.hasUsedHeavy = true;
		Play.Win(run);
		Assert.Equal(newScore, PlayerPrefs.HasKey("Level 1newScore"));
		Assert.Equal(stars, PlayerPrefs.GetInt("Level 1stars"));
		Assert.Equal(total, PlayerPrefs.GetInt("TotalStars"));
	}
}
