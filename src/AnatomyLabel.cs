using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class AnatomyLabel : MonoBehaviour {

	private RectTransform rectTransform;
	public Text title;
	public Button button;

	public AnatomyObject targetObject;
	public Vector3 targetPoint;
	public Vector2 offset;
	private Vector2 targetPoint2D;
	private Vector2 totalOffset;

	private bool restrictWidth = false;

	public RectTransform arrow;
	private Vector2 arrowPosition;
	private bool positioned;

	private void Start () {
		rectTransform = GetComponent<RectTransform>();
		StartCoroutine("SetPositionAfterWaiting");
	}

	private void Update () {
		if (positioned) {
			SetPosition();
		}
	}

	// Wait a frame for the text to be set, then move towards the target.
	IEnumerator SetPositionAfterWaiting() {

		// Hide while we're waiting, so it doesn't flash in the wrong place.
		rectTransform.anchoredPosition = new Vector2(-500, -500);

		// Wait a frame.
		yield return 0;

		// All set!
		SetPosition();
		positioned = true;
	}

	private void SetPosition () {

		// If the width is over the max, restrict to the max width, and use a Layout Element to expand the height.
		if (!restrictWidth) {
			// Checked once: after the LayoutElement is enabled the flag stays set, so a label that
			// shrinks later keeps the restricted width.
			if (rectTransform.sizeDelta.x > 280) {
				LayoutElement layoutElement = GetComponent<LayoutElement>();
				layoutElement.enabled = true;
				restrictWidth = true;
			}
		}

		// Screen coordinates are divided by the canvas scale factor so the label works in canvas
		// units, matching anchoredPosition and sizeDelta.
		Vector3 screenPoint = Camera.main.WorldToScreenPoint(targetPoint) / CanvasController.controller.GetScaleFactor();
		targetPoint2D = new Vector2(screenPoint.x, screenPoint.y);

		float width = Screen.width / CanvasController.controller.GetScaleFactor();

		totalOffset = offset;

		// Constrain to the bounds of the view horizontally, putting 10 pixels of padding between label and edge.
		if (targetPoint2D.x - rectTransform.sizeDelta.x / 2 < 10) {
			// Shift right by the overflow. With target x 50 and width 200, the left edge is at
			// -50, so the offset becomes 60 and the edge lands at 10.
			totalOffset.x = 10 - (targetPoint2D.x - rectTransform.sizeDelta.x / 2);
		}
		if (targetPoint2D.x + rectTransform.sizeDelta.x / 2 > width - 10) {
			totalOffset.x = (width - 10) - (targetPoint2D.x + rectTransform.sizeDelta.x / 2);
		}

		// Arrow needs to be position accordingly.
		int topLimit = 60;
		if (AppController.phone) {
			topLimit += 50;
		}
		// The label sits above the target unless that would push it within topLimit of the top
		// edge; phones reserve 50 more units. Otherwise it flips below and the arrow turns to
		// point up.
		if (targetPoint2D.y + offset.y < Screen.height / CanvasController.controller.GetScaleFactor() - topLimit) {
			totalOffset.y = 40 + offset.y;
			arrow.localRotation = Quaternion.Euler(0, 0, 90);
			arrowPosition.y = -50;
		} else {
			totalOffset.y = -40 - offset.y;
			arrow.localRotation = Quaternion.Euler(0, 0, 270);
			arrowPosition.y = 82;
		}

		// Keeps the arrow within the label: the horizontal shift is capped at half the width minus
		// 20. A width of 0 before layout would make the cap negative, so it is skipped.
		if (rectTransform.sizeDelta.x > 0) {
			if (totalOffset.x > rectTransform.sizeDelta.x / 2 - 20) {
				totalOffset.x = rectTransform.sizeDelta.x / 2 - 20;
			}
			if (totalOffset.x < -(rectTransform.sizeDelta.x / 2 - 20)) {
				totalOffset.x = -(rectTransform.sizeDelta.x / 2 - 20);
			}
		}

		rectTransform.anchoredPosition = targetPoint2D + totalOffset;

		// The arrow's x is relative to the label, so it keeps pointing at the target after the
		// label has been shifted to stay on screen.
		arrowPosition.x = targetPoint2D.x - rectTransform.anchoredPosition.x;
		arrow.anchoredPosition = arrowPosition;
	}

	public void MenuButtonPressed () {

		List<string> items = new List<string>();
		List<UnityAction> actions = new List<UnityAction>();

		items.Add("Show Info");
		actions.Add( delegate {
			AnatomyController.controller.ShowInfoForObject(targetObject);
		} );

		items.Add("Hide Object");
		actions.Add( delegate {
			AnatomyController.controller.HideObject(targetObject);
		} );

		items.Add("Isolate Object");
		actions.Add( delegate {
			AnatomyController.controller.IsolateObject(targetObject);
		} );

		// The menu opens at the pointer in raw screen pixels, not divided by the scale factor.
		Vector2 pointerPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

		PopupMenu.ShowMenu(string.Empty, items.ToArray(), actions.ToArray(), AppController.controller.images, pointerPosition);

	}

	public void SetButtonHidden () {
		// Turns off the label's own Button as well as hiding the menu button; right padding is
		// reduced to 10 to fill the space the button used.
		GetComponent<Button>().enabled = false;
		button.gameObject.SetActive(false);
		title.alignment = TextAnchor.MiddleCenter;
		HorizontalLayoutGroup layout = GetComponent<HorizontalLayoutGroup>();
		RectOffset padding = layout.padding;
		padding.right = 10;
		layout.padding = padding;
	}

}
