/*
 * Shows a smoothed frame rate in the lower-left corner: Update moves an average frame time 10%
 * toward each new frame time, and OnGUI draws its reciprocal rounded to a whole number.
 */
using UnityEngine;
 
public class FPSCounter : MonoBehaviour {
	private string text = string.Empty;
	private float deltaTime;
	private float fps;
	private GUIStyle style;
	private Rect rect;
	
	void Start ()
	{
		style = new GUIStyle();
		style.alignment = TextAnchor.LowerLeft;
		style.fontSize = Screen.height * 2 / 120;
		style.normal.textColor = new Color(0.5f, 0.5f, 0.5f, 1);
		rect = new Rect(2, (Screen.height - 25), 100, 25);
	}

	void Update ()
	{
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}
	
	void OnGUI ()
	{
		fps = 1.0f / deltaTime;
		text = string.Format("{0:0.}", fps);
		rect.y = Screen.height - 25;
		GUI.Label(rect, text, style);
	}
}
