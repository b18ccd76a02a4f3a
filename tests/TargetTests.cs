/*
 * Checks what happens when each kind of target is bombed or touched: towers, flak, tank, zeppelin,
 * air mine, pigeons, crates, bridge, oil drum and crater tiles. The checks cover scores,
 * collateral, popups, pool spawns and animation clips. Hits go through scripted bomb drops or
 * direct calls. The results are read from Control's counters and from log lines matched with
 * Count.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TargetTests
{
	static int Count(Runner run, string end) => run.Lines.Count(l => l.EndsWith(end));

	[Fact]
	public void ATowerSinksAStepAHitAndAtTheBottomGoesWithAThousand()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		Towers tower = Host.Find("tower -1.2").GetComponent<Towers>();
		run.Run("wait:1.85", "key:Space", "wait:1.2");
		// One hit lowers the tower one step of 0.24, from -0.66 to -0.90.
		Assert.Equal(-0.66f - 0.24f, tower.transform.position.y, 2);
		run.Wait(1.8f);
		Assert.True(tower.gameObject.activeSelf);
		Assert.Equal(2, c.totalTowers);
		int supports = LayerMask.NameToLayer("Tower Supports");
		// While the tower stands, its roof is not on the Tower Supports layer.
		Assert.NotEqual(supports, tower.roof.gameObject.layer);
		// A second hit at the bottom removes the tower. Its roof moves onto the Tower Supports
		// layer, the tower count drops to 1, and one +1000 popup shows.
		run.Run("wait:3.9", "key:Space", "wait:3");
		Assert.False(tower.gameObject.activeSelf);
		Assert.Equal(supports, tower.roof.gameObject.layer);
		Assert.Equal(1, c.totalTowers);
		Assert.Equal(1, Count(run, "text scorePlus(Clone): +1000"));
		// Two hits at 500 each plus the 1000 for the fall make 2000.
		Assert.Equal(2 * 500 + 1000, c.enemiesScore);
	}

	/// <summary>Two bombs in one drop: the second hit waits while the first plays out.</summary>
	[Fact]
	public void TowerHitsAreQueuedAndPlayedOutOneByOne()
	{
		Runner run = Play.Level1();
		Towers tower = Host.Find("tower -1.2").GetComponent<Towers>();
		// Two bombs in one drop.
		run.Run("wait:1.65", "key:Space", "key:Space");
		while (tower.hit == 0) run.Frames(1);
		run.Wait(0.05f);
		// 0.05 s later only one hit is being played and the roof is still above -0.78, so the
		// second hit waits.
		Assert.Equal(1, tower.hit);
		Assert.True(tower.roof.position.y > -0.88f + 0.1f);
		// Two seconds later both hits have played out and the tower is gone.
		run.Wait(2);
		Assert.Equal(0, tower.hit);
		Assert.False(tower.gameObject.activeSelf);
	}

	[Fact]
	public void TheFlakBeepsFiresAndItsShotDownsThePlaneAndABombBlowsItUp()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		Flak flak = Host.Find("flak").GetComponent<Flak>();
		run.Wait(7);
		// At 7 s the flak base plays FlakBaseStill and its gun plays Flak, and at least two shots
		// have spawned.
		Assert.Equal("FlakBaseStill", flak.GetComponent<tk2dSpriteAnimator>().clip);
		Assert.Equal("Flak", flak.flakAnim.clip);
		int shots = Count(run, "spawn FlakPool flakBullet");
		Assert.True(shots >= 2);
		while (Count(run, "spawn FlakPool flakBullet") == shots) run.Frames(1);
		Transform bullet = Object.FindObjectsOfType(typeof(Despawn)).Cast<Despawn>().First(d => d.tag == "21a").transform;
		// Moving the plane onto the bullet destroys the plane within 0.2 s.
		c._plane.transform.position = bullet.position;
		run.Wait(0.2f);
		Assert.True(c.planeDestroyed);

		run = Play.Level1();
		flak = Host.Find("flak").GetComponent<Flak>();
		// A bomb at 0.1 s blows the flak, and exactly one dirt effect spawns.
		run.Run("wait:0.1", "key:Space", "wait:2");
		Assert.False(flak.gameObject.activeSelf);
		Assert.Equal(1, Count(run, "spawn FlakPool dirt"));
	}

	[Fact]
	public void TheTankFiresAsThePlaneLandsBurnsAfterOneHitAndGoesAfterTwo()
	{
		Runner run = Play.Level1();
		Tank tank = Host.Find("tank").GetComponent<Tank>();
		while (!Play.Control._plane.GetComponent<Airplane>().landing) run.Frames(1);
		// The muzzle has no clip until the plane starts landing, and plays Muzzle within 0.5 s
		// after.
		Assert.Null(tank.muzzle.clip);
		run.Wait(0.5f);
		Assert.Equal("Muzzle", tank.muzzle.clip);

		run = Play.Level1();
		tank = Host.Find("tank").GetComponent<Tank>();
		// One bomb sets the tank burning but leaves it standing. Two bombs remove it.
		run.Run("wait:7", "key:Space", "wait:2");
		Assert.Equal("PlaneFire", tank.flame.clip);
		Assert.True(tank.gameObject.activeSelf);

		run = Play.Level1();
		tank = Host.Find("tank").GetComponent<Tank>();
		run.Run("wait:7", "key:Space", "key:Space", "wait:2");
		Assert.False(tank.gameObject.activeSelf);
	}

	/// <summary>Bombs dropped 6.6 and 7.3 s in meet the zeppelin and the air mine.</summary>
	[Theory]
	[InlineData("zeppelin", 6.6f)]
	[InlineData("airmine", 7.3f)]
	public void TheZeppelinAndTheAirMineBlowUpOnABombAndDestroyThePlaneOnContact(string name, float drop)
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		GameObject target = Host.Find(name);
		float y = target.transform.position.y;
		run.Wait(drop);
		// By the drop time the target's height has changed, so it is moving.
		Assert.NotEqual(y, target.transform.position.y);
		run.Run("key:Space", "wait:2");
		Assert.False(target.activeSelf);
		// The bomb removes it and scores 500.
		Assert.Equal(500, c.enemiesScore);

		run = Play.Level1();
		c = Play.Control;
		// Putting the plane on the target destroys both the plane and the target.
		c._plane.transform.position = Host.Find(name).transform.position;
		run.Wait(0.3f);
		Assert.True(c.planeDestroyed);
		Assert.False(Host.Find(name).activeSelf);
	}

	[Fact]
	public void ABombedPigeonDiesAndIsNotCountedAliveAtTheWinScreen()
	{
		Runner run = Play.Level1();
		GameObject pigeon = Host.Find("pigeon 0.2");
		run.Run("wait:3.9", "key:Space", "wait:1.5");
		Assert.False(pigeon.activeSelf);
		// The bombed pigeon is gone, and its second audio source holds a clip whose name starts
		// with pD.
		Assert.StartsWith("pD", pigeon.GetComponent<Pidgeon>().aud2.clip.name);
		WinScreen w = Play.Win(run);
		Assert.True(Host.Find("pigeon -1.53").activeSelf, "the other pigeon lives");
		// The win total equals airtime plus enemiesScore minus 500.
		Assert.Equal(-500, w.totalScore - Play.Control.airtime - Play.Control.enemiesScore);
	}

	/// <summary>Bombs dropped 3.3, 1 and 3.7 s in meet the crate, the bridge and the oil drum.</summary>
	[Theory]
	[InlineData(3.3f, "+100", 100, 0, 0)]
	[InlineData(1f, "-1000", 0, -500, 1)]
	[InlineData(3.7f, "+200", 200, 0, 0)]
	public void CratesBridgesAndDrumsBreakWithTheirScores(float drop, string popup, int enemies, int collateral, int bridges)
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		Vector3 crate = Host.Find("crate -0.22").transform.position;
		run.Run("wait:" + drop, "key:Space", "wait:2");
		Assert.Contains(run.Lines, l => l.EndsWith("text scorePlus(Clone): " + popup));
		Assert.Equal(enemies, c.enemiesScore);
		Assert.Equal(collateral, c.collateral);
		Assert.Equal(bridges, c.bridgesDestroyed);
		// A broken bridge turns piece 3's collider into a trigger.
		if (bridges == 1) Assert.True(Host.Find("bridge piece 3").GetComponent<BoxCollider>().isTrigger);
		// The drum's blast throws the crate more than 0.5 from where it stood.
		if (enemies == 200) Assert.True((Host.Find("crate -0.22").transform.position - crate).magnitude > 0.5f);
	}

	[Fact]
	public void AHeavyExplosionByTheOilDrumBlowsItOntoWhatIsNear()
	{
		Runner run = Play.Level1();
		Vector3 crate = Host.Find("crate -0.22").transform.position;
		// Spawns an explosion from the GameStuff pool at the oil drum and makes it a heavy one.
		// Within 0.5 s the nearby crate is thrown more than 0.5.
		Transform blast = PoolManager.Pools["GameStuff"].Spawn(Host.Find("explosion1").transform, Host.Find("oil drum").transform.position, Quaternion.identity);
		blast.GetComponent<ExplosionSound>().BigMommaExplosion();
		run.Wait(0.5f);
		Assert.True((Host.Find("crate -0.22").transform.position - crate).magnitude > 0.5f);
	}

	[Fact]
	public void ACraterTileBlowsOnceAndHidesTheEdgeItSharesWithABlownNeighbour()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		Crater two = Host.Find("tile 2").GetComponent<Crater>(), three = Host.Find("tile 3").GetComponent<Crater>();
		// Blows tile 2 directly. Its right edge piece shows.
		two.StartCoroutine(two.Blow());
		run.Wait(0.5f);
		Assert.True(two.rDesPieceRender.enabled);
		// A bomb then blows tile 3. The edge the two tiles share is hidden on both: tile 3's left
		// and tile 2's right. Tile 3's right edge shows, and its collider turns off.
		run.Run("wait:1.6", "key:Space", "wait:2");
		Assert.True(three.blown);
		Assert.False(three.GetComponent<Collider>().enabled);
		Assert.False(three.lDesPieceRender.enabled);
		Assert.False(two.rDesPieceRender.enabled);
		Assert.True(three.rDesPieceRender.enabled);
		// Each tile pays -300, for -600 in all, and collateral reaches -1000.
		Assert.Equal(2, Count(run, "text scorePlus(Clone): -300"));
		Assert.Equal(-600, c.enemiesScore);
		Assert.Equal(-1000, c.collateral);
	}

	/// <summary>Each enemy breaks once, however often it is hit.</summary>
	[Fact]
	public void EachEnemyBreaksOnlyOnce()
	{
		Runner run = Play.Level1();
		Control c = Play.Control;
		// Each break is called twice.
		Host.Find("flak").GetComponent<Flak>().DespawnSelf("4a");
		Host.Find("flak").GetComponent<Flak>().DespawnSelf("4a");
		Crates crate = Host.Find("crate -0.22").GetComponent<Crates>();
		crate.DestroyCrate("4a");
		crate.DestroyCrate("4a");
		Tank tank = Host.Find("tank").GetComponent<Tank>();
		tank.FirstHit(true);
		tank.FirstHit(true);
		Bridge bridge = Host.Find("bridge").GetComponent<Bridge>();
		bridge.Destroy();
		bridge.Destroy();
		run.Wait(1);
		// One dirt spawn, one counted bridge and a score of 100 + 500 mean every second call was
		// ignored.
		Assert.Equal(1, Count(run, "spawn FlakPool dirt"));
		Assert.Equal(100 + 500, c.enemiesScore);
		Assert.Equal(1, c.bridgesDestroyed);
		Assert.Equal("PlaneFire", tank.flame.clip);
		// The tank burns but stays up, so a second FirstHit(true) is not taken as a second hit.
		Assert.True(tank.gameObject.activeSelf);
	}

	/// <summary>The rocks of a blown tile go after 4 s, and so do the same rocks when the next tile reuses them.</summary>
	[Fact]
	public void RocksGoAfterFourSecondsEachTimeTheyAreSpawned()
	{
		Runner run = Play.Level1();
		// Tile 5 is blown after tile 2's rocks are gone, so it can reuse the same rock objects.
		foreach (string name in new[] { "tile 2", "tile 5" })
		{
			Crater tile = Host.Find(name).GetComponent<Crater>();
			tile.StartCoroutine(tile.Blow());
			run.Wait(1);
			// Some rocks are active 1 s after the blow, and none are 4.5 s after it.
			Assert.Contains(Object.FindObjectsOfType(typeof(Plank)).Cast<Plank>(), p => p.gameObject.activeInHierarchy);
			run.Wait(3.5f);
			Assert.DoesNotContain(Object.FindObjectsOfType(typeof(Plank)).Cast<Plank>(), p => p.gameObject.activeInHierarchy);
		}
	}
}
