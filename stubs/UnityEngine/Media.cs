// Stand-in for Unity's sound, particles, renderers, text meshes, cameras and immediate-mode GUI.
// They hold their state and draw or play nothing: a source is playing from Play until Stop, Pause
// or the end of a non-looping clip; a particle system is alive until stopped; each renderer owns
// its material; the GUI slider returns its value clamped, or once the value the host's user
// dragged it to. A text mesh whose text changes on an active object is printed by the host.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; }

		/// <summary>A blank clip of that length; the host makes these as placeholders.</summary>
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		float volumeField = 1, panField;
		bool playing;
		float startedAt;

		public float volume
		{
			get => volumeField;
			set => volumeField = Mathf.Clamp01(value);
		}

		public float pan
		{
			get => panField;
			set => panField = Mathf.Clamp(value, -1, 1);
		}

		public bool isPlaying => playing && clip != null && (loop || Host.Clock - startedAt < clip.length);

		public void Play()
		{
			playing = clip != null;
			startedAt = Host.Clock;
		}

		public void Stop() => playing = false;
		public void Pause() => playing = false;

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1;
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public float emissionRate = 10;
		public Color startColor = new Color(1, 1, 1, 1);
		public float startSize = 1;
		bool playing;

		public void Play() => playing = true;
		public void Stop() => playing = false;
		public void Clear() { }
		public bool IsAlive() => playing;
	}

	public class Material : Object
	{
		public Color color = new Color(1, 1, 1, 1);

		internal Material(Material source)
		{
			name = source?.name;
			if (source != null) color = source.color;
		}
	}

	public class Renderer : Behaviour
	{
		internal Material ownMaterial;

		public Material material => ownMaterial ?? (ownMaterial = new Material(null) { name = name });
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		string textField;
		public float characterSize = 1;

		public string text
		{
			get => textField;
			set
			{
				if (textField == value) return;
				textField = value;
				if (!Engine.building && gameObject.activeInHierarchy) Host.Print($"text {name}: {value}");
			}
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public float aspect => (float)Screen.width / Screen.height;

		/// <summary>The active camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		/// <summary>For the orthographic view; z is the depth in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3(
				p.x + (position.x / Screen.width * 2 - 1) * orthographicSize * aspect,
				p.y + (position.y / Screen.height * 2 - 1) * orthographicSize,
				p.z + position.z);
		}
	}

	public class GUISkin : Object { }

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public static GUISkin skin { get; set; }
	}

	public static class GUILayout
	{
		internal static float? drag;

		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static GUILayoutOption Width(float width) => new GUILayoutOption();

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			if (drag.HasValue)
			{
				value = drag.Value;
				drag = null;
			}
			return Mathf.Clamp(value, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}
