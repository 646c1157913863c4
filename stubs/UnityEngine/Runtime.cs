// Stand-in for the Unity engine: the player loop. The host (player/) resets it, builds and loads a
// scene, then steps frames; messages, coroutines, invokes and deferred destroys run from here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[assembly: InternalsVisibleTo("Player")]

namespace UnityEngine
{
	/// <summary>
	/// Drives the scene through static state. GameObjects register in roots, and LoadScene awakens
	/// the active ones. Each Step advances Time, sends Start, Update and OnGUI by reflection,
	/// resumes coroutines, fires due invokes and then applies deferred destroys. Reset must run
	/// before a new scene is built, since every list here outlives a scene.
	/// </summary>
	public static class Runtime
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal static bool loaded;
		static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		static List<Object> pendingDestroy = new List<Object>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal struct Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
		}

		/// <summary>Clears the scene and every piece of engine state, before building a new scene.</summary>
		public static void Reset()
		{
			roots.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			loaded = false;
			Time.time = 0;
			Time.frameCount = 0;
			Input.Reset();
			Resources.registry.Clear();
			PlayerPrefs.values = null;
			EventSystem.current = null;
			TouchScreenKeyboard.Reset();
			GUI.drawn.Clear();
			Physics.colliders.Clear();
			Camera.cameras.Clear();
		}

		/// <summary>Scene load: Awake for every active scene object; Start follows before its first Update.</summary>
		public static void LoadScene()
		{
			loaded = true;
			foreach (GameObject root in roots.ToArray()) {
				if (root.activeInHierarchy) Awaken(root);
			}
		}

		public static IEnumerable<GameObject> SceneRoots => roots.ToArray();

		/// <summary>
		/// Only Awake, Start, Update, OnGUI and invoked methods are ever sent; unlike Unity there
		/// is no FixedUpdate, LateUpdate, OnEnable, OnDisable or OnDestroy.
		/// </summary>
		public static void Step()
		{
			Time.frameCount++;
			Time.time += Time.deltaTime;
			RunStarts();
			// The event system updates first; what its clicks turn on updates from the next frame.
			List<MonoBehaviour> updating = Behaviours();
			EventSystem.current?.Process();
			foreach (MonoBehaviour b in updating) {
				if (b.started && b.isActiveAndEnabled && !b.destroyed) Send(b, "Update");
			}
			foreach (MonoBehaviour b in Behaviours()) {
				if (b is InputField field) field.UpdateKeyboard();
			}
			Resume(false);
			foreach (Invocation i in invokes.ToArray()) {
				if (Time.time < i.time) continue;
				invokes.Remove(i);
				if (!i.owner.destroyed) Send(i.owner, i.method);
			}
			foreach (MonoBehaviour b in Behaviours()) {
				if (b is VerticalLayoutGroup group && group.isActiveAndEnabled) group.SetLayout();
			}
			GUI.drawn.Clear();
			foreach (MonoBehaviour b in Behaviours()) {
				if (b.started && b.isActiveAndEnabled && !b.destroyed) Send(b, "OnGUI");
			}
			RunStarts();
			Resume(true);
			foreach (Object o in pendingDestroy.ToArray()) Destroy(o, true);
			pendingDestroy.Clear();
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject root in roots.ToArray()) Collect(root, list);
			return list;
		}

		static void Collect(GameObject go, List<MonoBehaviour> list)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components) if (c is MonoBehaviour b) list.Add(b);
			foreach (Transform child in go.transform) Collect(child.gameObject, list);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in Behaviours()) {
				if (!b.started && b.awoken && b.isActiveAndEnabled && !b.destroyed) {
					b.started = true;
					Send(b, "Start");
				}
			}
		}

		internal static void Awaken(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) {
				if (c is MonoBehaviour b && !b.awoken) {
					b.awoken = true;
					Send(b, "Awake");
				}
			}
			foreach (Transform child in go.transform) Awaken(child.gameObject);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name) { found = m; break; }
				}
			}
			methods[(type, name)] = found;
			return found;
		}

		static void Send(MonoBehaviour b, string message)
		{
			MethodInfo m = FindMethod(b.GetType(), message);
			if (m == null || m.GetParameters().Length != 0) return;
			try {
				m.Invoke(b, null);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			co.lastFrame = Time.frameCount;
			bool more;
			try {
				more = co.routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (!more || co.done) {
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			// Only WaitForEndOfFrame and WaitForSeconds are understood. Any other yielded value, a
			// nested IEnumerator or Coroutine included, resumes on the next frame, whereas Unity
			// waits for a yielded coroutine to finish.
			object current = co.routine.Current;
			co.endOfFrame = current is WaitForEndOfFrame;
			co.resumeTime = current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
		}

		static void Resume(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done || co.endOfFrame != endOfFrame) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) {
					co.done = true;
					coroutines.Remove(co);
					continue;
				}
				if (!endOfFrame && (Time.frameCount <= co.lastFrame || Time.time < co.resumeTime - 1e-4f)) continue;
				Advance(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, string method = null)
		{
			foreach (Coroutine co in coroutines.ToArray()) {
				if (ReferenceEquals(co.owner, owner) && (method == null || co.method == method)) {
					co.done = true;
					coroutines.Remove(co);
				}
			}
		}

		/// <summary>Stops the coroutines of every object that is no longer active.</summary>
		internal static void StopInactiveCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray()) {
				if (!co.owner.gameObject.activeInHierarchy) {
					co.done = true;
					coroutines.Remove(co);
				}
			}
		}

		internal static void Destroy(Object obj, bool immediate)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (!immediate) {
				if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
				return;
			}
			if (obj is GameObject go) {
				Transform parent = go.transform.parent;
				if (parent != null) parent.children.Remove(go.transform);
				roots.Remove(go);
				MarkDestroyed(go);
			} else if (obj is Component c) {
				c.gameObject.components.Remove(c);
				c.destroyed = true;
				if (c is MonoBehaviour b) StopCoroutines(b);
			} else {
				obj.destroyed = true;
			}
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) {
				c.destroyed = true;
				if (c is MonoBehaviour b) StopCoroutines(b);
			}
			foreach (Transform child in go.transform.children.ToArray()) MarkDestroyed(child.gameObject);
		}

		/// <summary>
		/// Copies a GameObject hierarchy with its components: fields are copied, references into the
		/// copied hierarchy point at the copies, others are kept.
		/// </summary>
		internal static Object Instantiate(Object original)
		{
			// Only a GameObject or Component can be copied here: any other Object fails this cast,
			// while Unity's Instantiate copies it too.
			GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<(object, object)> pairs = new List<(object, object)>();
			Clone(source, map, pairs);
			foreach ((object from, object to) in pairs) {
				for (Type t = from.GetType(); t != typeof(object); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						f.SetValue(to, Remap(f.GetValue(from), map));
					}
				}
			}
			GameObject copy = (GameObject)map[source];
			copy.transform.m_Parent = null;
			copy.isAsset = false;
			copy.name = source.name + "(Clone)";
			roots.Add(copy);
			foreach ((object from, object to) in pairs) {
				if (to is Component c) {
					c.awoken = c.started = false;
					c.Created();
				}
			}
			if (loaded) Awaken(copy);
			return original is Component ? (Object)map[original] : copy;
		}

		static void Clone(GameObject go, Dictionary<object, object> map, List<(object, object)> pairs)
		{
			GameObject copy = (GameObject)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(GameObject));
			map[go] = copy;
			pairs.Add((go, copy));
			foreach (Component c in go.components) {
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				map[c] = cc;
				pairs.Add((c, cc));
			}
			foreach (Transform child in go.transform.children) Clone(child.gameObject, map, pairs);
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			if (map.TryGetValue(value, out object mapped)) return mapped;
			if (value is UnityEngine.Events.UnityEventBase e) return e.Clone(o => (Object)Remap(o, map));
			if (value is RectOffset r) return new RectOffset { left = r.left, right = r.right, top = r.top, bottom = r.bottom };
			if (value is Array a) {
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}
	}
}
