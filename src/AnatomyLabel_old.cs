/*
 * Keeps a label attached to a point in the 3D scene. Each frame, Update converts targetPoint into
 * canvas units and picks a side for the label. It then places the root offset units away on that
 * side and stretches the connecting line across the gap. SetDirection re-anchors the label child
 * (index 1) and rotates the line child (index 0) whenever the side changes, so Awake must cache
 * both children before its first call. The controls area switches between heights 30 and 60,
 * either at once or over 0.3 s, and the action methods pass targetObject to AnatomyController.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class AnatomyLabel_old : MonoBehaviour {

	public enum Direction { Top, Bottom, Left, Right }

	/// <summary>
	/// Distance in canvas units between the target and the label root; it stays 0 when neither
	/// phone nor tablet is set, leaving the root on the target.
	/// </summary>
	private int offset;

	public AnatomyObject targetObject;
	public Vector3 targetPoint;
	public Vector2 targetPoint2D;
	public Direction direction;
	public Text title;
	public Button controlButton;
	public Button infoButton;
	public Button hideButton;
	public Button isolateButton;

	private RectTransform rectTransform;

	private Transform label;
	private RectTransform labelRectTransform;

	private Transform line;
	private RectTransform lineRectTransform;

	private bool controlsVisible;

	/// <summary>
	/// Minimum canvas-unit space above the target before the label flips below it; 0 when neither
	/// device flag is set.
	/// </summary>
	private int topLimit;

	private void Awake () {
		controlsVisible = true;

		rectTransform = GetComponent<RectTransform>();

		line = transform.GetChild(0);
		lineRectTransform = line.GetComponent<RectTransform>();

		label = transform.GetChild(1);
		labelRectTransform = label.GetComponent<RectTransform>();

		// Applies the serialized direction's anchors up front, because Update only calls
		// SetDirection again when the chosen side differs.
		SetDirection(direction);

		if (AppController.phone) {
			offset = 50;
		} else if (AppController.tablet) {
			offset = 100;
		}

		if (AppController.phone) {
			topLimit = 120;
		} else if (AppController.tablet) {
			topLimit = 160;
		}
	}

	private void Update () {
		// Dividing by the canvas scale factor turns screen pixels into canvas units, the same
		// units anchoredPosition uses.
		Vector3 screenPoint = Camera.main.WorldToScreenPoint(targetPoint) / CanvasController.controller.GetScaleFactor();
		targetPoint2D = new Vector2(screenPoint.x, screenPoint.y);

		// Switch direction depending on whether the space is off screen.
		if (Screen.height / CanvasController.controller.GetScaleFactor() - targetPoint2D.y < topLimit) {
			// This test runs first, so it beats the side checks: with the tablet limit of 160 and
			// a canvas height of 768, a target at y 700 leaves 68 units and the label goes Bottom
			// even near a side edge.
			if (direction != Direction.Bottom) {
				SetDirection(Direction.Bottom);
			}
		} else if (targetPoint2D.x < 110) {
			// Within 110 units of the left edge the label sits to the right of the target; within
			// 110 of the right edge it sits to the left.
			if (direction != Direction.Right) {
				SetDirection(Direction.Right);
			}
		} else if (Screen.width / CanvasController.controller.GetScaleFactor() - targetPoint2D.x < 110) {
			if (direction != Direction.Left) {
				SetDirection(Direction.Left);
			}
		} else {
			if (direction != Direction.Top) {
				SetDirection(Direction.Top);
			}
		}

		if (direction == Direction.Top) {
			rectTransform.anchoredPosition = new Vector2(targetPoint2D.x, targetPoint2D.y + offset);
		} else if (direction == Direction.Bottom) {
			rectTransform.anchoredPosition = new Vector2(targetPoint2D.x, targetPoint2D.y - offset);
		} else if (direction == Direction.Left) {
			rectTransform.anchoredPosition = new Vector2(targetPoint2D.x - offset, targetPoint2D.y);
		} else if (direction == Direction.Right) {
			rectTransform.anchoredPosition = new Vector2(targetPoint2D.x + offset, targetPoint2D.y);
		}

		// The root is moved straight along one axis, so this distance equals offset (100 on
		// tablet) and the line exactly spans the gap to the target.
		Vector2 lineSize = lineRectTransform.sizeDelta;
		lineSize.x = Vector2.Distance(rectTransform.anchoredPosition, targetPoint2D);
		lineRectTransform.sizeDelta = lineSize;
	}

	public void SetDirection (Direction direction) {
		this.direction = direction;

		if (this.direction == Direction.Top) {

			// Anchoring the label's bottom centre at the root makes it extend upward, away from
			// the target, while the line is turned to lie along the vertical gap.
			labelRectTransform.anchorMin = new Vector2(0.5f, 0);
			labelRectTransform.anchorMax = new Vector2(0.5f, 0);
			labelRectTransform.pivot = new Vector2(0.5f, 0);
			labelRectTransform.anchoredPosition = new Vector2(0, -2);

			lineRectTransform.anchoredPosition = new Vector2(-1, 0);
			lineRectTransform.localEulerAngles = new Vector3(0, 0, 270);

		} else if (this.direction == Direction.Bottom) {

			labelRectTransform.anchorMin = new Vector2(0.5f, 1);
			labelRectTransform.anchorMax = new Vector2(0.5f, 1);
			labelRectTransform.pivot = new Vector2(0.5f, 1);
			labelRectTransform.anchoredPosition = new Vector2(0, 2);

			lineRectTransform.anchoredPosition = new Vector2(-1, 0);
			lineRectTransform.localEulerAngles = new Vector3(0, 0, 90);

		} else if (this.direction == Direction.Left) {

			// Left and Right anchor the label's right or left middle edge at the root so it
			// extends away from the target, with the line turned horizontal.
			labelRectTransform.anchorMin = new Vector2(1, 0.5f);
			labelRectTransform.anchorMax = new Vector2(1, 0.5f);
			labelRectTransform.pivot = new Vector2(1, 0.5f);
			labelRectTransform.anchoredPosition = new Vector2(5, 0);

			lineRectTransform.anchoredPosition = new Vector2(0, -1);
			lineRectTransform.localEulerAngles = new Vector3(0, 0, 0);

		} else if (this.direction == Direction.Right) {

			labelRectTransform.anchorMin = new Vector2(0, 0.5f);
			labelRectTransform.anchorMax = new Vector2(0, 0.5f);
			labelRectTransform.pivot = new Vector2(0, 0.5f);
			labelRectTransform.anchoredPosition = new Vector2(-5, 0);

			lineRectTransform.anchoredPosition = new Vector2(0, 1);
			lineRectTransform.localEulerAngles = new Vector3(0, 0, 180);

		}
	}

	/// <summary>
	/// Changes only the label child's width; its height stays under the control of the controls
	/// animation.
	/// </summary>
	public void SetWidth (float width) {
		labelRectTransform.sizeDelta = new Vector2(width, labelRectTransform.sizeDelta.y);
	}

	/// <summary>
	/// Shows or hides the control button and sets the title's right inset to 30 units when the
	/// button is shown or 6 when hidden, so the text does not run under it.
	/// </summary>
	public void SetControlsButtonVisible (bool value) {
		controlButton.gameObject.SetActive(value);

		RectTransform titleRect = title.GetComponent<RectTransform>();
		Vector2 offsetMax = titleRect.offsetMax;
		offsetMax.x = value ? -30 : -6;
		titleRect.offsetMax = offsetMax;
	}

	public void SetControlsVisible (bool visible) {
		SetControlsVisible(visible, true);
	}

	/// <summary>
	/// Stores the requested state first, because AnimateControls reads controlsVisible to pick its
	/// target height.
	/// </summary>
	public void SetControlsVisible (bool visible, bool animated) {
		controlsVisible = visible;

		if (animated) {
			// Started by name so a second toggle during the 0.3 s animation can stop the first
			// one; the new one runs from the current height.
			StopCoroutine("AnimateControls");
			StartCoroutine("AnimateControls");
		} else {
			labelRectTransform.sizeDelta = new Vector2(labelRectTransform.sizeDelta.x, controlsVisible ? 60 : 30);
		}
	}

	public void ToggleControlsVisible () {
		SetControlsVisible(!controlsVisible);
	}

	/// <summary>
	/// Eases the label child's height from its current value to 60 or 30. animationTime runs from 0
	/// to 1 over 0.3 s, so at 60 frames per second each frame adds about 0.056 and the loop ends
	/// after roughly 18 frames. SmoothStep clamps the last overshoot, so the height lands exactly
	/// on the target.
	/// </summary>
	private IEnumerator AnimateControls () {
		float animationTime = 0;
		float animationDuration = 0.3f;

		float currentHeight = labelRectTransform.sizeDelta.y;
		float targetHeight = controlsVisible ? 60 : 30;

		while (animationTime < 1) {
			animationTime += Time.deltaTime * (1 / animationDuration);
			float newHeight = Mathf.SmoothStep(currentHeight, targetHeight, animationTime);
			labelRectTransform.sizeDelta = new Vector2(labelRectTransform.sizeDelta.x, newHeight);
			yield return null;
		}
	}

	/// <summary>
	/// These three pass targetObject to the matching AnatomyController action.
	/// </summary>
	public void ShowInfo () {
		AnatomyController.controller.ShowInfoForObject(targetObject);
	}

	public void HideObject () {
		AnatomyController.controller.HideObject(targetObject);
	}

	public void IsolateObject () {
		AnatomyController.controller.IsolateObject(targetObject);
	}

	/// <summary>
	/// Takes the colour from the hide button's text and applies it to both the hide and isolate
	/// texts, with alpha 1 when enabled or 0.4 when disabled.
	/// </summary>
	public void SetDisplayButtonsEnabled (bool enabled) {
		Color color = hideButton.GetComponentInChildren<Text>().color;
		color.a = enabled ? 1 : 0.4f;

		hideButton.interactable = enabled;
		hideButton.GetComponentInChildren<Text>().color = color;

		isolateButton.interactable = enabled;
		isolateButton.GetComponentInChildren<Text>().color = color;
	}

}
