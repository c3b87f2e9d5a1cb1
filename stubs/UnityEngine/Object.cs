// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// Transform): not Unity's code, just the members the game's scripts call. The scene files are not
// here, so Find gives what the scene would have held, making the object when it is not there yet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string objectName = string.Empty;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return base.Equals(other); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static void Destroy(Object obj) { EngineHost.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { EngineHost.Destroy(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			GameObject clone = source.Clone(null);
			clone.transform.position = position;
			clone.transform.localRotation = rotation;
			return original is Transform ? clone.transform : (Object)clone;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform(this);
			EngineHost.objects.Add(this);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value) { active = value; }

		/// <summary>
		/// The component of that type; the scene would have held it, so it is added when missing.
		/// </summary>
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type) || type == typeof(Transform)) return null;
			return AddComponent(type);
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return GetComponent(EngineHost.FindType(type)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			Attach(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			c.EngineAwake();
			if (c is MonoBehaviour mb) EngineHost.Added(mb);
		}

		/// <summary>
		/// The object at that path ("a/b/c" is a c whose parent is b under a), making it, and its
		/// missing parents, when the scene does not hold it yet. Inactive objects are found too.
		/// </summary>
		public static GameObject Find(string name) { return EngineHost.Lookup(name, true); }

		internal GameObject Clone(Transform parent)
		{
			GameObject copy = new GameObject(name);
			copy.active = active;
			copy.transform.CopyFrom(transform);
			copy.transform.parent = parent;
			foreach (Component c in components.ToList()) copy.Attach(c.CloneFor(copy));
			foreach (Transform child in transform.children.ToList()) child.gameObject.Clone(copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject == null ? null : gameObject.transform; } }
		public override string name
		{
			get { return gameObject == null ? base.name : gameObject.name; }
			set { if (gameObject == null) base.name = value; else gameObject.name = value; }
		}
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }

		internal virtual void EngineAwake() { }
		internal virtual void EngineUpdate() { }
		internal virtual void EngineDestroy() { }
		/// <summary>What a copy made by Instantiate keeps: the serialized fields, not the delegates.</summary>
		internal virtual Component CloneFor(GameObject go)
		{
			Component c = (Component)MemberwiseClone();
			c.gameObject = go;
			c.destroyed = false;
			return c;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion localRotation = Quaternion.identity;

		internal Transform(GameObject go) { gameObject = go; }

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
			}
		}
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		/// <summary>World position: the parent's plus the local offset (no scale or rotation).</summary>
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public void Translate(Vector3 translation) { localPosition = localPosition + translation; }

		/// <summary>The child at that path below this one, made when the scene does not hold it.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = t.children.FirstOrDefault(c => !c.gameObject.destroyed && c.name == part);
				if (next == null) next = EngineHost.Child(t, part).transform;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		internal void CopyFrom(Transform other)
		{
			localPosition = other.localPosition;
			localScale = other.localScale;
			localRotation = other.localRotation;
		}
	}
}
