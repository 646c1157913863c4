/*
 * Lets the user draw coloured freehand strokes over the view with one finger. StartDrawing
 * activates the object, places it at the camera, locks camera control and object selection, and
 * slides the drawing toolbar in; Update turns each touch into a child LineRenderer stroke; Undo
 * and ClearDrawings destroy strokes with their material instances; FinishDrawing clears
 * everything, restores control and slides the toolbar out, after which the coroutine deactivates
 * the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DrawingController : MonoBehaviour {
	public GameObject drawingToolbar;
	public Button[] colorbuttons;
	public Button undoButton;
	public Button clearButton;

	/// <summary>
	/// Stroke being extended by the current touch; it is null between touches, so Moved events
	/// after Undo or a clear add no points.
	/// </summary>
	private LineRenderer currentLineRenderer;
	private List<Vector3> points;
	/// <summary>
	/// Screen position fed to ScreenToWorldPoint; z is the distance in front of the camera,
	/// starting at 1 and shrinking with each stroke.
	/// </summary>
	private Vector3 mousePosition;
	public Material lineMaterial;
	private Color selectedColor;

	
	void Start ()
	{
		points = new List<Vector3>();
		
		mousePosition = new Vector3(0, 0, 1);
		
		// Starts with the fifth colour button selected; its name must end in a digit, as SetColor
		// reads it.
		SetColor(colorbuttons[4]);
		
		RectTransform panelRectTransform = drawingToolbar.GetComponent<RectTransform>();
		// Parks the toolbar one width to the right so the show animation can slide it in to x = 0.
		panelRectTransform.anchoredPosition = new Vector2(panelRectTransform.sizeDelta.x, 0);
		drawingToolbar.SetActive(false);
		
		gameObject.SetActive(false);
	}
	
	void Update ()
	{
		if (Input.touchCount > 0) {
			Touch touch = Input.GetTouch(0);

			if (touch.phase == TouchPhase.Began) {
				// Touches that begin on UI, such as toolbar buttons, start no stroke.
				if (AppController.IsPointerOverUIObject()) {
					return;
				}

				points.Clear();
				
				// Move the drawings closer to the camera
				// This ensures that two overlapping drawings are in a clear order
				mousePosition.z -= 0.001f;
				
				GameObject lineObject = new GameObject();
				lineObject.transform.parent = transform;
				lineObject.name = "Line " + transform.childCount;
				// Layer 10 is for drawings (see Edit > Project Settings > Tags and Layers)
				lineObject.layer = 10;
				
				currentLineRenderer = lineObject.AddComponent<LineRenderer>();
				currentLineRenderer.material = lineMaterial;
				// Accessing material makes a per-stroke instance, so this colour does not change
				// earlier strokes. Undo and clear destroy it with the stroke.
				currentLineRenderer.material.color = selectedColor;
				currentLineRenderer.startWidth = 0.005f;
				currentLineRenderer.endWidth = 0.005f;

				undoButton.interactable = true;
				clearButton.interactable = true;
			}
			else if (touch.phase == TouchPhase.Moved && currentLineRenderer != null) {
				mousePosition.x = Input.mousePosition.x;
				mousePosition.y = Input.mousePosition.y;

				Vector3 point = Camera.main.ScreenToWorldPoint(mousePosition);
				points.Add(point);

				// The whole point list is sent again on every move, so each update of a stroke
				// costs more as the stroke grows.
				currentLineRenderer.positionCount = points.Count;
				currentLineRenderer.SetPositions(points.ToArray());
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				currentLineRenderer = null;
			}
		}
	}

	public void ClearDrawings ()
	{
		// Destroy all child game objects containing drawings, with their stroke materials
		for (int i = transform.childCount - 1; i >= 0; i--) {
			Destroy(transform.GetChild(i).GetComponent<LineRenderer>().sharedMaterial);
			Destroy(transform.GetChild(i).gameObject);
		}

		currentLineRenderer = null;
		points.Clear();
		// Resets the depth so the next stroke starts again at distance 1.
		mousePosition.z = 1;

		undoButton.interactable = false;
		clearButton.interactable = false;
	}

	public void Undo ()
	{
		if (transform.childCount == 0) {
			return;
		}

		// The count is read before Destroy; the child is only removed at the end of the frame, so
		// childCount would still include it afterwards.
		int count = transform.childCount;
		Transform lastChild = transform.GetChild(transform.childCount - 1);

		Destroy(lastChild.GetComponent<LineRenderer>().sharedMaterial);
		Destroy(lastChild.gameObject);

		currentLineRenderer = null;
		points.Clear();

		if (count - 1 == 0) {
			// After destroying the last child, there are no drawings
			undoButton.interactable = false;
			clearButton.interactable = false;
		}
	}
	
	public void StartDrawing ()
	{
		gameObject.SetActive(true);
		StartCoroutine("AnimateSetToolbarVisible", true);

		CanvasController.controller.SetToolbarVisible(false);
		CanvasController.controller.contentPanel.CloseInfoView();

		CameraController.controller.SetUserControlEnabled(false);

		AnatomyController.controller.objectSelectionEnabled = false;
		AnatomyController.controller.DeselectObjects();

		// Position the container at the camera position. The drawings are rendered in world space
		transform.position = CameraController.controller.transform.position;
		transform.rotation = CameraController.controller.transform.rotation;
		
		undoButton.interactable = false;
		clearButton.interactable = false;
	}

	public void FinishDrawing ()
	{
		ClearDrawings();

		CameraController.controller.SetUserControlEnabled(true);

		AnatomyController.controller.objectSelectionEnabled = true;

		StartCoroutine("AnimateSetToolbarVisible", false);
	}

	public void SetColor (Button selectedButton)
	{
		// The colour index is the last character of the button name minus one; e.g. a name ending
		// in 3 selects GetColor(2). Each button's first child is its check mark.
		string lastCharacter = selectedButton.name.Substring(selectedButton.name.Length - 1);
		int buttonNumber = int.Parse(lastCharacter);
		selectedColor = GetColor(buttonNumber - 1);
		
		foreach (Button colorButton in colorbuttons) {
			Transform check = colorButton.transform.GetChild(0);
			check.gameObject.SetActive(colorButton == selectedButton);
		}
	}

	/// <summary>
	/// Any index outside 0 to 6 falls through to the last colour.
	/// </summary>
	private Color GetColor (int colorNumber)
	{
		if (colorNumber == 0) {
			return new Color(1f, 0.098f, 0f);
		}
		else if (colorNumber == 1) {
			return new Color(1f, 1f, 0f);
		}
		else if (colorNumber == 2) {
			return new Color(0.48f, 0.89f, 0.11f);
		}
		else if (colorNumber == 3) {
			return new Color(0f, 0.66f, 0.87f);
		}
		else if (colorNumber == 4) {
			return new Color(0.1f, 0.38f, 0.85f);
		}
		else if (colorNumber == 5) {
			return new Color(1f, 0.4f, 1f);
		}
		else if (colorNumber == 6) {
			return new Color(0.61f, 0.61f, 0.61f);
		}
		else {
			return new Color(0.07f, 0.07f, 0.07f);
		}
	}

	private IEnumerator AnimateSetToolbarVisible (bool visible)
	{
		drawingToolbar.SetActive(true);

		if (visible == true) {
			// Wait for the main toolbar to move away
			yield return new WaitForSeconds(0.4f);
		}

		float animationTime = 0;
		float animationDuration = 0.4f;
		float step = 0;

		RectTransform drawingToolbarRectTransform = drawingToolbar.GetComponent<RectTransform>();
		Vector2 startPosition = drawingToolbarRectTransform.anchoredPosition;
		Vector2 targetPosition = new Vector2(visible ? 0 : drawingToolbarRectTransform.sizeDelta.x, startPosition.y);

		// animationTime runs from 0 to 1 over animationDuration seconds, eased by SmoothStep; e.g.
		// at 60 fps each frame adds about 0.042, so the slide takes roughly 24 frames.
		while (animationTime < 1) {
			animationTime += Time.deltaTime * (1 / animationDuration);
			step = Mathf.SmoothStep(0, 1, animationTime);
			drawingToolbarRectTransform.anchoredPosition = Vector2.Lerp(startPosition, targetPosition, step);

			yield return null;
		}

		drawingToolbarRectTransform.anchoredPosition = targetPosition;

		// Hiding ends by showing the main toolbar again and deactivating this object, which also
		// stops Update from drawing.
		if (visible == false) {
			CanvasController.controller.SetToolbarVisible(true);
			drawingToolbar.SetActive(false);
			gameObject.SetActive(false); // Always hide the object after the animation is complete
		}
	}
}
