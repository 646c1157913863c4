/*
 * ShowInputDialog loads the dialog prefab from Resources, parents it under the object named
 * Canvas, and stores the title and callbacks before Start runs. Start wires both buttons to
 * handlers that run their callback, with OK receiving the field's text, and then destroy the
 * dialog. Either callback may be null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class InputDialog : MonoBehaviour
{
	public Text title;
	public InputField inputField;
	public Button okButton;
	public Button cancelButton;

	private Action<string> okButtonAction;
	private Action cancelButtonAction;

	private RectTransform panelTransform;
	private bool keyboardOpened;


	void Start()
	{
		panelTransform = title.transform.parent.GetComponent<RectTransform>();

		okButton.onClick.AddListener(okButtonPressed);
		cancelButton.onClick.AddListener(cancelButtonPressed);
	}


	void Update()
	{
		// Lifts the panel 200 units while the touch-screen keyboard is visible; keyboardOpened
		// makes each move happen once per show or hide rather than every frame.
		if(keyboardOpened == false && TouchScreenKeyboard.visible == true)
		{
			panelTransform.anchoredPosition = new Vector2(0f, 200f);
			keyboardOpened = true;
		}
		else if(keyboardOpened == true && TouchScreenKeyboard.visible == false)
		{
			panelTransform.anchoredPosition = new Vector2(0f, 0f);
			keyboardOpened = false;
		}
	}

	private void okButtonPressed()
	{
		if(okButtonAction != null)
		{
			okButtonAction(inputField.text);
		}

		Destroy(this.gameObject);
	}


	private void cancelButtonPressed()
	{
		if(cancelButtonAction != null)
		{
			cancelButtonAction();
		}

		Destroy(this.gameObject);
	}


	public static void ShowInputDialog(string title, Action<string> okAction, Action cancelAction)
	{
		GameObject canvas = GameObject.Find("Canvas");

		GameObject prefab = Resources.Load("Prefabs/InputDialog") as GameObject;
		GameObject instance = Instantiate(prefab);
		instance.transform.SetParent(canvas.transform, false);

		InputDialog dialog = instance.GetComponent<InputDialog>();
		dialog.title.text = title;
		dialog.okButtonAction = okAction;
		dialog.cancelButtonAction = cancelAction;
	}


}
