// What "Level 1" holds beyond the plane, ground and towers: pickups and a boost pad, the targets
// and enemies, the heavy strikes and the store, and the scrolling backdrop. Below lane 4 the
// ground from x -1.9 to 0.3 is clear of the plane's flight and landing, so it holds, left to
// right: the flak, the bridge with a pigeon above, tower 1, bare ground, tower 2, a crate, the oil
// drum and a second pigeon. Over the strip's far end hang the zeppelin and the air mine, and the
// tank sits dug into its end, low enough that the plane rolls over it and its shots pass below.
using System.Collections.Generic;
using ThinksquirrelSoftware.Thinkscroller;
using UnityEngine;

static partial class Scenes
{
	static void Level1(Kit kit, Control control)
	{
		// parachutes: 1 gives 3 bombs, 2 a heavy bomb, 3 three missiles
		for (int kind = 1; kind <= 3; kind++)
		{
			GameObject chute = Art.Obj("pickup " + kind, null, -1.3f + 0.7f * kind, 1.9f + 0.1f * kind, 0, "11a");
			chute.Box<BoxCollider>(0.15f, 0.2f, true);
			int k = kind;
			chute.Add<Pickup>(p =>
			{
				p.whichPickup = k;
				p.val = k == 2 ? 1 : 3;
				p.stars = kit.stars;
				p.glow = kit.stars;
			});
		}
		GameObject pad = Art.Obj("boost pad", null, 0.5f, 0.35f, 0, "11a");
		pad.Box<BoxCollider>(0.1f, 0.2f, true);
		pad.Add<Boost>().dir = 1;

		// enemies and targets
		GameObject bullet = Art.Prefab("flakBullet", "21a");
		bullet.Box<BoxCollider>(0.1f, 0.1f, true);
		bullet.Add<Despawn>(d => d.yieldTime = 0.3f);
		GameObject flak = Art.Obj("flak", null, -1.75f, -0.8f, 0, "22a");
		flak.Box<BoxCollider>(0.2f, 0.2f, true);
		flak.Add<AudioSource>();
		flak.Add<AudioSource>();
		flak.Add<tk2dSprite>();
		flak.Add<tk2dSpriteAnimator>();
		GameObject barrel = Art.Obj("barrel", flak.transform, 0, 0.05f);
		// the flak's own spray goes back to FlakPool after its yieldTime of 1 s
		GameObject spray = Art.Prefab("flakSpray");
		spray.Add<ParticleSystem>();
		spray.Add<FlakPoolDespawn>();
		flak.Add<Flak>(f =>
		{
			f.ex1 = kit.exp1;
			f.ex2 = kit.exp2;
			f.flakBullet = bullet;
			f.dirtExplosion = kit.dirt;
			f.towerSpray = spray;
			f.cPar = barrel;
			f.c = Art.Obj("c", barrel.transform, 0.03f);
			f.c2 = Art.Obj("c2", barrel.transform, -0.03f);
			f.bang1 = Art.Obj("bang1", barrel.transform, -0.03f, -0.4f).transform;
			f.bang2 = Art.Obj("bang2", barrel.transform, 0.03f, -0.4f).transform;
			f.ready = Art.Clip("ready", 0.4f);
		});

		foreach (float x in new[] { -1.53f, 0.2f })
		{
			GameObject pigeon = Art.Obj("pigeon " + x, null, x, x < 0 ? -0.5f : -0.75f, 0, "18a");
			pigeon.Add<AudioSource>();
			pigeon.Add<AudioSource>();
			pigeon.Box<CapsuleCollider>(0.2f, 0.3f);
			pigeon.Add<Rigidbody>().useGravity = false;
			pigeon.Add<Pidgeon>(p => { });
			// a hit bursts the pigeon, and the blast sends the pigeons near it off (36a)
			pigeon.Add<AddExplosionForce>(a =>
			{
				a.collision1 = true;
				a.autoStart = false;
				a.waste = true;
				a.hitTag = "18a";
				a.change = true;
				a.exp1 = kit.exp1;
				a.exp2 = kit.exp2;
			});
		}

		GameObject bridge = Art.Obj("bridge", null, -1.45f, -0.85f, 0, "26a");
		bridge.Add<Bridge>(b => b.scorePlus = kit.scorePlus);
		for (int i = -1; i <= 1; i++)
		{
			GameObject piece = Art.Obj("bridge piece " + (i + 2), bridge.transform, 0.1f * i, 0, 0, "26a");
			piece.Add<Rigidbody>().isKinematic = true;
			piece.Box<BoxCollider>(0.1f, 0.05f);
			piece.Add<BridgeParts>();
		}
		GameObject zeppelin = Art.Obj("zeppelin", null, 1.25f, -0.55f, 0, "27a");
		zeppelin.Box<BoxCollider>(0.2f, 0.1f, true);
		zeppelin.Add<Zeppelin>(z =>
		{
			z.exp1 = kit.exp1;
			z.exp2 = kit.exp2;
			z.speed = 0.003f;
		});

		foreach (float x in new[] { -0.22f, 1.95f })
		{
			GameObject crate = Art.Obj("crate " + x, null, x, -0.85f, 0, "16a");
			crate.Add<Rigidbody>();
			crate.Box<BoxCollider>(0.1f, 0.1f);
			crate.Add<AudioSource>();
			crate.Add<Crates>(c =>
			{
				c.towerSpray = kit.towerSpray;
				c.scorePlus = kit.scorePlus;
			});
		}

		GameObject drum = Art.Obj("oil drum", null, -0.08f, -0.85f, 0, "20a");
		drum.Box<BoxCollider>(0.08f, 0.1f, true);
		Art.Sprite("drum flame", drum.transform).gameObject.Add<tk2dSpriteAnimator>();
		drum.Add<AddExplosionForce>(a =>
		{
			a.collision1 = true;
			a.isOilDrum = true;
			a.waste = true;
			a.autoStart = false;
			a.hitTag = "16a";
			a.exp1 = kit.exp1;
			a.exp2 = kit.exp2;
			a.scorePlus = kit.scorePlus;
		});

		GameObject tank = Art.Obj("tank", null, 1.65f, -0.96f, 0, "24a");
		tank.Box<BoxCollider>(0.15f, 0.1f, true);
		tank.Add<AudioSource>();
		tank.Add<tk2dSprite>();
		tank.Add<tk2dSpriteAnimator>();
		GameObject tankFlame = Art.Sprite("tank flame", tank.transform).gameObject;
		tankFlame.Add<AudioSource>();
		tank.Add<Tank>(t =>
		{
			t.exp1 = t.ex = kit.exp1;
			t.exp2 = kit.exp2;
			t.dirtExp = kit.dirt;
			t.towerSpray = kit.towerSpray;
			t.scorePlus = kit.scorePlus;
			t.bullet = kit.towerSpray;
			t.flame = tankFlame.Add<tk2dSpriteAnimator>();
		});

		GameObject mine = Art.Obj("airmine", null, 1.6f, -0.45f, 0, "19a");
		mine.Box<BoxCollider>(0.1f, 0.1f, true);
		mine.Add<Airmine>(a =>
		{
			a.exp1 = kit.exp1;
			a.exp2 = kit.exp2;
		});

		// heavy strikes and the store
		GameObject hud = Host.Find("HUD");
		// a strike: falls only as a lobbed sheep; its whistle carries the sound and smoke trail
		(GameObject, GameObject) Strike(string name, bool lobbed)
		{
			GameObject go = Art.Prefab(name);
			go.layer = Weapons;
			go.Add<MeshRenderer>();
			go.Add<tk2dSprite>();
			go.Box<BoxCollider>(0.1f, 0.1f, true);
			go.Add<Rigidbody>().useGravity = lobbed;
			go.Add<AudioSource>();
			GameObject whistle = Art.Obj("whistle", go.transform);
			whistle.Add<ParticleSystem>();
			whistle.Add<AudioSource>();
			return (go, whistle);
		}
		Transform Sheep(string name)
		{
			var (go, whistle) = Strike(name, true);
			return go.Add<SheepBarrage>(s =>
			{
				s.exp1 = kit.exp1.transform;
				s.exp2 = kit.exp2.transform;
				s._smoke = whistle.GetComponent<ParticleSystem>();
			}).transform;
		}
		var (sky, skyWhistle) = Strike("skyfire", false);
		sky.Add<Skyfire>(s =>
		{
			s.exp1 = kit.exp1.transform;
			s.exp2 = kit.exp2.transform;
			s.whistleSource = skyWhistle.GetComponent<AudioSource>();
		});
		var (thunder, thunderWhistle) = Strike("thunderbuster", false);
		thunder.Add<Thunderbuster>(s =>
		{
			s.exp1 = kit.exp1.transform;
			s.exp2 = kit.exp2.transform;
			s.whistleSource = thunderWhistle.GetComponent<AudioSource>();
		});
		GameObject strikes = Art.Obj("HeavyBombController", hud.transform, 1.2f, 0.9f);
		strikes.Add<AudioSource>();
		control.hScript = strikes.Add<HeavyBombController>(h =>
		{
			h._skyfire = sky.transform;
			h._thunderbuster = thunder.transform;
			h._sheepBarrage1 = Sheep("sheep 1");
			h._sheepBarrage2 = Sheep("sheep 2");
			h._sheepBarrage3 = Sheep("sheep 3");
			h._skyfireIcon = Art.Sprite("skyfire icon", strikes.transform).gameObject;
			h._thunderbusterIcon = Art.Sprite("thunderbuster icon", strikes.transform).gameObject;
			h._sheepIcon = Art.Sprite("sheep icon", strikes.transform).gameObject;
			h._getMoreIcon = Art.Sprite("get more icon", strikes.transform).gameObject;
			h._targets = new List<GameObject>();
			h._skyfireChatter = Art.Clip("skyfire chatter", 1);
			h._thunderChatter = Art.Clip("thunder chatter", 1);
			h._artilleryChatter = Art.Clip("artillery chatter", 1);
		});
		GameObject store = Art.Sprite("storeButton", hud.transform, 1.5f, 0.9f).gameObject;
		store.Add<Barracks>();
		store.Add<TBTap>().message = new TBComponent.Message("Purchase");
		store.Add<TBLongPress>().message = new TBComponent.Message("Purchase");
		Art.Text("store label", store.transform, 0, -0.1f).gameObject.Add<TextColor>().c = new Color(1, 0.725f, 0.09f, 1);

		// the scrolling backdrop, clouds, a drifting plane, and the touch demo
		GameObject backdrop = Art.Obj("Parallax", null, 0, 0, 5);
		backdrop.Add<Parallax>();
		backdrop.Add<ConstantScroll>().scrollVector = new Vector2(-0.05f, 0);
		backdrop.Add<ScrollSpeedSlider>();
		foreach (string layer in new[] { "sky", "hills", "trees" }) Art.Sprite(layer, backdrop.transform);
		for (int i = 0; i < 2; i++) Art.Sprite("cloud " + (i + 1), null, -1 + 1.5f * i, 0.85f, 4).gameObject.Add<CloudMovement>();
		GameObject drifter = Art.Sprite("background plane", null, -1.8f, 0.95f, 4).gameObject;
		drifter.Add<AutoPlane>();
		drifter.Add<ScrollWithTransform>();
		Art.Sprite("finger marker", null, 0, 0, -1).gameObject.Add<MoveToFinger>();
		Art.Obj("ground shade", null, 0, -0.95f, 1).Add<EditPos>().changeZ = true;
		Art.Obj("level title").Add<Rename>().newName = "Level 1 title";
		Art.Obj("score shadow").Add<Parent>().parentGO = Host.Find("bombScore");
	}
}
