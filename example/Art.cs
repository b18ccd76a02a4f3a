// The placeholder art and sound, and the small helpers the scenes are built with. Every sprite,
// text, particle system and sound here is blank: nothing is drawn and nothing plays.
using System;
using System.Reflection;
using UnityEngine;

static class Art
{
	/// <summary>An object at a local position under the parent, with a tag when one is given.</summary>
	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = null)
	{
		var go = new GameObject(name);
		if (tag != null) go.tag = tag;
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>A prefab: an object kept inactive, that only pools copy.</summary>
	public static GameObject Prefab(string name, string tag = null)
	{
		GameObject go = Obj(name, tag: tag);
		go.SetActive(false);
		return go;
	}

	public static T Add<T>(this GameObject go) where T : Component => go.AddComponent<T>();

	public static T Add<T>(this GameObject go, Action<T> setup) where T : Component
	{
		T c = go.AddComponent<T>();
		setup(c);
		return Fill(c);
	}

	public static AudioClip Clip(string name, float length = 0.5f) => new AudioClip(name, length);

	public static tk2dSprite Sprite(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = null)
	{
		GameObject go = Obj(name, parent, x, y, z, tag);
		go.Add<MeshRenderer>();
		return go.Add<tk2dSprite>();
	}

	public static TextMesh Text(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = null)
	{
		GameObject go = Obj(name, parent, x, y, z, tag);
		go.Add<MeshRenderer>();
		return go.Add<TextMesh>();
	}

	public static T Box<T>(this GameObject go, float w, float h, bool trigger = false) where T : Collider
	{
		T c = go.AddComponent<T>();
		c.isTrigger = trigger;
		if (c is BoxCollider b) b.size = new Vector3(w, h, 1);
		if (c is SphereCollider s) s.radius = w / 2;
		if (c is CapsuleCollider k)
		{
			k.radius = w / 2;
			k.height = h;
		}
		return c;
	}

	public static SpawnPool Pool(string name, GameObject on = null)
	{
		SpawnPool pool = (on ?? Obj(name)).Add<SpawnPool>();
		pool.poolName = name;
		return pool;
	}

	public static Camera Camera(float x = 0, float y = 0, float z = -20)
	{
		GameObject go = Obj("Main Camera", null, x, y, z, "MainCamera");
		go.Add<AudioSource>();
		Camera cam = go.Add<Camera>();
		cam.orthographicSize = 1.03f;
		return cam;
	}

	/// <summary>
	/// Gives every public sound, sprite, text and particle field still empty a blank placeholder:
	/// a clip, or a child object named after the field.
	/// </summary>
	public static T Fill<T>(T c) where T : Component
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.GetValue(c) is UnityEngine.Object o && o) continue;
			Type t = f.FieldType;
			object value = null;
			if (t == typeof(AudioClip)) value = Clip(f.Name);
			else if (t == typeof(AudioSource)) value = Obj(f.Name, c.transform).Add<AudioSource>();
			else if (t == typeof(ParticleSystem)) value = Obj(f.Name, c.transform).Add<ParticleSystem>();
			else if (t == typeof(TextMesh)) value = Text(f.Name, c.transform);
			else if (t == typeof(tk2dSprite) || t == typeof(tk2dBaseSprite)) value = Sprite(f.Name, c.transform);
			else if (t == typeof(tk2dSpriteAnimator))
			{
				tk2dSprite s = Sprite(f.Name, c.transform);
				value = s.gameObject.Add<tk2dSpriteAnimator>();
			}
			if (value != null) f.SetValue(c, value);
		}
		return c;
	}
}
