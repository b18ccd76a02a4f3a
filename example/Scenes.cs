// The game's scenes, built in code from the real components in build order; Unity's scene files
// are not written. Art and sound are blank placeholders (Art).
using UnityEngine;

static partial class Scenes
{
	public static void Register()
	{
		// Layer names and collision rules must exist before any scene builder sets a layer. Splash
		// is registered first.
		Layers();
		Host.RegisterScene("Splash", Splash);
		Host.RegisterScene("Main Menu", MainMenu);
		Host.RegisterScene("Level Selector", LevelSelector);
		Host.RegisterScene("Level 1", Level1);
		Host.RegisterScene("Level 2", Level2);
		Host.RegisterScene("Rank", Rank);
	}

	/// <summary>The Loader and the DontDestroy object with the GameStuff and LevelPool pools, both kept across loads.</summary>
	static void Splash()
	{
		Art.Camera();
		// The pan and border sprites become children of the Loader.
		GameObject lo = Art.Obj("Loader", tag: "13a");
		lo.Add<Loader>(l =>
		{
			l.botPanT = Art.Sprite("botPan", lo.transform).transform;
			l.topPanT = Art.Sprite("topPan", lo.transform).transform;
			l.lBorT = Art.Sprite("lBor", lo.transform).transform;
			l.rBorT = Art.Sprite("rBor", lo.transform).transform;
			l.tBorT = Art.Sprite("tBor", lo.transform).transform;
			l.bBorT = Art.Sprite("bBor", lo.transform).transform;
			l.loadBlocker = Art.Sprite("loadBlocker", lo.transform).gameObject;
		});
		GameObject dd = Art.Obj("DontDestroy", tag: "23a");
		dd.Add<DontDestroy>();
		// Both pools go onto the DontDestroy object itself rather than onto new objects, so they
		// share its life across loads.
		Art.Pool("GameStuff", dd);
		Art.Pool("LevelPool", dd);
		// The empty setup makes Add run Fill for Splash's empty public fields.
		Art.Obj("Splash").Add<Splash>(s => { });
	}

	static void MainMenu()
	{
		Art.Camera();
		GameObject m = Art.Obj("MainMenu");
		m.Add<AudioSource>();
		GameObject play = Art.Obj("play", m.transform, 0.6f, -0.3f);
		GameObject rank = Art.Obj("rank", m.transform, -1.41f, 2.5f);
		Art.Obj("rankStars", rank.transform).Add<ParticleSystem>();
		// An inactive card that MainMenu gets as quitGUI.
		GameObject quitCard = Art.Prefab("quitCard");
		Art.Sprite("card", quitCard.transform);
		m.Add<MainMenu>(mm =>
		{
			mm.playSprite = Art.Sprite("playSprite", play.transform);
			mm.quitSprite = Art.Sprite("quitSprite", m.transform, 1.2f, -0.3f);
			mm.rank = rank;
			mm.rankStripes = Art.Obj("rankStripes", m.transform, -1.41f, 2.4f);
			mm.lowerBar = Art.Obj("lowerBar", m.transform, 0, -0.9f);
			mm.quitGUI = quitCard.transform;
			mm.buttonSound = Art.Clip("buttonSound", 0.4f);
		});
		// A pool of the menu's own, made on each load of the menu.
		Art.Pool("MenuPool");
	}

	/// <summary>
	/// LevelSelector on the main camera; rows "Level 1" to "Level 60" chained by nextLevel, the
	/// first unlocked and placing the rest; the SelectorStuff pool.
	/// </summary>
	static void LevelSelector()
	{
		Camera cam = Art.Camera();
		GameObject rows = Art.Obj("rows");
		// One set of star, bar and padlock prefabs is shared by all 60 rows.
		GameObject star = Art.Prefab("starOn"), storedStar = Art.Prefab("starOn2");
		star.Add<tk2dSprite>();
		storedStar.Add<tk2dSprite>();
		GameObject bar = Art.Prefab("barOn");
		bar.Add<tk2dSprite>();
		GameObject padlock = Art.Prefab("padlock");
		padlock.Add<tk2dSprite>();
		var levels = new tk2dSprite[60];
		LevelScore next = null;
		// Counting down means each row's following row is already built when nextLevel is set.
		// Rows sit at y 0.5 − 0.45 × (n − 1), so Level 1 is at 0.5 and Level 60 at -26.05.
		for (int n = 60; n >= 1; n--)
		{
			GameObject row = Art.Obj("Level " + n, rows.transform, 0, 0.5f - 0.45f * (n - 1));
			levels[n - 1] = Art.Sprite("highlight " + n, row.transform);
			LevelScore ls = row.Add<LevelScore>(l =>
			{
				l.lName = "Level " + n;
				l.num = n.ToString();
				l.starOn = star;
				l.starOn2 = storedStar;
				l.barOn = bar;
				l.padlock = padlock;
				l.barOff = Art.Sprite("barOff " + n, row.transform).gameObject;
				l.barLock = Art.Sprite("barLock " + n, row.transform).gameObject;
				// Unity's bool conversion is false for null, so Level 60 gets no nextLevel.
				l.nextLevel = next ? next.gameObject : null;
				// Only Level 1 starts unlocked with placeBarStart set.
				l.unlocked = l.placeBarStart = n == 1;
			});
			// These text meshes are the children Fill created and named after LevelScore's fields.
			// The row number is appended so each row's are told apart, e.g. "levelNum 7".
			foreach (TextMesh t in new[] { ls.levelNum, ls.levelName, ls.levelScore, ls.bestScore }) t.name += " " + n;
			next = ls;
		}
		cam.gameObject.Add<LevelSelector>(s =>
		{
			s.rows = rows.transform;
			// Fills the public fields level1 to level60 by reflection, each with its row's
			// highlight sprite.
			for (int i = 0; i < 60; i++) typeof(LevelSelector).GetField("level" + (i + 1)).SetValue(s, levels[i]);
		});
		Art.Pool("SelectorStuff");
	}

	/// <summary>EndScreenFull with its doors, borders, flames, menus and music, and the five badges.</summary>
	static void Rank()
	{
		Art.Camera();
		GameObject end = Art.Obj("EndScreenFull");
		end.Add<AudioSource>();
		GameObject flames = Art.Obj("flames", end.transform);
		// Four animated flame sprites, children of the flames object handed to EndScreenFull.
		for (int i = 0; i < 4; i++) Art.Sprite("flame " + i, flames.transform).gameObject.Add<tk2dSpriteAnimator>();
		GameObject Badge(string name)
		{
			GameObject b = Art.Obj(name, end.transform);
			// Fill gives the badge's empty sprite fields placeholder children. The loop below then
			// makes those six sprites fully transparent (alpha 0).
			EndScreenBadge badge = b.Add<EndScreenBadge>(e => e.rankNumber = Art.Text("rankNumber", b.transform).gameObject);
			foreach (tk2dSprite s in new[] { badge.youHave, badge.wingStatus, badge.rank, badge.first, badge.second, badge.third })
				s.color = new Color(1, 1, 1, 0);
			return b;
		}
		end.Add<EndScreenFull>(e =>
		{
			e.flames = flames;
			e.lDoor = Art.Sprite("lDoor", end.transform).gameObject;
			e.rDoor = Art.Sprite("rDoor", end.transform).gameObject;
			e.tBor = Art.Sprite("tBor", end.transform).gameObject;
			e.bBor = Art.Sprite("bBor", end.transform).gameObject;
			e.lBor = Art.Sprite("lBor", end.transform).gameObject;
			e.rBor = Art.Sprite("rBor", end.transform).gameObject;
			e.menus = Art.Sprite("menus", end.transform).gameObject;
			e.babyBomber = Badge("babyBomber");
			e.airMarshall = Badge("airMarshall");
			e.bomberHawk = Badge("bomberHawk");
			e.bomberAce = Badge("bomberAce");
			e.supremeCom = Badge("supremeCom");
		});
	}
}
