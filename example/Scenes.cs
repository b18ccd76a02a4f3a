// The game's scenes, built in code from the real components in build order; Unity's scene files
// are not written. Art and sound are blank placeholders (Art).
using UnityEngine;

static partial class Scenes
{
	public static void Register()
	{
		Host.RegisterScene("Splash", Splash);
		Host.RegisterScene("Main Menu", MainMenu);
	}

	/// <summary>The Loader and the DontDestroy object with the GameStuff and LevelPool pools, both kept across loads.</summary>
	static void Splash()
	{
		Art.Camera();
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
		Art.Pool("GameStuff", dd);
		Art.Pool("LevelPool", dd);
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
		Art.Pool("MenuPool");
	}
}
