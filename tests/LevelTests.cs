/*
 * Runs whole Level 1 flights: the lane-by-lane passes and automatic landing, landing by L once the
 * towers are gone, forced landing with no weapons left, a crash and reload, and the pause menu.
 * Each test reads Control's flags and the plane's position frame by frame, or after scripted key
 * steps.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
	[Fact]
	public void ThePlaneFliesItsPassesLaneByLaneLandsByItselfAndTheWinScreenOpens()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// Records the starting lane, then adds each new lane as the plane changes lane.
		var lanes = new List<int> { c.startLev };
		float[] heights = { c.lev1.position.y, c.lev2.position.y, c.lev3.position.y, c.lev4.position.y };
		// The cap on log lines stops the loop if the plane never touches down.
		while (!c.touchedGround && run.Lines.Count < 100000)
		{
			run.Frames(1);
			if (c.startLev != lanes.Last())
			{
				lanes.Add(c.startLev);
				// Lane 5 has no marker of its own, so Min caps the index at lane 4's height. For
				// example, startLev 5 checks against heights[3].
				Assert.Equal(heights[System.Math.Min(c.startLev, 4) - 1], c._plane.transform.position.y, 2);
			}
		}
		// The plane must pass through every lane in order, with none skipped or repeated.
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, lanes);
		Play.Win(run);
		Assert.False(c.planeDestroyed);
		// After the win the plane rests on the ground at y -0.85, with x between 1.5 and 2.
		Assert.Equal(-0.85f, c._plane.transform.position.y, 2);
		Assert.InRange(c._plane.transform.position.x, 1.5f, 2f);
	}

	[Fact]
	public void TheLastTowerGoneOpensLandingAndLLands()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// Pressing L while towers still stand does not start a landing.
		run.Run("key:L", "wait:0.1");
		Assert.False(c.autoLand);
		Play.BombTowers(run);
		Assert.Equal(0, c.totalTowers);
		Assert.True(c.canClickLand);
		Assert.True(c.landTrig.GetComponent<Collider>().enabled);
		var flashes = new HashSet<float>();
		// Samples the land button's alpha over 40 frames. Only 0 and 1 appear, so the button
		// blinks.
		for (int i = 0; i < 40; i++, run.Frames(1)) flashes.Add(c.landButtonOn.color.a);
		Assert.Equal(new HashSet<float> { 0, 1 }, flashes);
		// Five seconds after the towers are gone, L starts the landing and the button stops
		// blinking: every sample shows one alpha.
		run.Run("wait:5", "key:L", "wait:1");
		Assert.True(c.autoLand);
		flashes.Clear();
		for (int i = 0; i < 40; i++, run.Frames(1)) flashes.Add(c.landButtonOn.color.a);
		Assert.Single(flashes);
		Play.Win(run, 10);
		Assert.True(c.touchedGround);
		Assert.False(c.planeDestroyed);
	}

	[Fact]
	public void WithEveryWeaponSpentAndTowersLeftThePlaneLandsByItself()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// Ten Space presses spend the weapons. The loop then waits for the count to reach zero.
		for (int i = 0; i < 10; i++) run.Run("key:Space");
		while (c.currentWeapons > 0) run.Frames(1);
		// The landing is not forced at 1.9 s but is forced by 2.1 s, which brackets a two-second
		// check.
		run.Wait(1.9f);
		Assert.False(c.autoLand);
		run.Wait(0.2f);
		Assert.True(c.autoLand);
		Assert.True(c.autoLandText);
		// The auto-land text's sprite has become visible, with alpha above 0.
		Assert.True(c.autoLandTextGo.GetComponentInChildren<tk2dSprite>().color.a > 0);
	}

	[Fact]
	public void FlyingIntoATowerDivesCrashesAndReloadsTheLevelWithTheRetryText()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		Loader loader = GameObject.FindGameObjectWithTag("13a").GetComponent<Loader>();
		// Space pressed ten times at 4.4 s. The test then waits for the plane to be destroyed and
		// expects a nose dive.
		run.Wait(4.4f);
		for (int i = 0; i < 10; i++) run.Run("key:Space");
		while (!c.planeDestroyed) run.Frames(1);
		Assert.True(c.noseDive);
		float crash = Host.Clock, retry = 0;
		// c turns false once the reload destroys this Control. The loop stops on that or on a
		// scene change, and records the highest alpha the retry text reaches.
		while (Application.loadedLevelName == "Level 1" && c) 
		{
			run.Frames(1);
			retry = System.Math.Max(retry, loader.retrying.renderer.material.color.a);
		}
		// After the reload, every child of the loader's dDestroy object is inactive.
		foreach (Transform pooled in loader.dDestroy.transform) Assert.False(pooled.gameObject.activeSelf, pooled.name);
		while (!Play.Control.canClick) run.Frames(1);
		// Two loads of Level 1 appear in the log: the first entry into the level and the reload.
		// The reload comes 3.5 to 5.5 s after the crash.
		Assert.Equal(2, run.Lines.Count(l => l.EndsWith(" scene Level 1")));
		Assert.InRange(Host.Clock - crash, 3.5f, 5.5f);
		Assert.True(retry > 0.3f);
		Assert.False(loader.dDestroy.reloading);
	}

	[Theory]
	[InlineData(0, "Level 1", 1)]
	[InlineData(1, "Level 1", 2)]
	[InlineData(2, "Main Menu", 1)]
	public void ThePauseMenuContinuesRetriesOrQuits(int choice, string scene, int levelLoads)
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// Escape pauses the game. The plane's x then stays fixed for a second, with timeScale at
		// 0.
		run.Run("key:Escape", "wait:0.5");
		float x = c._plane.transform.position.x;
		run.Wait(1);
		Assert.True(c.isPaused);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(x, c._plane.transform.position.x);
		// Choice 0 stays on the first option, and each RightArrow moves one option further. Space
		// then picks it: 0 continues, 1 reloads Level 1, 2 goes to the Main Menu.
		for (int i = 0; i < choice; i++) run.Run("key:RightArrow", "wait:0.1");
		run.Run("key:Space", "wait:3");
		// timeScale is restored to 1 whatever the choice.
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(scene, Application.loadedLevelName);
		Assert.Equal(levelLoads, run.Lines.Count(l => l.EndsWith(" scene Level 1")));
		if (choice == 0) Assert.True(c._plane.transform.position.x > x + 1);
	}

	[Fact]
	public void EscapeAgainResumesThePause()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// A second Escape resumes the game. The audio listener is back at 1, and the plane moves
		// 0.5 in a second.
		run.Run("key:Escape", "wait:2", "key:Escape", "wait:1");
		Assert.False(c.isPaused);
		Assert.Equal(1, AudioListener.volume);
		float x = c._plane.transform.position.x;
		run.Wait(1);
		Assert.Equal(x + 0.5f, c._plane.transform.position.x, 1);
		// Escape three times, the last two 0.05 s apart. The game ends up paused, with the pause
		// object at x 0.65.
		run.Run("key:Escape", "wait:1", "key:Escape", "wait:0.05", "key:Escape", "wait:1");
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(0.65f, c.pausePlayReset.transform.position.x);
	}
}
