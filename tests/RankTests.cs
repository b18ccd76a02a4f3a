/*
 * Checks the Rank screen for different saved star totals. Each total should give a tier number, a
 * badge and one of that badge's three class marks, and Space returns to the main menu.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RankTests
{
	static Runner Rank(int totalStars)
	{
		Runner run = MenuTests.Menu();
		// The total is set before the Rank screen loads, so the screen reads it there.
		PlayerPrefs.SetInt("TotalStars", totalStars);
		run.Run("key:RightArrow", "key:Space", "wait:3");
		Assert.Equal("Rank", Application.loadedLevelName);
		return run;
	}

	[Fact]
	public void TheRankScreenShowsTheTierAndSpaceGoesToTheMainMenu()
	{
		Runner run = Rank(100);
		run.Wait(7);
		// 100 stars gives tier 3 of 5 and class 2 of the bomberHawk badge.
		Assert.Contains(run.Lines, l => l.EndsWith("text rankNumber: 3/5"));
		Assert.True(Host.Find("bomberHawk").GetComponent<EndScreenBadge>().second.color.a >= 1);
		run.Run("key:Space", "wait:2");
		Assert.Equal("Main Menu", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(0, "babyBomber", 1, 3)]
	[InlineData(30, "babyBomber", 1, 2)]
	[InlineData(31, "babyBomber", 1, 2)]
	[InlineData(49, "babyBomber", 1, 1)]
	[InlineData(50, "airMarshall", 2, 3)]
	[InlineData(80, "airMarshall", 2, 1)]
	[InlineData(81, "airMarshall", 2, 1)]
	[InlineData(95, "bomberHawk", 3, 2)]
	[InlineData(119, "bomberHawk", 3, 1)]
	[InlineData(131, "bomberAce", 4, 2)]
	[InlineData(150, "supremeCom", 5, 3)]
	[InlineData(179, "supremeCom", 5, 2)]
	[InlineData(180, "supremeCom", 5, 1)]
	public void TheBadgeTierAndClassFollowTheStarBounds(int stars, string badge, int tier, int classR)
	{
		Runner run = Rank(stars);
		run.Wait(7);
		// Drops the first five characters of the single rankNumber line before comparing it.
		Assert.Equal($"text rankNumber: {tier}/5", run.Lines.Single(l => l.Contains("rankNumber")).Substring(5));
		EndScreenBadge b = Host.Find(badge).GetComponent<EndScreenBadge>();
		float[] shown = { b.first.color.a, b.second.color.a, b.third.color.a };
		// The class mark matching classR shows at alpha 1. The other two round to 0.
		Assert.Equal(new[] { 1, 2, 3 }.Select(c => c == classR ? 1f : 0f), shown.Select(a => (float)System.Math.Round(a)));
	}
}
