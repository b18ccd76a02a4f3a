/*
 * Checks the main menu's three choices: Play opens the level selector, Rank can be reached by key
 * or stick, and the quit card closes on Escape but quits on a second Space.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>The start, run until the main menu takes input.</summary>
	internal static Runner Menu()
	{
		var run = new Runner();
		// A new Runner starts at the splash screen; three seconds later the Main Menu is loaded.
		run.Wait(3);
		Assert.Equal("Main Menu", Application.loadedLevelName);
		return run;
	}

	[Fact]
	public void PlayOpensTheLevelSelector()
	{
		Runner run = Menu();
		run.Run("key:Space", "wait:3");
		Assert.Equal("Level Selector", Application.loadedLevelName);
	}

	/// <summary>By the arrow key, or by a stick push from its first reading past 0.</summary>
	[Theory]
	[InlineData("key:RightArrow")]
	[InlineData("axis:LAnalogX:0.3:0.02 axis:LAnalogX:1:0.1")]
	public void RankIsSelectedAndOpensTheRankScreen(string steps)
	{
		Runner run = Menu();
		// Splits the steps on spaces, so one InlineData can hold several steps.
		run.Run(steps.Split(' '));
		// The play sprite switched off shows that Rank is selected.
		Assert.Equal("MainMenu_Play_OFF", Host.Find("playSprite").GetComponent<tk2dSprite>().spriteName);
		run.Run("key:Space", "wait:3");
		Assert.Equal("Rank", Application.loadedLevelName);
	}

	[Fact]
	public void TheQuitCardClosesOnEscapeAndQuitsOnASecondSpace()
	{
		Runner run = Menu();
		// LeftArrow then Space opens the quit card.
		run.Run("key:LeftArrow", "key:Space", "wait:1");
		Assert.True(Host.Find("quitCard(Clone)").activeSelf);
		run.Run("key:Escape", "wait:1");
		Assert.False(Host.Find("quitCard(Clone)").activeSelf);
		Assert.False(run.Quit);
		// Space reopens the quit card and a second Space quits.
		run.Run("key:Space", "wait:1", "key:Space", "wait:2");
		Assert.True(run.Quit);
	}
}
