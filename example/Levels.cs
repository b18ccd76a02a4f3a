// "Level 1" and "Level 2": the plane and the level's Control with their lanes, ground, strip,
// towers, HUD, pause and win menus, and the prefabs they spawn. Lanes lie at y 0.65, 0.35, 0.05
// and -0.25; the ground's top is at y -0.9, tiles from x -1.9 to 0, the strip from 0 to 1.9.
using UnityEngine;

static partial class Scenes
{
	/// <summary>
	/// Layer numbers used by Layers below and assigned by Piece, Weapon, the plane and the heavy
	/// strikes. Layer 11 is registered as "Tower Supports" without a constant.
	/// </summary>
	public const int Weapons = 8, Plane = 9, Debris = 10;

	static void Layers()
	{
		// Registers each name before anything sets a layer. Scenes.Register calls this first,
		// ahead of every scene builder.
		Host.RegisterLayer("Weapons", Weapons);
		Host.RegisterLayer("Plane", Plane);
		Host.RegisterLayer("Debris", Debris);
		Host.RegisterLayer("Tower Supports", 11);
		// Turns off collisions between weapons and the plane, between weapons, between weapons and
		// debris, and between the plane and debris. Any layer pair not listed here is left as it
		// was.
		Physics.IgnoreLayerCollision(Weapons, Plane);
		Physics.IgnoreLayerCollision(Weapons, Weapons);
		Physics.IgnoreLayerCollision(Weapons, Debris);
		Physics.IgnoreLayerCollision(Plane, Debris);
	}

	/// <summary>A timed effect: particles that go back to their pool after some seconds.</summary>
	static GameObject Fx(string name, float seconds = 1, bool gameStuff = true)
	{
		// Art.Prefab leaves the object inactive, so the effect exists only as a template until a
		// pool copies it.
		GameObject go = Art.Prefab(name);
		go.Add<ParticleSystem>();
		// Because this Add takes a setup, Art.Fill runs after it and fills Despawn's empty public
		// fields. gameStuff is false only for the "dirt" and "missileDirt" effects.
		go.Add<Despawn>(d =>
		{
			d.yieldTime = seconds;
			d.particle = true;
			d.gameStuff = gameStuff;
		});
		return go;
	}

	/// <summary>An explosion: its sprite and its sound.</summary>
	static GameObject Explosion(string name)
	{
		GameObject go = Art.Prefab(name);
		go.Add<MeshRenderer>();
		go.Add<tk2dSprite>();
		go.Add<tk2dSpriteAnimator>();
		// The AudioSource is added inside the setup, before Fill runs. Fill therefore finds aud
		// already set and adds no placeholder child, so aud is the prefab's own source.
		go.Add<ExplosionSound>(e => e.aud = go.Add<AudioSource>());
		go.Add<Despawn>(d => d.yieldTime = 1);
		return go;
	}

	/// <summary>A flying piece: it spins, falls and goes back to GameStuff after 4 s.</summary>
	static GameObject Piece(string name, float xFire = 0)
	{
		GameObject go = Art.Prefab(name);
		// The Debris layer makes pieces pass through weapons and the plane, as set in Layers.
		go.layer = Debris;
		go.Add<tk2dSprite>();
		go.Add<Rigidbody>();
		go.Add<Plank>();
		// An xFire of 0 means no DirtExplosionFire is added. Kit's plank gets 0.5 and its rock
		// gets none.
		if (xFire != 0) go.Add<DirtExplosionFire>(d => d.xFire = xFire);
		return go;
	}

	static GameObject Popup()
	{
		// Kit builds this once per level. Bombs, the missile, towers, craters, Control and the win
		// screen all share it as their score popup.
		GameObject go = Art.Prefab("scorePlus");
		go.Add<MeshRenderer>();
		go.Add<TextMesh>();
		go.Add<ScoreText>(s =>
		{
			s.fadeSpeed = 1;
			s.upSpeed = 0.1f;
		});
		return go;
	}

	/// <summary>
	/// An inactive prefab with one "card" sprite child. It is used for both tutorial cards and for
	/// the controller card.
	/// </summary>
	static GameObject Card(string name)
	{
		GameObject go = Art.Prefab(name);
		Art.Sprite("card", go.transform);
		return go;
	}

	/// <summary>
	/// Each level load makes one Kit. Its field initializers build each shared prefab once, and
	/// every weapon, tower and crater in that level points at these same prefabs.
	/// </summary>
	class Kit
	{
		public GameObject exp1 = Explosion("explosion1"), exp2 = Explosion("explosion2"), crack = Art.Prefab("crack"),
			scorePlus = Popup(), towerSpray = Fx("towerSpray"), dirt = Fx("dirt", 1, false), stars = Fx("stars"),
			plank = Piece("plank", 0.5f), rock = Piece("rock");

		public Kit()
		{
			// Field initializers run before the constructor body, so crack already exists here as
			// a bare prefab when its sprite and 3 s Despawn are added.
			crack.Add<tk2dSprite>();
			crack.Add<Despawn>(d => d.yieldTime = 3);
		}
	}

	/// <summary>
	/// Scenes.Register binds "Level 1" to this parameterless overload. The Level1(Kit, Control)
	/// overload is called from Level with the extras.
	/// </summary>
	static void Level1() => Level(false);

	static void Level2() => Level(true);

	/// <summary>
	/// Builds in this order: kit and cameras, plane, Control object, HUD, weapon prefabs, win
	/// screen, lanes, Control, ground, strip, towers, Level 1 extras, pools, tutorial zone. When
	/// last is true you get one tower, no extras, the desert fade, an immediate tutorial and the
	/// rating check.
	/// </summary>
	static void Level(bool last)
	{
		var kit = new Kit();
		Art.Camera(0, 0, -20);
		// A second camera 0.064 to the right of the main one, handed to Control as sc.
		Camera score = Art.Obj("Score Camera", null, 0.064f, 0, -20).Add<Camera>();

		// the plane
		GameObject plane = Art.Obj("Plane", null, -3.5f, 0.75f, -0.3f, "1a");
		plane.layer = Plane;
		Rigidbody body = plane.Add<Rigidbody>();
		body.useGravity = false;
		// With no gravity and frozen Z, the plane stays at z -0.3. It starts at x -3.5, left of
		// the ground's start at -1.9.
		body.constraints = RigidbodyConstraints.FreezePositionZ;
		plane.Box<BoxCollider>(0.25f, 0.1f);
		plane.Add<AudioSource>();
		// An inactive prefab. Its three Debris-layer children sit at x -0.1, 0 and 0.1 (0.1 × i −
		// 0.1).
		GameObject parts = Art.Prefab("planeParts", "pp");
		parts.Add<PlaneParts>();
		parts.Add<AddExplosionForce>(a =>
		{
			a.isPlane = true;
			a.hitTag = "15a";
		});
		for (int i = 0; i < 3; i++)
		{
			GameObject part = Art.Obj("part " + i, parts.transform, 0.1f * i - 0.1f, 0, 0, "15a");
			part.layer = Debris;
			part.Add<Rigidbody>();
			part.Box<BoxCollider>(0.05f, 0.05f, true);
		}
		plane.Add<Airplane>(a =>
		{
			a.exp1 = kit.exp1;
			a.exp2 = kit.exp2;
			a.brownDirt = Fx("brownDirt");
			a.blackDirt = Fx("blackDirt");
			// All four crack fields share the one Kit.crack prefab. brownDirt and blackDirt are
			// new effects made just for the plane.
			a.crack1 = a.crack2 = a.crack3 = a.crack4 = kit.crack;
			a.planeParts = parts;
			a.towerSpray = kit.towerSpray;
		});

		// the level's Control: the ground under the strip, a trigger the plane crashes into
		GameObject ground = Art.Obj("Control", null, 0.95f, -1.4f, 0, "10a");
		// The centre is (0.95, -1.4) and the box is 1.9 × 0.4, so the trigger covers x 0 to 1.9
		// and y -1.6 to -1.2, just under the strip's box (y -1.1 to -0.9).
		ground.Box<BoxCollider>(1.9f, 0.4f, true);
		// At z -9 the HUD sits between the main camera (z -20) and the world (z 0). Level1 finds
		// it by the name "HUD".
		GameObject hud = Art.Obj("HUD", null, 0, 0, -9);
		// Level1 finds this by name as "bombScore". missileScore and bigMommaScore share the
		// position (-1.5, -1.54).
		GameObject bombBox = Art.Obj("bombScore", hud.transform, -1.5f, -0.94f);
		GameObject missileBox = Art.Obj("missileScore", hud.transform, -1.5f, -1.54f);
		GameObject landTrig = Art.Obj("landTrig", hud.transform, -2, -0.956f, 0, "7a");
		landTrig.Box<BoxCollider>(0.3f, 0.2f, true);
		landTrig.Add<AudioSource>();
		GameObject pause = Art.Obj("pausePlayReset", hud.transform, 1.42f, -0.87f);
		pause.Add<AudioSource>().clip = Art.Clip("music", 60);
		// Only the Level 2 build marks the fade as desert. The 60 s clip is a blank placeholder.
		pause.Add<FadeIn>()._isDesert = last;
		Art.Sprite("retrySprite", pause.transform, 0.1f, 0, 0, "rt");
		Art.Sprite("quitSprite", pause.transform, 0.2f, 0, 0, "qu");
		TextMesh autoLand = Art.Text("autoLandText", hud.transform);
		autoLand.gameObject.Add<AutoLandText>();
		Art.Sprite("black", autoLand.transform);

		// Weapon has already added the letter text child. The GetComponentInChildren calls below
		// rely on that child being the only TextMesh under the prefab; otherwise Fill would add a
		// new one.
		GameObject bomb = Weapon("bomb", "x");
		bomb.Box<BoxCollider>(0.06f, 0.06f, true);
		bomb.Add<Bomb>(b =>
		{
			b.scoreText = bomb.GetComponentInChildren<TextMesh>();
			b.exp1 = kit.exp1;
			b.exp2 = kit.exp2;
			b.scorePlus = kit.scorePlus;
			// All six c fields share the plank prefab, and all seven crack fields share the crack
			// prefab.
			b.c1 = b.c2 = b.c3 = b.c4 = b.c5 = b.c6 = kit.plank;
			b.crack1 = b.crack2 = b.crack3 = b.crack4 = b.crack5 = b.crack6 = b.crack7 = kit.crack;
			b.disintegrate = Fx("disintegrate");
		});
		// Gravity is left on and only Z is frozen. The heavy bomb and the missile are kinematic
		// instead.
		bomb.Add<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ;

		GameObject heavy = Weapon("bigMommaBomb", "o");
		heavy.Box<CapsuleCollider>(0.06f, 0.12f, true);
		// The heavy bomb carries two triggers: a capsule of radius 0.03 and height 0.12, and a
		// sphere of radius 0.04.
		heavy.Box<SphereCollider>(0.08f, 0.08f, true);
		heavy.Add<Rigidbody>().isKinematic = true;
		Art.Obj("trail", heavy.transform).Add<ParticleSystem>();
		heavy.Add<BigMommaBomb>(b =>
		{
			b.scoreText = heavy.GetComponentInChildren<TextMesh>();
			b.dirtExplosion = kit.dirt;
			b.scorePlus = kit.scorePlus;
			b.c1 = b.c2 = b.c3 = b.c4 = b.c5 = b.c6 = kit.plank;
			b.crack1 = b.crack2 = b.crack3 = b.crack4 = kit.crack;
			b.launchStars = kit.stars;
			// The chained assignment gives sExp1 and exp1 the same prefab, and likewise sExp2 and
			// exp2.
			b.sExp1 = b.exp1 = kit.exp1;
			b.sExp2 = b.exp2 = kit.exp2;
		});

		GameObject missile = Weapon("missile", "m");
		missile.Box<BoxCollider>(0.06f, 0.06f, true);
		missile.Box<SphereCollider>(0.06f, 0.06f, true);
		missile.Add<Rigidbody>().isKinematic = true;
		Art.Obj("trail", missile.transform).Add<ParticleSystem>();
		Art.Sprite("flame", missile.transform).gameObject.Add<tk2dSpriteAnimator>();
		missile.Add<Missile>(m =>
		{
			m.scoreText = missile.GetComponentInChildren<TextMesh>();
			// This is the root sprite Weapon added, not the flame child's sprite.
			m.sprite = missile.GetComponent<tk2dSprite>();
			m.dirtExplosion = kit.dirt;
			m.scorePlus = kit.scorePlus;
			m.c1 = m.c2 = m.c3 = m.c4 = m.c5 = m.c6 = kit.plank;
			m.crack1 = m.crack2 = m.crack3 = m.crack4 = m.crack5 = m.crack6 = m.crack7 = kit.crack;
			m.launchStars = kit.stars;
			m.exp1 = kit.exp1;
			m.exp2 = kit.exp2;
			// Only the ParticleSystem is kept, but the whole Fx prefab is built, with Despawn
			// gameStuff false.
			m.missileDirtPart = Fx("missileDirt", 1, false).GetComponent<ParticleSystem>();
		});
		GameObject scope = Art.Prefab("scope", "7a");
		scope.Add<tk2dSprite>();
		scope.Add<tk2dSpriteAnimator>();
		scope.Add<AudioSource>();
		scope.Box<BoxCollider>(0.1f, 0.1f, true);
		scope.Add<Rigidbody>().isKinematic = true;
		// The empty setup is not a no-op: it routes through the Add overload that runs Fill, so
		// Scope's empty public fields get placeholders. A plain Add<Scope>() would skip that.
		scope.Add<Scope>(sc => { });

		GameObject win = Art.Prefab("winScreen");
		win.Add<tk2dSprite>();
		win.Add<AudioSource>();
		win.Add<WinScreen>(w =>
		{
			w.starsPS = kit.stars;
			w.scorePlus = kit.scorePlus;
		});

		GameObject[] lanes = new GameObject[4];
		// y = 0.65 − 0.3 × i, giving lane 4 (i = 3) at 0.65 − 0.9 = -0.25.
		for (int i = 0; i < 4; i++) lanes[i] = Art.Obj("lane " + (i + 1), null, 0, 0.65f - 0.3f * i);

		Control control = ground.Add<Control>(c =>
		{
			c._plane = body;
			c.sc = score;
			c.bLText = Art.Text("bLText", bombBox.transform);
			// The three missile icons sit at x 0, 0.1 and 0.2 inside missileScore.
			c.mx1 = Art.Sprite("mx1", missileBox.transform, 0);
			c.mx2 = Art.Sprite("mx2", missileBox.transform, 0.1f);
			c.mx3 = Art.Sprite("mx3", missileBox.transform, 0.2f);
			c.pauseSprite = Art.Sprite("pauseSprite", pause.transform);
			c.landButton = Art.Sprite("landButton", landTrig.transform);
			c.landButtonOn = Art.Sprite("landButtonOn", landTrig.transform);
			c.landTrig = landTrig;
			c.pausePlayReset = pause;
			c.autoLandTextGo = autoLand.gameObject;
			c.bombScore = bombBox;
			c.missileScore = missileBox;
			c.bigMommaScore = Art.Obj("bigMommaScore", hud.transform, -1.5f, -1.54f);
			c.lev1 = lanes[0].transform;
			c.lev2 = lanes[1].transform;
			c.lev3 = lanes[2].transform;
			c.lev4 = lanes[3].transform;
			c.bomb = bomb;
			c.bigMommaBomb = heavy;
			c.missile = missile;
			c.scope = scope;
			c.newCol = Art.Prefab("missileTarget", "29a");
			c.winScreen = win;
			c.planeFire = Fx("planeFire");
			c.scorePlus = kit.scorePlus;
			// A card of Control's own, separate from the tutorial zone's card built below.
			c.tutPopup = Card("tutorialCard").transform;
			c.tutPopup.gameObject.Add<TutorialText>();
			c.winStarBound = 4000;
			c.lastLevel = last;
			c.tutorial = last;
		});
		// Added only in the Level 2 build.
		if (last) ground.Add<RateAppCheck>().storeURL = "market://details?id=bombing.game";

		// ground tiles from x -1.9 to 0 with their pits, and the landing strip from 0 to 1.9
		Crater left = null;
		for (int i = 0; i < 5; i++)
		{
			// Cliff centres are -1.71 + 0.38 × i (-1.71, -1.33, -0.95, -0.57, -0.19). Each tile is
			// 0.38 wide, so the tiles meet edge to edge from -1.9 to 0.
			GameObject cliff = Art.Obj("cliff " + (i + 1), null, -1.71f + 0.38f * i, -1);
			cliff.Add<MeshRenderer>();
			GameObject tile = Art.Obj("tile " + (i + 1), cliff.transform, 0, 0, 0, "3a");
			tile.Box<BoxCollider>(0.38f, 0.2f);
			tile.Add<MeshRenderer>();
			Art.Sprite("hole", tile.transform, 0, 0.05f);
			// The pit trigger hangs 0.2 below the tile and is 0.34 wide, slightly narrower than
			// the tile.
			Art.Obj("pit", tile.transform, 0, -0.2f, 0, "6a").Box<BoxCollider>(0.34f, 0.2f, true);
			Crater crater = tile.Add<Crater>(k =>
			{
				k.r1 = k.r2 = k.r3 = k.r4 = k.r5 = k.r6 = k.r7 = kit.rock;
				k.rockSpray = kit.towerSpray;
				k.scoreText = kit.scorePlus;
				// The edge renderers sit at ±0.17, inside the tile's ±0.19 half-width.
				k.lDesPieceRender = Art.Obj("left edge", tile.transform, -0.17f).Add<MeshRenderer>();
				k.rDesPieceRender = Art.Obj("right edge", tile.transform, 0.17f).Add<MeshRenderer>();
			});
			// Unity's bool conversion is false for the null of the first pass. That leaves tile 1
			// with no lCrat and tile 5 with no rCrat, and links every neighbour pair both ways.
			if (left)
			{
				crater.lCrat = left.gameObject;
				left.rCrat = tile;
			}
			left = crater;
		}
		// The strip is 1.9 wide and centred at 0.95, covering x 0 to 1.9, with its top at y -0.9,
		// level with the tiles.
		Art.Obj("strip", null, 0.95f, -1, 0, "25a").Box<BoxCollider>(1.9f, 0.2f);

		// towers: each roof (17a) needs two hits to sink to -0.88
		foreach (float x in last ? new[] { -1.0f } : new[] { -1.2f, -0.6f })
			Tower(x, kit);

		// Passes this level's kit and Control on. It must come after the HUD and bombScore exist,
		// because Level1 finds both by name.
		if (!last) Level1(kit, control);
		// Four pools made fresh in each level; GameStuff and LevelPool come from Splash.
		Art.Pool("Waste");
		Art.Pool("FlakPool");
		Art.Pool("MissilePool");
		Art.Pool("TutorialPool");
		Art.Obj("controller check").Add<ControllerDisconnect>().controllerGUI = Card("controllerCard").transform;
		// the tutorial's trigger sits in the quiet corner over lane 1 that nothing crosses by itself
		GameObject tutorialZone = Art.Obj("tutorial zone", null, -1.45f, 0.92f, 0, "7a");
		tutorialZone.Box<BoxCollider>(0.2f, 0.15f, true);
		tutorialZone.Add<SpawnTutorialText>(s =>
		{
			// A card of its own, distinct from Control.tutPopup.
			s.tutPopup = Card("tutorialCard");
			s.tutPopup.Add<TutorialText>();
			// trigger is set only in Level 1 and start only in Level 2, never both.
			s.trigger = !last;
			s.start = last;
		});
	}

	/// <summary>A weapon: its sprite, sound, and the letter child that tells towers what hit them.</summary>
	static GameObject Weapon(string name, string letter)
	{
		// Every weapon gets the tag "4a" and the Weapons layer. The letter passed in becomes the
		// tag of the text child, not its text.
		GameObject go = Art.Prefab(name, "4a");
		go.layer = Weapons;
		go.Add<tk2dSprite>();
		go.Add<AudioSource>();
		// scoreText sits 0.1 above the weapon. The callers read it back with
		// GetComponentInChildren.
		Art.Text("scoreText", go.transform, 0, 0.1f, 0, letter);
		return go;
	}

	static void Tower(float x, Kit kit)
	{
		// At y -0.66 with a 0.5-high box, the tower spans -0.91 to -0.41, so its foot reaches just
		// below the ground top at -0.9.
		GameObject tower = Art.Obj("tower " + x, null, x, -0.66f, 0, "2a");
		tower.Box<BoxCollider>(0.2f, 0.5f, true);
		// Each tower gets its own puff prefab, shared by all three of its smoke fields.
		GameObject puff = Art.Prefab("smokePuff");
		puff.Add<tk2dSprite>();
		puff.Add<SmokePuff>(s =>
		{
			s.fadeSpeed = 1;
			s.scale = true;
		});
		// the roof's box lies inside the tower's, low enough to meet the tile under it as the tower goes
		GameObject roof = Art.Obj("roof", tower.transform, 0, 0.25f, 0, "17a");
		// The roof sits at the tower's top (local 0.25). Its 0.04-high box, shifted down 0.04,
		// covers local 0.19 to 0.23.
		roof.Box<BoxCollider>(0.1f, 0.04f).center = new Vector3(0, -0.04f, 0);
		roof.Add<Rigidbody>().isKinematic = true;
		roof.Add<Roof>();
		tower.Add<Towers>(t =>
		{
			t.smokePuffD = t.smokePuffM = t.smokePuffL = puff;
			// Both fields get the shared score popup prefab.
			t.scoreText = t.scorePlus = kit.scorePlus;
			t.towerSpray = kit.towerSpray;
			t.roof = roof.transform;
		});
	}
}
