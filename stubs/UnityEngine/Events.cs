// Stand-in for the Unity engine: UnityEvent with persistent (inspector-wired) and runtime listeners,
// and the event system that hands taps to the topmost UI element.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		/// <summary>A call wired in the scene: a method on a target, by name, with an optional fixed argument.</summary>
		internal class PersistentCall
		{
			public Object target;
			public string method;
			public Object argument;
		}

		internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

		public void AddPersistentListener(Object target, string method, Object argument = null)
		{
			persistentCalls.Add(new PersistentCall { target = target, method = method, argument = argument });
		}

		protected void InvokePersistent(object dynamicArgument)
		{
			foreach (PersistentCall call in persistentCalls.ToArray()) {
				if (call.target == null) continue;
				MethodInfo m = Runtime.FindMethod(call.target.GetType(), call.method);
				object[] args = m.GetParameters().Length == 0 ? null : new object[] { call.argument != null ? call.argument : dynamicArgument };
				try {
					m.Invoke(call.target, args);
				} catch (TargetInvocationException e) {
					Debug.LogException(e.InnerException);
				}
			}
		}

		internal UnityEventBase Clone(Func<Object, Object> remap)
		{
			UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (PersistentCall call in persistentCalls) {
				copy.persistentCalls.Add(new PersistentCall { target = remap(call.target), method = call.method, argument = remap(call.argument) });
			}
			return copy;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveAllListeners() => calls.Clear();

		public void Invoke()
		{
			InvokePersistent(null);
			foreach (UnityAction call in calls.ToArray()) call();
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void RemoveAllListeners() => calls.Clear();

		public void Invoke(T0 arg0)
		{
			InvokePersistent(arg0);
			foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class BaseEventData
	{
		/// <summary>
		/// This stub ignores the event system argument, whereas Unity's BaseEventData keeps it.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position;
		public bool dragging;
		/// <summary>
		/// This stub always returns null, whereas Unity returns the camera recorded for the press
		/// raycast.
		/// </summary>
		public Camera pressEventCamera => null;
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; internal set; }

		/// <summary>When set by the host, the next tap presses this object wherever it lands.</summary>
		internal GameObject forcedTarget;
		GameObject pressed, downHandler;
		Vector2 pressPosition;
		bool dragging;

		internal override void Created() => current = this;

		/// <summary>Every active raycast-target graphic under the point, topmost first.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			List<(int, int, GameObject)> found = new List<(int, int, GameObject)>();
			int order = 0;
			foreach (GameObject root in Runtime.roots.ToArray()) {
				Canvas canvas = root.GetComponent<Canvas>();
				if (canvas == null || !canvas.isActiveAndEnabled) continue;
				Collect(root, eventData.position, canvas.sortingOrder, ref order, found);
			}
			found.Sort((a, b) => a.Item1 != b.Item1 ? b.Item1.CompareTo(a.Item1) : b.Item2.CompareTo(a.Item2));
			foreach ((int, int, GameObject) f in found) raycastResults.Add(new RaycastResult { gameObject = f.Item3 });
		}

		static void Collect(GameObject go, Vector2 point, int sortingOrder, ref int order, List<(int, int, GameObject)> found)
		{
			if (!go.activeInHierarchy) return;
			CanvasGroup group = go.GetComponent<CanvasGroup>();
			if (group != null && group.enabled && !group.blocksRaycasts) return;
			Graphic graphic = go.GetComponent<Graphic>();
			if (graphic != null && graphic.enabled && graphic.raycastTarget && go.transform is RectTransform rt && RectTransformUtility.RectangleContainsScreenPoint(rt, point)) {
				found.Add((sortingOrder, order++, go));
			}
			foreach (Transform child in go.transform) Collect(child.gameObject, point, sortingOrder, ref order, found);
		}

		static GameObject Find<T>(GameObject go)
		{
			for (Transform t = go == null ? null : go.transform; t != null; t = t.parent) {
				if (t.GetComponent<T>() != null) return t.gameObject;
			}
			return null;
		}

		GameObject Hit(Vector2 position)
		{
			List<RaycastResult> results = new List<RaycastResult>();
			RaycastAll(new PointerEventData(this) { position = position }, results);
			return results.Count > 0 ? results[0].gameObject : null;
		}

		/// <summary>Hands the first touch to the UI: pointer down and up handlers, then Button and Toggle clicks.</summary>
		internal void Process()
		{
			// This stub handles only the first touch and never reads the mouse, whereas Unity's
			// input modules process every touch.
			if (Input.touchCount == 0) return;
			Touch touch = Input.GetTouch(0);
			PointerEventData data = new PointerEventData(this) { position = touch.position };
			if (touch.phase == TouchPhase.Began) {
				GameObject hit = forcedTarget != null ? forcedTarget : Hit(touch.position);
				pressPosition = touch.position;
				dragging = false;
				downHandler = Find<IPointerDownHandler>(hit);
				pressed = Find<Selectable>(hit);
				if (downHandler != null) downHandler.GetComponent<IPointerDownHandler>().OnPointerDown(data);
			} else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
				// The 10-pixel drag threshold is fixed here, whereas Unity reads it from
				// EventSystem.pixelDragThreshold.
				if (Vector2.Distance(touch.position, pressPosition) >= 10) dragging = true;
			} else {
				data.dragging = dragging || Vector2.Distance(touch.position, pressPosition) >= 10;
				GameObject handler = Find<IPointerUpHandler>(downHandler);
				if (handler != null) handler.GetComponent<IPointerUpHandler>().OnPointerUp(data);
				GameObject release = forcedTarget != null ? forcedTarget : Find<Selectable>(Hit(touch.position));
				if (!data.dragging && pressed != null && release == pressed) Click(pressed);
				pressed = downHandler = forcedTarget = null;
			}
		}

		/// <summary>
		/// This stub presses Button and Toggle directly instead of going through
		/// IPointerClickHandler as Unity does, so only these two components respond to a tap.
		/// </summary>
		static void Click(GameObject target)
		{
			Button button = target.GetComponent<Button>();
			if (button != null && button.interactable && button.isActiveAndEnabled) button.onClick.Invoke();
			Toggle toggle = target.GetComponent<Toggle>();
			if (toggle != null && toggle.interactable && toggle.isActiveAndEnabled) toggle.isOn = !toggle.isOn;
		}
	}
}
