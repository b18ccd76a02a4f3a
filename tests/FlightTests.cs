using UnityEngine;
using Xunit;

public class FlightTests
{
	/// <summary>At each wrap the plane moves a lane lower only when within 0.1 of its lane.</summary>
	[Theory]
	[InlineData(0.05f, 3)]
	[InlineData(0.15f, 2)]
	[InlineData(-0.15f, 2)]
	public void AWrapChangesLaneOnlyNearTheLane(float offset, int lane)
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		Transform plane = c._plane.transform;
		while (c.startLev != 2) run.Frames(1);
		run.Wait(1);
		plane.position += new Vector3(0, offset, 0);
		float x = plane.position.x;
		while (plane.position.x >= x) x = Step(run, plane);
		Assert.Equal(lane, c.startLev);
		Assert.Equal(lane == 2 ? c.lev2.position.y : c.lev3.position.y, plane.position.y, 2);
	}

	static float Step(Runner run, Transform plane)
	{
		float x = plane.position.x;
		run.Frames(1);
		return x;
	}

	/// <summary>FailLand looks again after 2 s: weapons picked up meanwhile keep the plane flying.</summary>
	[Fact]
	public void ARefillWithinTwoSecondsCancelsTheForcedLanding()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		c.bombsLeft = 0;
		run.Wait(1);
		c.bombsLeft = 3;
		run.Wait(3);
		Assert.False(c.autoLand);
		c.bombsLeft = 0;
		run.Wait(2.1f);
		Assert.True(c.autoLand);
	}
}
