/*
 * Checks the three heavy strikes. Each one hits every target carried by the listed tags, lifts the
 * plane out of harm and uses up its stock. Only one strike is allowed per level. The tests also
 * check the store purchase, a Skyfire flying straight at its target, and the sheep barrage's slow
 * motion in three cases: a normal run, a target gone early, and a double contact.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StrikeTests
{
	/// <summary>
	/// Targets are counted by these tags, before and after the strike.
	/// </summary>
	static readonly string[] TargetTags = { "26a", "2a", "16a", "19a", "27a", "24a", "22a", "20a" };

	[Theory]
	[InlineData("Alpha1", "skyfire", "_skyfireText", "Skyfires")]
	[InlineData("Alpha2", "thunderbuster", "_thunderText", "Thunderbusters")]
	[InlineData("Alpha3", "sheep", "_sheepText", "SheepBarrages")]
	public void EachKeyCallsItsStrikeOnEveryTargetAndTheLevelEndsWithTwoThousand(string key, string strike, string text, string stock)
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// The targets are counted before the strike, so the spawn count and what is left can be
		// compared with them.
		int targets = TargetTags.Sum(t => GameObject.FindGameObjectsWithTag(t).Length);
		run.Run("key:" + key, "wait:1");
		// After the strike the counter reads x5 and the saved stock is 5.
		Assert.Contains(run.Lines, l => l.EndsWith($"text {text}: x5"));
		Assert.Equal(5, PlayerPrefs.GetInt(stock));
		// The plane's collider turns off during the strike. Within 0.5 s the plane climbs more
		// than 0.3 and its x scale is 1.2.
		Assert.False(c._plane.GetComponent<Collider>().enabled);
		float y = c._plane.transform.position.y;
		run.Wait(0.5f);
		Assert.True(c._plane.transform.position.y > y + 0.3f);
		Assert.Equal(1.2f, c._plane.transform.localScale.x, 2);
		WinScreen w = Play.Win(run, 20);
		// One strike object spawns per target counted at the start. Fewer than half the targets
		// remain.
		Assert.Equal(targets, run.Lines.Count(l => l.Contains("spawn GameStuff " + strike)));
		Assert.True(TargetTags.Sum(t => GameObject.FindGameObjectsWithTag(t).Length) < targets / 2);
		// The win screen totals 2000, worth one star, and time runs at normal speed again.
		Assert.Equal(2000, w.totalScore);
		Assert.Equal(1, PlayerPrefs.GetInt("Level 1stars"));
		Assert.Equal(1, Time.timeScale, 3);
	}

	[Fact]
	public void TheStoreAnswersUnpaidAndAddsNothingUnlessTheBillingPays()
	{
		Runner run = Play.Level1();
		run.Run("tap:storeButton");
		// Purchases answer False at first and save no stock. After PayForTests(true), the next
		// purchase answers True and each of the three stocks is saved as 1.
		Assert.EndsWith("purchasing product com.ZenleRen.3HeavyBombs result: False", run.Lines.Last());
		Assert.False(PlayerPrefs.HasKey("Skyfires"));
		IAP.PayForTests(true);
		run.Run("tap:storeButton");
		Assert.EndsWith("result: True", run.Lines.Last(l => l.Contains("purchasing")));
		Assert.Equal(new[] { 1, 1, 1 }, new[] { "Skyfires", "Thunderbusters", "SheepBarrages" }.Select(k => PlayerPrefs.GetInt(k)));
	}

	/// <summary>A stock at 0 calls nothing, and a level allows one strike.</summary>
	[Fact]
	public void AStrikeNeedsItsStockAndComesOnceALevel()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// With no Skyfires left, Alpha1 does nothing: no strike is counted and nothing is saved.
		c._skyfireRemaining = 0;
		run.Run("key:Alpha1", "wait:0.5");
		Assert.False(c.hasUsedHeavy);
		Assert.False(PlayerPrefs.HasKey("Skyfires"));
		// Alpha2 uses the Thunderbuster. Alpha3 afterwards does nothing, because the level's
		// strike is spent.
		run.Run("key:Alpha2", "wait:0.5", "key:Alpha3", "wait:0.5");
		Assert.True(c.hasUsedHeavy);
		Assert.Equal(5, PlayerPrefs.GetInt("Thunderbusters"));
		Assert.False(PlayerPrefs.HasKey("SheepBarrages"));
	}

	/// <summary>The first strike heads straight for its target's point.</summary>
	[Fact]
	public void ASkyfireFliesStraightAtItsTarget()
	{
		Runner run = Play.Level1();
		run.Run("key:Alpha1");
		Skyfire s = FirstActive<Skyfire>(run, b => true);
		// Skips two frames, then checks twenty frames in a row.
		run.Frames(2);
		for (int i = 0; i < 20; i++)
		{
			Vector3 at = s.transform.position;
			run.Frames(1);
			Vector3 moved = s.transform.position - at, to = s.targetPoint - at;
			// The cross product of the step and the direction to the target is at most 0.05 times
			// their lengths multiplied together. So the angle between them has a sine of 0.05 or
			// less, about 2.9°.
			Assert.True(Mathf.Abs(moved.x * to.y - moved.y * to.x) <= 0.05f * moved.magnitude * to.magnitude);
		}
	}

	/// <summary>Runs frame by frame until an active T matches.</summary>
	static T FirstActive<T>(Runner run, System.Func<T, bool> match) where T : Component
	{
		T found = null;
		while (found == null)
		{
			run.Frames(1);
			found = Object.FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault(b => b.gameObject.activeSelf && match(b));
		}
		return found;
	}

	static SheepBarrage SlowSheep(Runner run)
	{
		run.Run("key:Alpha3");
		// Picks the first active sheep set for slow motion.
		return FirstActive<SheepBarrage>(run, b => b.doSlowMo);
	}

	/// <summary>A slow-motion sheep whose target goes before the slow motion begins leaves time at full speed.</summary>
	[Fact]
	public void ASlowMotionSheepBlownEarlyLeavesTimeAtFullSpeed()
	{
		Runner run = Play.Level1();
		// Its target is disabled at once, before slow motion can begin. Three seconds later time
		// runs at full speed.
		SlowSheep(run)._target.gameObject.SetActive(false);
		run.Wait(3);
		Assert.Equal(1, Time.timeScale, 3);
	}

	/// <summary>A second contact while time speeds up again blows the sheep only once.</summary>
	[Fact]
	public void ASecondContactAsTimeSpeedsUpBlowsTheSheepOnce()
	{
		Runner run = Play.Level1();
		SheepBarrage s = SlowSheep(run);
		while (Time.timeScale > 0.3f) run.Frames(1);
		while (Time.timeScale < 0.25f) run.Frames(1);
		Assert.Equal("bridge", s._target.name);
		// Puts the sheep on a piece of its bridge target and stops it, forcing a second contact.
		s.transform.position = Host.Find("bridge piece 3").transform.position;
		s.rigidbody.velocity = Vector3.zero;
		Vector3 at = s.transform.position;
		run.Frames(30);
		// Counts the active explosions whose x plus y distance from that point is under 0.6. A
		// count of three is expected for one blow.
		Assert.Equal(3, Object.FindObjectsOfType(typeof(ExplosionSound)).Cast<ExplosionSound>().Count(e =>
			e.gameObject.activeSelf && Mathf.Abs(e.transform.position.x - at.x) + Mathf.Abs(e.transform.position.y - at.y) < 0.6f));
	}

	/// <summary>The first sheep slows time, its blast restores it; a sheep whose target is gone blows up alone.</summary>
	[Fact]
	public void TheSheepBarrageUndoesItsSlowMotionAndBlowsUpWhenItsTargetIsGone()
	{
		Runner run = Play.Level1();
		run.Run("key:Alpha3");
		while (!run.Lines.Any(l => l.Contains("spawn GameStuff sheep"))) run.Frames(1);
		float slowest = 1;
		// Tracks the lowest timeScale over 120 frames after the first sheep; it must go below 0.3.
		for (int i = 0; i < 120; i++, run.Frames(1)) slowest = System.Math.Min(slowest, Time.timeScale);
		Assert.True(slowest < 0.3f);
		while (run.Lines.Count(l => l.Contains("spawn GameStuff sheep")) < 3) run.Frames(1);
		// Takes the last active sheep once three have spawned, then removes its target two frames
		// later.
		SheepBarrage last = Object.FindObjectsOfType(typeof(SheepBarrage)).Cast<SheepBarrage>().Last(s => s.gameObject.activeSelf);
		run.Frames(2);
		last._target.gameObject.SetActive(false);
		run.Wait(1);
		// The sheep blows up alone: its mesh is hidden after 1 s and it is gone after 3.5 s more.
		// Time is back at 1.
		Assert.False(last.GetComponent<MeshRenderer>().enabled);
		run.Wait(2.5f);
		Assert.False(last.gameObject.activeSelf);
		Assert.Equal(1, Time.timeScale, 3);
	}
}
