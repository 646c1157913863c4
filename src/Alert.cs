/*
 * Shows modal alerts made from a prefab under the main canvas, turning on the shared modal
 * background as each one starts and turning it off only when the last open alert closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Alert : MonoBehaviour {
	public Text title;
	public TextController textView;

	private static GameObject alertPrefab;

	void Start ()
	{
		CanvasController.controller.modalPanelBackground.SetActive(true);
	}
	
	void Update ()
	{
	
	}

	public void Close ()
	{
		// Another alert still open keeps the background.
		if (CanvasController.controller.GetComponentsInChildren<Alert>().Length == 1) {
			CanvasController.controller.modalPanelBackground.SetActive(false);
		}
		Destroy(transform.gameObject);
	}

	public static void ShowAlert (string title, string message)
	{
		// The prefab is loaded once and cached in a static field shared by every alert.
		if (alertPrefab == null) {
			alertPrefab = Resources.Load("Prefabs/Alert") as GameObject;
		}
		GameObject alertObject = Instantiate(alertPrefab);
		alertObject.transform.SetParent(CanvasController.controller.transform, false);
		
		Alert alert = alertObject.GetComponent<Alert>();
		alert.title.text = title;
		alert.textView.SetText(message);
	}
}
