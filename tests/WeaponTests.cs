/*
 * Drives level 1 through a Runner with scripted wait, key and hold commands and checks each
 * weapon: bombs, the heavy bomb, missiles with their scope, pickups and the boost pad. Each test
 * starts a fresh level, takes the shared Control from Play.Control, and asserts on its fields and
 * on the Runner's logged lines, such as spawn and text entries. The timings are fixed offsets into
 * the level, so what a drop hits depends on where the plane is when Space is pressed. Most tests
 * end by checking that currentWeapons is back to 0.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WeaponTests
{
	/// <summary>
	/// Matches on the end of the line, so "explosion1" and "explosion2" are counted separately and
	/// must be added together.
	/// </summary>
	static int Spawns(Runner run, string what) => run.Lines.Count(l => l.EndsWith(" spawn GameStuff " + what));

	/// <summary>Bombs dropped 1.85 s in hit tower 1, 2.1 s in the bare ground between the towers.</summary>
	[Theory]
	[InlineData(1.85f, 500, 0, false)]
	[InlineData(2.1f, -300, -1000, true)]
	public void ABombScoresByWhatItHits(float drop, int enemies, int collateral, bool blown)
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		run.Run("wait:" + drop, "key:Space");
		// Checks the counter before the bomb lands, so it shows that the Space press was taken as
		// a drop.
		Assert.Contains(run.Lines, l => l.EndsWith("text bLText: 9"));
		// Two seconds lets the bomb land and the score settle before it is read.
		run.Wait(2);
		Assert.Equal(1, Spawns(run, "bomb"));
		Assert.Equal(enemies, c.enemiesScore);
		Assert.Equal(collateral, c.collateral);
		// Tile 3 lies between the towers, so its crater is blown only by the 2.1 s drop.
		Assert.Equal(blown, Host.Find("tile 3").GetComponent<Crater>().blown);
		Assert.Equal(0, c.currentWeapons);
	}

	[Fact]
	public void AMissCostsTwoHundredAndWithNoBombsLeftNothingDrops()
	{
		Runner run = MenuTests.Menu();
		run.Run("key:Space", "wait:3", "key:Space", "wait:2", "key:Space", "wait:3");
		Control c = Play.Control;
		Assert.Equal(-200, c.collateral);
		Assert.Equal(0, c.currentWeapons);
		// With bombsLeft forced to 0, the next Space must leave the bomb spawn count unchanged at
		// 1.
		c.bombsLeft = 0;
		run.Run("key:Space", "wait:1");
		Assert.Equal(1, Spawns(run, "bomb"));
	}

	/// <summary>Parachutes caught in lane 2 by bombs dropped 11.6, 12.8 and 14 s in: bombs, a heavy bomb, missiles.</summary>
	[Theory]
	[InlineData(11.6f, 12, 0, 0)]
	[InlineData(12.8f, 9, 1, 0)]
	[InlineData(14f, 9, 0, 3)]
	public void APickupHitByABombGivesWhatItSays(float drop, int bombs, int heavy, int missiles)
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// The extra second lets the bomb reach the parachute before the stock is read.
		run.Run("wait:" + drop, "key:Space", "wait:1");
		Assert.Equal(bombs, c.bombsLeft);
		Assert.Equal(heavy, c.bigMommaVal);
		Assert.Equal(missiles, c.missiles);
		// The counter text is checked only for the bomb pickup, where 12 must also reach the
		// display.
		if (bombs == 12) Assert.Contains(run.Lines, l => l.EndsWith("text bLText: 12"));
		// In the missile case, the third missile icon must be fully opaque.
		if (missiles == 3) Assert.Equal(1, c.mx3.color.a);
		Assert.Equal(0, c.currentWeapons);
	}

	/// <summary>The pad in lane 2 at x 0.5, met about 21 s into the level.</summary>
	[Theory]
	[InlineData(1, 2)]
	[InlineData(2, 1)]
	[InlineData(3, 3)]
	public void TheBoostPadSpeedsThePlaneOrMovesItALane(int dir, int lane)
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// dir is overwritten on the pad before the plane reaches it; the data maps dir 1 to no
		// lane change, 2 to lane 1 and 3 to lane 3.
		Host.Find("boost pad").GetComponent<Boost>().dir = dir;
		Transform plane = c._plane.transform;
		while (plane.position.x < 0.3f || c.startLev != 2) run.Frames(1);
		float x = plane.position.x;
		run.Wait(1.5f);
		Assert.Equal(lane, c.startLev);
		float[] heights = { c.lev1.position.y, c.lev2.position.y, c.lev3.position.y };
		Assert.Equal(heights[lane - 1], plane.position.y, 1);
		// Only dir 1 should carry the plane more than 0.5 × 1.5 + 0.05 = 0.8 units in the 1.5 s.
		Assert.Equal(dir == 1, plane.position.x - x > 0.5f * 1.5f + 0.05f);
	}

	[Fact]
	public void TheHeavyBombIgnitesScoresByTheSecondAndExplodesOnTheGround()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// The 12.8 s drop collects the heavy bomb, and the second Space drops it.
		run.Run("wait:12.8", "key:Space", "wait:1", "key:Space", "wait:0.5");
		BigMommaBomb b = Host.Find("BigMomma").GetComponent<BigMommaBomb>();
		// There are no flames 0.5 s after the drop, and PlaneFire has started by 1.2 s.
		Assert.Null(b.flames.clip);
		run.Wait(0.7f);
		Assert.Equal("PlaneFire", b.flames.clip);
		Assert.InRange(int.Parse(b.scoreText.text), 1150, 1250);
		// Counts explosions before the landing, so the later difference includes only those caused
		// by the ground hit.
		int explosions = Spawns(run, "explosion1") + Spawns(run, "explosion2");
		while (b.gameObject.activeSelf) run.Frames(1);
		run.Wait(1);
		Assert.True(Spawns(run, "explosion1") + Spawns(run, "explosion2") - explosions >= 2);
		Assert.NotNull(Camera.main.GetComponent<iTween>());
		Assert.Contains(run.Lines, l => l.Contains("text scorePlus(Clone): +3"));
		Assert.Equal(0, c.currentWeapons);
	}

	[Fact]
	public void TheScopeLocksOnATargetTheMissileStrikesItAndTheScopeStaysInBounds()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// The 14 s drop collects missiles, and the arrow holds steer the scope onto the tower at x
		// -0.6, where it freezes.
		run.Run("wait:14", "key:Space", "wait:1.5", "hold:LeftArrow:0.15", "hold:DownArrow:0.08", "wait:0.05");
		Transform scope = Host.Find("scope(Clone)").transform;
		Assert.True(scope.GetComponent<Scope>().isFrozen());
		Assert.Equal(-0.6f, scope.position.x, 3);
		run.Run("wait:1.45", "key:Space", "wait:0.1");
		// Firing uses one of three missiles: the third icon goes clear while the second stays lit.
		Assert.Equal(2, c.missiles);
		Assert.Equal(0, c.mx3.color.a);
		Assert.Equal(1, c.mx2.color.a);
		run.Wait(1.5f);
		Assert.True(c.enemiesScore >= 600);
		Assert.True(Host.Find("tower -0.6").transform.position.y < -0.66f - 0.2f);
		Assert.True(c.airtime > 0);
		// Several Scope objects can exist, so the one in use is picked as the only one whose
		// crosshairs are fully opaque.
		scope = Object.FindObjectsOfType(typeof(Scope)).Cast<Scope>().Single(s => s.crosshairs.color.a == 1).transform;
		run.Run("hold:RightArrow:1", "hold:UpArrow:1");
		// A full second of right and up input must leave the scope clamped inside these bands.
		Assert.InRange(scope.position.x, 1.7f, 1.85f);
		Assert.InRange(scope.position.y, 0.89f, 1.04f);
		Assert.Equal(0, c.currentWeapons);
	}

	[Fact]
	public void ASpentBombNoLongerCountsAsAHitOnATower()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		Towers tower = Host.Find("tower -1.2").GetComponent<Towers>();
		float y = tower.transform.position.y;
		run.Run("wait:1.85", "key:Space", "wait:0.1");
		// The live bomb is marked used just after the drop; the score still reaches 500, but the
		// tower registers no hit and does not sink.
		Host.Find("Bomb").GetComponent<Bomb>().used = true;
		run.Wait(1.5f);
		Assert.Equal(500, c.enemiesScore);
		Assert.Equal(0, tower.hit);
		Assert.Equal(y, tower.transform.position.y, 2);
	}

	[Fact]
	public void AMissileOutOfGasDives()
	{
		Runner run = Play.Level1();
		run.Run("wait:14", "key:Space", "wait:0.8", "key:Space", "wait:0.2");
		Missile missile = Host.Find("Missile").GetComponent<Missile>();
		// Emptying gas right after launch; the later window must show a drop of over 0.2 while the
		// missile still moves right.
		missile.gas = 0;
		run.Wait(1.4f);
		Vector3 before = missile.transform.position;
		run.Wait(0.4f);
		Vector3 after = missile.transform.position;
		Assert.True(after.y < before.y - 0.2f);
		Assert.True(after.x > before.x);
	}

	/// <summary>A heavy bomb gone straight after meeting a crate still sounds on a crate in its next flight.</summary>
	[Fact]
	public void AReusedHeavyBombSoundsOnTheNextCrate()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// A cloned crate at (0.5, -0.85) gives a second crate away from the first one's ground
		// tile.
		GameObject second = (GameObject)Object.Instantiate(Host.Find("crate -0.22"));
		second.transform.position = new Vector3(0.5f, -0.85f, 0);
		foreach (GameObject crate in new[] { Host.Find("crate -0.22"), second })
		{
			// Resetting bigMommaVal each pass makes a heavy bomb available for both drops.
			c.bigMommaVal = 1;
			run.Run("key:Space", "wait:0.5");
			BigMommaBomb b = Host.Find("BigMomma").GetComponent<BigMommaBomb>();
			// Teleporting the bomb onto the crate forces contact, and three frames let the
			// collision and sound start.
			b.transform.position = crate.transform.position;
			run.Frames(3);
			Assert.True(b.childAud.isPlaying);
			// The first crate stands on a ground tile, which blows the bomb up and sends it back at once.
			if (crate != second) Assert.False(b.gameObject.activeSelf);
			// Waiting a second lets the bomb finish before the next pass reuses it.
			run.Wait(1);
		}
	}

	/// <summary>A scope that locks on something as it goes back to its pool locks again when it is reused.</summary>
	[Fact]
	public void AReusedScopeLocksAgain()
	{
		Runner run = Play.Level1();
		run.Run("wait:14", "key:Space", "wait:1.5", "hold:LeftArrow:0.15", "hold:DownArrow:0.08", "wait:0.05");
		Scope first = Host.Find("scope(Clone)").GetComponent<Scope>();
		// Fires the missile, then waits 3.6 s before moving the first scope onto tower -1.2 while
		// it is still active.
		run.Run("wait:1.45", "key:Space", "wait:3.6");
		first.transform.position = Host.Find("tower -1.2").transform.position + new Vector3(0, 0, -10);
		run.Frames(2);
		Assert.True(first.isFrozen());
		run.Wait(0.3f);
		// Within 0.3 s of locking, the scope has gone inactive, and the next Space must bring back
		// that same object.
		Assert.False(first.gameObject.activeSelf);
		run.Run("key:Space", "wait:0.3");
		Assert.True(first.gameObject.activeSelf);
		run.Run("hold:LeftArrow:0.15");
		Assert.True(first.isFrozen());
		Assert.Equal(-1.2f, first.transform.position.x, 3);
	}
}
