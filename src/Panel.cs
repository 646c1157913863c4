using UnityEngine;
using System.Collections;

/// <summary>
/// Base panel that slides and fades in and out; subclasses hook PanelOpened and PanelClosed.
/// </summary>
public class Panel : MonoBehaviour
{
	public bool allowTapToDismissPanel; // only relevant on iPad

	private bool touchStartedOnPanel;

	private Vector2 originalStartPosition;

	protected virtual void Awake()
	{
		// set panel to be ready for animation
		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		// Needs a CanvasGroup on the same object; the panel starts hidden so the first ShowPanel
		// can fade it in.
		canvasGroup.alpha = 0;
		gameObject.SetActive(false);
	}

	protected virtual void Start()
	{
		RectTransform rectTransform = GetComponent<RectTransform>();

		// set size on phone
		if (AppController.phone)
		{
			rectTransform.anchorMin = new Vector2(0, 0);
			rectTransform.anchorMax = new Vector2(1, 1);

			rectTransform.anchoredPosition = Vector2.zero;
			rectTransform.pivot = new Vector2(0.5f, 0.5f);

			rectTransform.offsetMin = new Vector2(0, 0);
			rectTransform.offsetMax = new Vector2(0, 0);
		}

		// set the final position for animation
		originalStartPosition = rectTransform.anchoredPosition;
	}

	private void Update()
	{
		if (AppController.tablet && allowTapToDismissPanel)
		{
			if (Input.touchCount > 0)
			{
				Touch t = Input.GetTouch(0);
				RectTransform rt = GetComponent<RectTransform>();

				if (t.phase == TouchPhase.Began)
				{
					if (RectTransformUtility.RectangleContainsScreenPoint(rt, t.position))
					{
						touchStartedOnPanel = true;
					}
				}
				else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					// if the tap was not on this panel or the touch was started on this touch, then close the panel
					if (!RectTransformUtility.RectangleContainsScreenPoint(rt, t.position) && !touchStartedOnPanel)
					{
						ClosePanel();
					}

					touchStartedOnPanel = false;
				}
			}
		}
	}

	public void ShowPanel()
	{
		gameObject.SetActive(true);

		if (!allowTapToDismissPanel)
		{
			// Panels that close with a tap outside don't show the modal background, so taps can
			// reach the rest of the screen.
			CanvasController.controller.modalPanelBackground.SetActive(true);
		}

		// A close still running would turn the panel off after it has opened.
		StopCoroutine("AnimatePanel");
		StartCoroutine("AnimatePanel", true);
	}

	public void ClosePanel()
	{
		CanvasController.controller.modalPanelBackground.SetActive(false);
		StartCoroutine("AnimatePanel", false);
	}

	protected virtual void PanelOpened()
	{
	}

	protected virtual void PanelClosed()
	{
	}

	private IEnumerator AnimatePanel(bool show)
	{
		// make sure we have the correct starting position after layout
		yield return new WaitForEndOfFrame();

		RectTransform rectTransform = GetComponent<RectTransform>();
		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();

		// work out the final position/alpha and set the anchor for animating
		Vector2 targetPosition = Vector2.zero;
		float targetAlpha = 0;

		if (show)
		{
			targetPosition = originalStartPosition;

			// Opening always starts 100 units below the rest position, so it slides up while
			// fading in.
			rectTransform.anchoredPosition = originalStartPosition + new Vector2(0, -100);
			canvasGroup.alpha = 0;

			targetAlpha = 1;
		}
		else
		{
			targetPosition = originalStartPosition + new Vector2(0, -100);
			targetAlpha = 0;
		}

		Vector2 startPosition = rectTransform.anchoredPosition;
		float startAlpha = canvasGroup.alpha;

		// now animate the move
		float animationTime = 0f;
		float animationDuration = 0.3f;
		float step = 0;

		while (animationTime < 1f)
		{
			animationTime += Time.deltaTime * (1f / animationDuration);
			step = Mathf.SmoothStep(0f, 1f, animationTime);

			rectTransform.anchoredPosition = Vector2.Lerp(startPosition, targetPosition, step);
			canvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, step);

			yield return null;
		}

		if (show)
		{
			PanelOpened();
		}
		else
		{
			PanelClosed();
			// The object is only deactivated after the fade, so the close animation can still be
			// seen.
			gameObject.SetActive(false);
		}
	}
}
