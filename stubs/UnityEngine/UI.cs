// Stand-in for the Unity engine: the UI components the scripts use, kept as data. Text lays out one
// character box per character of its text so that tap positions can be matched to characters.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Canvas : Behaviour
	{
		public int sortingOrder;
		/// <summary>
		/// Read-only in this stub and always the screen width over the scaler's reference width, or
		/// 1 with no scaler; in Unity the property is settable and a CanvasScaler sets it according
		/// to its scale mode.
		/// </summary>
		public float scaleFactor
		{
			get
			{
				UI.CanvasScaler scaler = GetComponent<UI.CanvasScaler>();
				return scaler == null ? 1 : Screen.width / scaler.referenceResolution.x;
			}
		}
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public struct UICharInfo
	{
		public Vector2 cursorPos;
		public float charWidth;
	}

	public class TextGenerator
	{
		public IList<UICharInfo> characters = new List<UICharInfo>();
	}

	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);

		/// <summary>
		/// The camera argument is ignored and the point is compared with the axis-aligned bounds of
		/// the world corners as they are; Unity uses the camera to project the rectangle when one
		/// is given.
		/// </summary>
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector3[] c = new Vector3[4];
			rect.GetWorldCorners(c);
			float minX = Math.Min(Math.Min(c[0].x, c[1].x), Math.Min(c[2].x, c[3].x)), maxX = Math.Max(Math.Max(c[0].x, c[1].x), Math.Max(c[2].x, c[3].x));
			float minY = Math.Min(Math.Min(c[0].y, c[1].y), Math.Min(c[2].y, c[3].y)), maxY = Math.Max(Math.Max(c[0].y, c[1].y), Math.Max(c[2].y, c[3].y));
			return screenPoint.x >= minX && screenPoint.x <= maxX && screenPoint.y >= minY && screenPoint.y <= maxY;
		}
	}

	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard current;
		public static bool visible { get; internal set; }
		public string text = string.Empty;
		public bool done, wasCanceled, active = true;

		public static TouchScreenKeyboard Open(string text)
		{
			current = new TouchScreenKeyboard { text = text ?? string.Empty };
			visible = true;
			return current;
		}

		internal static void Reset() { current = null; visible = false; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public bool raycastTarget = true;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Text : Graphic
	{
		string m_Text = string.Empty;
		public int fontSize = 14;
		public TextAnchor alignment;

		public string text { get => m_Text; set => m_Text = value ?? string.Empty; }

		/// <summary>
		/// One box per character, fontSize/2 wide and fontSize+2 tall, line by line inside the rect:
		/// x is from the pivot, y from the top, in screen pixels. Rich-text tags take no width.
		/// </summary>
		public TextGenerator cachedTextGenerator
		{
			get
			{
				// A new generator is built on every read here, whereas Unity caches it and
				// measures each glyph from the font.
				TextGenerator generator = new TextGenerator();
				RectTransform rt = rectTransform;
				Canvas canvas = null;
				for (Transform t = transform; t != null && canvas == null; t = t.parent) canvas = t.GetComponent<Canvas>();
				float scale = canvas == null ? 1 : canvas.scaleFactor;
				Rect r = rt.rect;
				float charWidth = fontSize * 0.5f, lineHeight = fontSize + 2, x = 0;
				int line = 0, tagEnd = -1;
				for (int i = 0; i < m_Text.Length; i++) {
					char ch = m_Text[i];
					if (ch == '<' && i > tagEnd) {
						int close = m_Text.IndexOf('>', i);
						if (close > i && m_Text.IndexOf(' ', i, close - i) < 0) tagEnd = close;
					}
					float width = (i <= tagEnd || ch == '\n') ? 0 : charWidth;
					if (width > 0 && x + width > r.width && x > 0) { line++; x = 0; }
					generator.characters.Add(new UICharInfo { cursorPos = new Vector2(r.x + x, -line * lineHeight) * scale, charWidth = width * scale });
					x += width;
					if (ch == '\n') { line++; x = 0; }
				}
				return generator;
			}
		}
	}

	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, disabledColor;
		public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = new Color(0.78f, 0.78f, 0.78f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public ColorBlock colors = ColorBlock.defaultColorBlock;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool m_IsOn;

		public bool isOn
		{
			get => m_IsOn;
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		protected TouchScreenKeyboard m_Keyboard;
		string m_Text = string.Empty;

		public string text
		{
			get => m_Text;
			set { value = value ?? string.Empty; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); }
		}

		public void ActivateInputField()
		{
			m_Keyboard = TouchScreenKeyboard.Open(m_Text);
		}

		/// <summary>Runs after Update each frame: takes the keyboard's text, and lets go of it once done or cancelled.</summary>
		internal void UpdateKeyboard()
		{
			if (m_Keyboard == null) return;
			text = m_Keyboard.text;
			if (m_Keyboard.done || m_Keyboard.wasCanceled) {
				m_Keyboard.active = false;
				m_Keyboard = null;
			}
		}

		internal TouchScreenKeyboard keyboard => m_Keyboard;
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public float verticalNormalizedPosition = 1;
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800, 600);
	}

	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout;
	}

	/// <summary>
	/// Stacks its active children from its top edge down, in sibling order, each at padding.left and
	/// keeping its own size; a child whose LayoutElement ignores layout stays where it is. With a
	/// ContentSizeFitter beside it, its height follows the stack. Runs once a frame, before drawing.
	/// </summary>
	public class VerticalLayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();

		internal void SetLayout()
		{
			float y = 0;
			foreach (Transform child in transform) {
				LayoutElement element = child.GetComponent<LayoutElement>();
				if (!child.gameObject.activeSelf || (element != null && element.ignoreLayout)) continue;
				RectTransform rt = (RectTransform)child;
				Vector2 size = rt.sizeDelta;
				rt.anchorMin = rt.anchorMax = new Vector2(0, 1);
				// Only padding.left is applied; the stack starts at the very top with no gap
				// between children, whereas Unity's group also applies padding.top and spacing.
				rt.anchoredPosition = new Vector2(padding.left + rt.pivot.x * size.x, -y - (1 - rt.pivot.y) * size.y);
				y += size.y;
			}
			RectTransform self = (RectTransform)transform;
			if (GetComponent<ContentSizeFitter>() != null) self.sizeDelta = new Vector2(self.sizeDelta.x, y);
		}
	}

	public class ContentSizeFitter : UIBehaviour { }

	public class HorizontalLayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();
	}
}
