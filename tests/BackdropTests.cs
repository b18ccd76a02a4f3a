/*
 * Plays into Level 1 and checks the scene's moving parts and small helpers: parallax layers and
 * their speed slider, cloud bobbing and the background drift, tap and long-press events, the
 * finger marker, pooled popups and effects returning to their pools on a timer, the music fade-in,
 * and pooled objects kept across a level load. Each test drives a Runner with steps such as
 * "wait:", "key:", "tap:", "finger:" or "slider:". It then reads positions, components or the
 * printed log lines.
 */
using System.Linq;
using ThinksquirrelSoftware.Thinkscroller;
using UnityEngine;
using Xunit;

public class BackdropTests
{
	[Fact]
	public void TheLayersScrollByThemselvesAndWithTheDrifterAndTheSliderSetsTheirSpeed()
	{
		Runner run = Play.Level1();
		Transform sky = Host.Find("sky").transform, drifter = Host.Find("background plane").transform;
		// Measures one second of sky movement against the drifter's movement less 0.05. For
		// example, if the drifter moves 0.15 and the sky moves 0.5, the ratio is 0.5 / (0.15 -
		// 0.05) = 5, which matches a base speed of 5.
		float Step()
		{
			float x = sky.position.x, d = drifter.position.x;
			run.Wait(1);
			return (sky.position.x - x) / (drifter.position.x - d - 0.05f);
		}
		// Compared to two decimals, so small frame-step differences still pass.
		Assert.Equal(1, Step(), 2);
		run.Run("slider:5");
		Assert.Equal(5, Parallax.instance.GetBaseSpeed());
		Assert.Equal(5, Step(), 2);
		// A slider value of 40 leaves the base speed at 10, so the slider's effect stops at 10.
		run.Run("slider:40");
		Assert.Equal(10, Parallax.instance.GetBaseSpeed());
	}

	[Fact]
	public void CloudsBobAndTheBackgroundPlaneDriftsRight()
	{
		Runner run = Play.Level1();
		Transform cloud = Host.Find("cloud 1").transform, drifter = Host.Find("background plane").transform;
		float x = drifter.position.x;
		// Takes eight height samples 0.5 s apart, four seconds in all. The drifter's start x was
		// read before this, so the drift check below covers the same four seconds.
		float[] heights = Enumerable.Range(0, 8).Select(i => { run.Wait(0.5f); return cloud.position.y; }).ToArray();
		// The heights must spread by more than 0.005, so a cloud that stays still fails.
		Assert.True(heights.Max() - heights.Min() > 0.005f);
		// Consecutive differences must include a rise here and a fall on the next line, so a cloud
		// that only climbs or only sinks fails.
		Assert.Contains(heights.Zip(heights.Skip(1), (a, b) => b - a), d => d > 0);
		Assert.Contains(heights.Zip(heights.Skip(1), (a, b) => b - a), d => d < 0);
		// Over the four seconds the drifter must move right by 0.4 to 1.2.
		Assert.InRange(drifter.position.x - x, 0.4f, 1.2f);
	}
}

public class TouchTests
{
	[Fact]
	public void ATapAndALongPressRaiseTheirEventsAndMessages()
	{
		Runner run = Play.Level1();
		GameObject store = Host.Find("storeButton");
		TBComponent tapped = null, pressed = null;
		store.GetComponent<TBTap>().OnTap += t => tapped = t;
		store.GetComponent<TBLongPress>().OnLongPress += t => pressed = t;
		// The tap and the long press both land on the store button, one after the other.
		run.Run("tap:storeButton", "longpress:storeButton");
		// Each event passes the component that raised it, so the handler receives that exact
		// instance.
		Assert.Same(store.GetComponent<TBTap>(), tapped);
		Assert.Same(store.GetComponent<TBLongPress>(), pressed);
		// The tap at screen position (640, 360) is the one the test expects to see reported.
		Assert.Equal(new Vector2(640, 360), tapped.FingerPos);
		// Both gestures also send a purchase message, so two purchase lines are printed.
		Assert.Equal(2, run.Lines.Count(l => l.Contains("purchasing product")));
	}

	[Fact]
	public void AFingerDownMovesTheMarkerUnderItOnItsOwnDepth()
	{
		Runner run = Play.Level1();
		// Holds a finger at screen (960, 540).
		run.Run("finger:960:540");
		Transform marker = Host.Find("finger marker").transform;
		// The marker should sit under that point at x 0.9156, y 0.515, and keep z at -1 whatever
		// the finger.
		Assert.Equal(0.9156f, marker.position.x, 3);
		Assert.Equal(0.515f, marker.position.y, 3);
		Assert.Equal(-1, marker.position.z, 3);
	}
}

public class EffectTests
{
	[Fact]
	public void PopupsRiseAndGoAfterFourSecondsAndSmokeAfterAboutFourAndAQuarter()
	{
		Runner run = Play.Level1();
		// A bomb dropped at 1.85 s reaches a target that pays a score popup.
		run.Run("wait:1.85", "key:Space");
		while (!run.Lines.Any(l => l.EndsWith("spawn GameStuff scorePlus"))) run.Frames(1);
		Transform popup = Host.Find("scorePlus(Clone)").transform, puff = Host.Find("smokePuff(Clone)").transform;
		float y = popup.position.y;
		// At 3.9 s the popup is still up and has risen more than 0.3. By 4.1 s it is gone, while
		// the smoke puff is still visible but has faded below alpha 0.6. By 4.4 s the puff is gone
		// too.
		run.Wait(3.9f);
		Assert.True(popup.gameObject.activeSelf);
		Assert.True(popup.position.y > y + 0.3f);
		run.Wait(0.2f);
		Assert.False(popup.gameObject.activeSelf);
		Assert.True(puff.gameObject.activeSelf);
		Assert.True(puff.GetComponent<tk2dSprite>().color.a < 0.6f);
		run.Wait(0.3f);
		Assert.False(puff.gameObject.activeSelf);
		// A despawned popup is parented back under its pool's transform, not left where it flew.
		Assert.Same(PoolManager.Pools["GameStuff"].transform, popup.parent);
	}

	[Fact]
	public void TimedEffectsGoBackToTheirPools()
	{
		Runner run = Play.Level1();
		// A bomb dropped at 0.1 s blows the flak, which spawns dirt and spray from the FlakPool.
		run.Run("wait:0.1", "key:Space");
		while (!run.Lines.Any(l => l.EndsWith("spawn FlakPool dirt"))) run.Frames(1);
		Transform dirt = Host.Find("dirt(Clone)").transform;
		Transform spray = Host.Find("flakSpray(Clone)").transform;
		// Both effects are still live at 0.9 s and gone by 1.1 s, each back under the FlakPool
		// transform.
		run.Wait(0.9f);
		Assert.True(dirt.gameObject.activeSelf);
		Assert.True(spray.gameObject.activeSelf);
		run.Wait(0.2f);
		Assert.False(dirt.gameObject.activeSelf);
		Assert.Same(PoolManager.Pools["FlakPool"].transform, dirt.parent);
		Assert.False(spray.gameObject.activeSelf);
		Assert.Same(PoolManager.Pools["FlakPool"].transform, spray.parent);
	}

	[Theory]
	[InlineData(false, 1f)]
	[InlineData(true, 0.8f)]
	public void TheMusicFadesInToItsCap(bool desert, float cap)
	{
		// Level 1 should fade to full volume, and the desert Level 2 to 0.8. The level setup waits
		// three seconds, which is enough time to reach the cap.
		Runner run = desert ? Play.Level2() : Play.Level1();
		AudioSource music = Host.Find("pausePlayReset").GetComponent<AudioSource>();
		// The desert flag on FadeIn must match the level that was loaded.
		Assert.Equal(desert, music.GetComponent<FadeIn>()._isDesert);
		Assert.Equal(cap, music.volume, 2);
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void SmallHelpersTintRenameMoveAndParent()
	{
		Runner run = Play.Level1();
		// The helper scripts have already run by the time the level is ready: the store label is
		// tinted, an object is renamed, the ground shade is moved and scaled, and the score shadow
		// is parented.
		Assert.Equal(0.725f, Host.Find("store label").GetComponent<TextMesh>().renderer.material.color.g);
		Assert.NotNull(Host.Find("Level 1 title"));
		Transform shade = Host.Find("ground shade").transform;
		Assert.Equal(-4, shade.position.z);
		Assert.Equal(8, shade.localScale.z);
		Transform shadow = Host.Find("score shadow").transform;
		Assert.Same(Host.Find("bombScore").transform, shadow.parent);
		// After the shadow is detached, its parent is set back within two frames, so the parenting
		// is enforced each frame and not only at start.
		shadow.parent = null;
		run.Frames(2);
		Assert.Same(Host.Find("bombScore").transform, shadow.parent);
	}

	[Fact]
	public void PooledObjectsLiveOnAcrossALoadUnderDontDestroy()
	{
		Runner run = Play.Level1();
		Play.Win(run);
		GameObject win = Host.Find("winScreen(Clone)");
		// Space on the win screen loads Level 2 three seconds later.
		run.Run("key:Space", "wait:3");
		Assert.Equal("Level 2", Application.loadedLevelName);
		// Unity's bool conversion on a GameObject is true only while it is not destroyed. So the
		// win screen survives the load: it is inactive and sits under the object tagged 23a.
		Assert.True(win);
		Assert.False(win.activeSelf);
		Assert.Same(GameObject.FindGameObjectWithTag("23a").transform, win.transform.parent);
	}
}
