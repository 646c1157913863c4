// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour) with deferred Destroy and Instantiate as a deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Holds Unity's object model as plain in-memory objects: an object compares equal to null once
	/// its destroyed flag is set, each new GameObject registers as a scene root in Runtime,
	/// components live in a per-object list, and Awake, Destroy, coroutines and Invoke are all
	/// handed to Runtime.
	/// </summary>
	public class Object
	{
		string m_Name = string.Empty;
		internal bool destroyed;

		public virtual string name { get => m_Name; set => m_Name = value; }

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void Destroy(Object obj) => Runtime.Destroy(obj, false);
		public static void DestroyImmediate(Object obj) => Runtime.Destroy(obj, true);
		public static T Instantiate<T>(T original) where T : Object => (T)Runtime.Instantiate(original);
		public override string ToString() => name;
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_Active = true;
		internal bool isAsset;
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			Attach(m_Transform);
			Runtime.roots.Add(this);
		}

		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		public bool activeSelf => m_Active;
		public bool activeInHierarchy => m_Active && !destroyed && (m_Transform.parent == null ? !isAsset : m_Transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			bool was = activeInHierarchy;
			m_Active = value;
			if (!was && activeInHierarchy) Runtime.Awaken(this);
			if (was && !activeInHierarchy) Runtime.StopInactiveCoroutines();
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && !(m_Transform is RectTransform)) {
				RectTransform rt = new RectTransform();
				rt.CopyFrom(m_Transform);
				components[components.IndexOf(m_Transform)] = rt;
				rt.m_GameObject = this;
				m_Transform.destroyed = true;
				m_Transform = rt;
				return rt;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			c.Created();
			if (activeInHierarchy && Runtime.loaded) Runtime.Awaken(this);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t && !c.destroyed) return t;
			return default(T);
		}

		/// <summary>
		/// Unlike Unity, which by default returns only components on active GameObjects, this also
		/// searches inactive ones; GetComponentsInChildren below does skip inactive objects.
		/// </summary>
		public T GetComponentInChildren<T>()
		{
			T t = GetComponent<T>();
			if (t != null) return t;
			foreach (Transform child in m_Transform) {
				t = child.gameObject.GetComponentInChildren<T>();
				if (t != null) return t;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> list = new List<T>();
			Collect(list);
			return list.ToArray();
		}

		void Collect<T>(List<T> list)
		{
			if (!activeInHierarchy) return;
			foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
			foreach (Transform child in m_Transform) child.gameObject.Collect(list);
		}

		/// <summary>
		/// Names are compared whole: Unity treats a name containing '/' as a path through the
		/// hierarchy, and this stub does not.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject root in Runtime.roots.ToArray()) {
				GameObject found = Find(root, name);
				if (found != null) return found;
			}
			return null;
		}

		static GameObject Find(GameObject go, string name)
		{
			if (!go.activeInHierarchy) return null;
			if (go.name == name) return go;
			foreach (Transform child in go.m_Transform) {
				GameObject found = Find(child.gameObject, name);
				if (found != null) return found;
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool awoken, started;

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject.transform;
		public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();

		internal virtual void Created() { }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		/// <summary>
		/// Setting it only flips the flag, where Unity would also send OnEnable or OnDisable.
		/// </summary>
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine);

		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Runtime.FindMethod(GetType(), methodName);
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			Coroutine co = StartCoroutine((IEnumerator)m.Invoke(this, args));
			co.method = methodName;
			return co;
		}

		public void StopCoroutine(string methodName) => Runtime.StopCoroutines(this, methodName);

		public void StopAllCoroutines() => Runtime.StopCoroutines(this);

		public void Invoke(string methodName, float time) => Runtime.invokes.Add(new Runtime.Invocation { owner = this, method = methodName, time = Time.time + time });

		public void CancelInvoke(string methodName) => Runtime.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done, endOfFrame;
		internal float resumeTime;
		internal int lastFrame;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
