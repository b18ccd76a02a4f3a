/*
 * Runs from the splash screen to the Main Menu, and checks that the loader object with its
 * dDestroy reference still exists afterwards.
 */
using UnityEngine;
using Xunit;

public class SplashTests
{
	[Fact]
	public void SplashReachesTheMainMenuAndTheLoaderSurvives()
	{
		var run = new Runner();
		GameObject loader = GameObject.FindGameObjectWithTag("13a");
		run.Wait(2);
		Assert.Equal("Splash", Application.loadedLevelName);
		run.Wait(2);
		Assert.Contains(run.Lines, l => l.EndsWith(" scene Main Menu"));
		Assert.Equal("Main Menu", Application.loadedLevelName);
		Assert.True(loader);
		Assert.NotNull(loader.GetComponent<Loader>().dDestroy);
	}
}
