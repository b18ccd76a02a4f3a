// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, coroutines): objects and components in a hierarchy, active state with Awake,
// OnEnable, OnDisable, coroutines that end when their object is deactivated, messages sent by
// name, destroyed objects that compare equal to null, and Instantiate that copies a hierarchy
// field by field. Nothing renders.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal readonly int id = Engine.NextId();
		[NonSerialized] string objectName;

		public virtual string name
		{
			get => objectName;
			set => objectName = value;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

		public override bool Equals(object o) => o is Object other ? this == other : o is null && destroyed;
		public override int GetHashCode() => id;
		/// <summary>
		/// Gives the bare name here. Unity's ToString adds the type in parentheses after the name.
		/// </summary>
		public override string ToString() => name;

		/// <summary>Marks the root of the object's hierarchy to survive scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.transform.root.gameObject.dontDestroy = true;
		}

		/// <summary>Components of that very type on active objects, as an array of that type.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.objects)
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components)
						if (type.IsInstanceOfType(c)) found.Add(c);
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}

		/// <summary>
		/// Copies the object's hierarchy: each component field by field, with every reference into
		/// the original pointed at its copy, and each renderer given its own material.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			GameObject copy = CloneTree(source, null, map, pairs);
			foreach (var (from, _) in pairs)
				if (from is Renderer r && r.ownMaterial != null)
					map[r.ownMaterial] = new Material(r.ownMaterial);
			foreach (var (from, to) in pairs)
				Engine.CopyFields(from, to, map);
			copy.name = source.name + "(Clone)";
			if (copy.activeInHierarchy) Engine.Awaken(copy.transform);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			copy.activeSelfField = source.activeSelfField;
			map[source] = copy;
			map[source.transform] = copy.transform;
			pairs.Add((source.transform, copy.transform));
			if (parent != null)
			{
				copy.transform.parentField = parent;
				parent.children.Add(copy.transform);
			}
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component nc = copy.Attach(c.GetType(), false);
				map[c] = nc;
				pairs.Add((c, nc));
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, copy.transform, map, pairs);
			return copy;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelfField = true;
		[NonSerialized] internal bool dontDestroy;
		[NonSerialized] Transform ownTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			ownTransform = (Transform)Attach(typeof(Transform), false);
			Engine.objects.Add(this);
			if (Engine.building) Engine.built.Add(this);
		}

		public Transform transform => ownTransform;
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfField;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = ownTransform; t != null; t = t.parentField)
					if (!t.gameObject.activeSelfField) return false;
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			var before = Engine.ActiveStates(ownTransform);
			activeSelfField = value;
			Engine.ApplyActivation(before);
		}

		internal Component Attach(Type type, bool awaken)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.owner = this;
			components.Add(c);
			if (c is MonoBehaviour mb)
			{
				Engine.behaviours.Add(mb);
				if (awaken && !Engine.building && activeInHierarchy) Engine.Awaken(mb);
			}
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)Attach(typeof(T), true);

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t) return t;
			return default;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components)
				if (c is T t) list.Add(t);
			return list.ToArray();
		}

		/// <summary>The object first, then its active children, depth first.</summary>
		public T GetComponentInChildren<T>()
		{
			// The object's own component is returned even when the object itself is inactive,
			// whereas Unity returns a component only from an active GameObject.
			T own = GetComponent<T>();
			if (own != null) return own;
			foreach (Transform child in ownTransform.children)
			{
				if (!child.gameObject.activeInHierarchy) continue;
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default;
		}

		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			Collect(this, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list)
		{
			list.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.ownTransform.children)
				if (child.gameObject.activeInHierarchy) Collect(child.gameObject, list);
		}

		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		public AudioSource audio => GetComponent<AudioSource>();

		/// <summary>
		/// A tag that is not defined gives null here, unlike Unity, which throws for an undefined
		/// tag. FindGameObjectsWithTag likewise gives an empty array.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.objects)
				if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (GameObject go in Engine.objects)
				if (go.tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		public void SendMessage(string methodName, object value = null)
		{
			if (activeInHierarchy) Engine.Send(this, methodName, value);
		}

		public void BroadcastMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy) return;
			Engine.Send(this, methodName, value);
			foreach (Transform child in ownTransform.children.ToArray())
				child.gameObject.BroadcastMessage(methodName, value);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;

		/// <summary>
		/// A destroyed component still answers here, whereas Unity throws MissingReferenceException
		/// when gameObject or transform is read from a destroyed object.
		/// </summary>
		public GameObject gameObject => owner;
		public Transform transform => owner.transform;

		public string tag
		{
			get => owner.tag;
			set => owner.tag = value;
		}

		public override string name
		{
			get => owner.name;
			set => owner.name = value;
		}

		public T GetComponent<T>() => owner.GetComponent<T>();
		public T[] GetComponents<T>() => owner.GetComponents<T>();
		public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();

		public Renderer renderer => owner.renderer;
		public Collider collider => owner.collider;
		public AudioSource audio => owner.audio;
		public Rigidbody rigidbody => owner.GetComponent<Rigidbody>();
		public ParticleSystem particleSystem => owner.GetComponent<ParticleSystem>();

		public void SendMessage(string methodName, object value = null) => owner.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		bool enabledField = true;

		public bool enabled
		{
			get => enabledField;
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
					Engine.Invoke(mb, value ? "OnEnable" : "OnDisable", null);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

		/// <summary>Finds the method by name, whatever its access, and runs it as a coroutine.</summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = Engine.Call(this, methodName, value) as IEnumerator;
			return Engine.StartCoroutine(this, routine, methodName);
		}

		/// <summary>Stops only the coroutines started by that name.</summary>
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.coroutines)
				if (c.owner == this && c.methodName == methodName) c.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines)
				if (ReferenceEquals(c.owner, this)) c.done = true;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal int lastFrame;
		internal float resumeAt = float.NegativeInfinity;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 localPositionField;
		Quaternion localRotationField = Quaternion.identity;
		Vector3 localScaleField = Vector3.one;
		[NonSerialized] internal Transform parentField;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition
		{
			get => localPositionField;
			set => localPositionField = value;
		}

		public Quaternion localRotation
		{
			get => localRotationField;
			set => localRotationField = value;
		}

		public Vector3 localScale
		{
			get => localScaleField;
			set => localScaleField = value;
		}

		public Vector3 position
		{
			get => parentField == null ? localPositionField : parentField.TransformPoint(localPositionField);
			set => localPositionField = parentField == null ? value : parentField.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentField == null ? localRotationField : parentField.rotation * localRotationField;
			// Kept at unit length, as the engine does with any rotation it is given.
			set => localRotationField = Quaternion.Normalized(parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value);
		}

		internal Vector3 lossyScale => parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField);

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		internal Transform root => parentField == null ? this : parentField.root;

		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent
		{
			get => parentField;
			set
			{
				if (ReferenceEquals(value, parentField)) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				var before = Engine.ActiveStates(this);
				parentField?.children.Remove(this);
				parentField = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScaleField = new Vector3(Divide(s.x, ps.x), Divide(s.y, ps.y), Divide(s.z, ps.z));
				Engine.ApplyActivation(before);
			}
		}

		static float Divide(float a, float b) => b == 0 ? 0 : a / b;

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPositionField + localRotationField * Vector3.Scale(localScaleField, p);
			return parentField == null ? local : parentField.TransformPoint(local);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = parentField == null ? p : parentField.InverseTransformPoint(p);
			Vector3 d = Quaternion.Inverse(localRotationField) * (local - localPositionField);
			return new Vector3(Divide(d.x, localScaleField.x), Divide(d.y, localScaleField.y), Divide(d.z, localScaleField.z));
		}

		/// <summary>Turns in local space.</summary>
		public void Rotate(Vector3 eulers) => localRotationField = localRotationField * Quaternion.Euler(eulers);

		/// <summary>Moves along the transform's own axes.</summary>
		public void Translate(Vector3 translation) => position += rotation * translation;

		public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);

		/// <summary>The children as they are now, so changes on the way do not disturb the loop.</summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}
}
