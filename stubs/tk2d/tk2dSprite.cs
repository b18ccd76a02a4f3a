// Stand-in for the tk2d sprite toolkit (tk2dBaseSprite, tk2dSprite, tk2dSpriteAnimator), written
// from the game's calls: a sprite holds its colour, scale and the name of the sprite set on it,
// and an animator remembers the clip it plays. Nothing is drawn; setting a sprite is printed.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = new Color(1, 1, 1, 1);
	public Vector3 scale = Vector3.one;

	/// <summary>The name last given to SetSprite.</summary>
	public string spriteName { get; private set; }

	public void SetSprite(string newSpriteName)
	{
		spriteName = newSpriteName;
		Host.Print($"sprite {name}: {newSpriteName}");
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSpriteAnimator : MonoBehaviour
{
	/// <summary>The clip last played; empty for the default clip.</summary>
	public string clip { get; private set; }

	public tk2dBaseSprite Sprite => GetComponent<tk2dBaseSprite>();

	public void Play() => clip = "";
	public void Play(string name) => clip = name;
}
