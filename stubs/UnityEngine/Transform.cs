// Stand-in for the Unity engine: Transform hierarchy and RectTransform layout. A screen-overlay
// canvas's root RectTransform covers the screen in pixels, scaled by the canvas scale factor.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		internal void CopyFrom(Transform t)
		{
			m_Parent = t.m_Parent;
			children = t.children;
			m_LocalPosition = t.m_LocalPosition;
			m_LocalRotation = t.m_LocalRotation;
			m_LocalScale = t.m_LocalScale;
			foreach (Transform child in children) child.m_Parent = this;
			if (m_Parent != null) m_Parent.children[m_Parent.children.IndexOf(t)] = this;
		}

		public Transform parent { get => m_Parent; set => SetParent(value, true); }

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			if (m_Parent != null) m_Parent.children.Remove(this);
			else Runtime.roots.Remove(gameObject);
			m_Parent = p;
			if (p != null) p.children.Add(this);
			else Runtime.roots.Add(gameObject);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_LocalScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
			if (!wasActive && gameObject.activeInHierarchy && Runtime.loaded) Runtime.Awaken(gameObject);
			if (wasActive && !gameObject.activeInHierarchy) Runtime.StopInactiveCoroutines();
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public int GetSiblingIndex() => m_Parent == null ? 0 : m_Parent.children.IndexOf(this);
		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place in this stub, while Unity also reorders root
			// objects within their scene.
			if (m_Parent == null) return;
			m_Parent.children.Remove(this);
			m_Parent.children.Insert(Mathf.Clamp(index, 0, m_Parent.children.Count), this);
		}
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public virtual Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
		public virtual Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

		public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);

		public Vector3 position
		{
			get => m_Parent == null ? localPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(localPosition);
			set => localPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value);
		}

		public Quaternion rotation
		{
			get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
			set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPosition, m_LocalRotation, localScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public void Translate(Vector3 translation) => Translate(translation, Space.Self);

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.Self ? rotation * translation : translation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
		}

	}

	public class RectTransform : Transform
	{
		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition;
		Vector2 m_SizeDelta = new Vector2(100, 100);

		public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
		public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
		public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

		Canvas RootCanvas => m_Parent is RectTransform ? null : GetComponent<Canvas>();

		public Vector2 sizeDelta
		{
			get { Canvas c = RootCanvas; return c != null ? new Vector2(Screen.width, Screen.height) / c.scaleFactor : m_SizeDelta; }
			set => m_SizeDelta = value;
		}

		Vector2 ParentSize => m_Parent is RectTransform p ? p.rect.size : Vector2.zero;

		public Rect rect
		{
			get
			{
				Vector2 size = ParentSize * (m_AnchorMax - m_AnchorMin) + sizeDelta;
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		public override Vector3 localPosition
		{
			get
			{
				Canvas c = RootCanvas;
				if (c != null) return new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
				if (!(m_Parent is RectTransform p)) return base.localPosition;
				Rect pr = p.rect;
				Vector2 min = new Vector2(pr.x + m_AnchorMin.x * pr.width, pr.y + m_AnchorMin.y * pr.height);
				Vector2 max = new Vector2(pr.x + m_AnchorMax.x * pr.width, pr.y + m_AnchorMax.y * pr.height);
				Vector2 reference = new Vector2(min.x + (max.x - min.x) * m_Pivot.x, min.y + (max.y - min.y) * m_Pivot.y);
				Vector2 p2 = reference + anchoredPosition;
				return new Vector3(p2.x, p2.y, m_LocalPosition.z);
			}
			set
			{
				if (m_Parent is RectTransform && RootCanvas == null) {
					Vector3 current = localPosition;
					anchoredPosition += new Vector2(value.x - current.x, value.y - current.y);
					m_LocalPosition.z = value.z;
				} else {
					base.localPosition = value;
				}
			}
		}

		public override Vector3 localScale
		{
			get { Canvas c = RootCanvas; return c != null ? Vector3.one * c.scaleFactor : m_LocalScale; }
			set => m_LocalScale = value;
		}

		public Vector2 offsetMin
		{
			get => anchoredPosition - (sizeDelta * m_Pivot);
			set
			{
				Vector2 max = offsetMax;
				m_SizeDelta = max - value;
				anchoredPosition = value + (m_SizeDelta * m_Pivot);
			}
		}

		public Vector2 offsetMax
		{
			get => anchoredPosition + (sizeDelta * (Vector2.one - m_Pivot));
			set
			{
				Vector2 min = offsetMin;
				m_SizeDelta = value - min;
				anchoredPosition = min + (m_SizeDelta * m_Pivot);
			}
		}

		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			Matrix4x4 m = localToWorldMatrix;
			corners[0] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0));
			corners[1] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0));
			corners[2] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0));
			corners[3] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0));
		}
	}
}
