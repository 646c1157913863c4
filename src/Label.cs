/*
 * Places a text caption beside the screen position of a two-point world-space line's end point and
 * keeps it there every frame, flipping sides as the view turns. The caption's position and
 * GetEndPoint follow the points read from the LineRenderer in Start, while SetLinePoints writes
 * only to the renderer.
 */
using UnityEngine;
using UnityEngine.UI;

public class Label : MonoBehaviour
{
    private Text labelText;
    private RectTransform labelRectTransform;
    private bool labelRightPosition;
    private LineRenderer lineRenderer;
    private Vector3 lineStartPoint;
    private Vector3 lineEndPoint;


    void Start()
    {
        labelText = GetComponent<Text>();
        labelRectTransform = GetComponent<RectTransform>();
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.startWidth = 0.002f;
        lineRenderer.endWidth = 0.002f;


        lineStartPoint = lineRenderer.GetPosition(0);
        lineEndPoint = lineRenderer.GetPosition(1);

        // Dividing by the canvas scale factor turns screen pixels into canvas units.
        Vector3 labelScreenStartPoint = Camera.main.WorldToScreenPoint(lineStartPoint) / CanvasController.controller.GetScaleFactor();
        Vector3 labelScreenEndPoint = Camera.main.WorldToScreenPoint(lineEndPoint) / CanvasController.controller.GetScaleFactor();

        // If the line runs rightward on screen, the pivot goes to the left edge so the text
        // extends away from the line, 5 units right of the end; otherwise it extends leftward.
        // Start x 400 and end x 500 put the caption's left edge at x 505, 12 units below the end.
        if (labelScreenStartPoint.x < labelScreenEndPoint.x)
        {
            labelRectTransform.pivot = new Vector2(0, labelRectTransform.pivot.y);
            labelRightPosition = true;
        }
        else
        {
            labelRectTransform.pivot = new Vector2(1, labelRectTransform.pivot.y);
            labelRightPosition = false;
        }

        labelRectTransform.anchoredPosition = new Vector2(labelScreenEndPoint.x + (labelRightPosition ? 5 : -5), labelScreenEndPoint.y - 12);
    }


	void Update()
    {
        Vector3 dirToCam = (CameraController.controller.transform.position - lineEndPoint).normalized;
        // The caption is hidden while any collider lies on the ray from the end point toward the
        // camera.
        labelText.enabled = !Physics.Raycast(lineEndPoint, dirToCam);

        Vector3 labelScreenStartPoint = Camera.main.WorldToScreenPoint(lineStartPoint) / CanvasController.controller.GetScaleFactor();
        Vector3 labelScreenEndPoint = Camera.main.WorldToScreenPoint(lineEndPoint) / CanvasController.controller.GetScaleFactor();

        if (labelScreenStartPoint.x < labelScreenEndPoint.x)
        {
            // The pivot is rewritten only when the side flips.
            if (labelRightPosition == false)
            {
                labelRectTransform.pivot = new Vector2(0, labelRectTransform.pivot.y);
                labelRightPosition = true;
            }
        }
        else
        {
            if (labelRightPosition == true)
            {
                labelRectTransform.pivot = new Vector2(1, labelRectTransform.pivot.y);
                labelRightPosition = false;
            }
        }

        labelRectTransform.anchoredPosition = new Vector2(labelScreenEndPoint.x + (labelRightPosition ? 5 : -5), labelScreenEndPoint.y - 12);
	}


    public void SetText(string text)
    {
        Text textLabel = GetComponent<Text>();
        textLabel.text = text;
    }


    public void SetLinePoints(Vector3 startPoint, Vector3 endPoint)
    {
        LineRenderer lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.SetPositions(new Vector3[]{startPoint, endPoint});
    }


    public Vector3 GetEndPoint()
    {
        return lineEndPoint;
    }
}
