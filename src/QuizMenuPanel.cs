/*
 * Lets the user pick anatomy systems with toggles and hands the matching objects to a quiz panel
 * chosen for the device. Start picks the phone or tablet quiz panel and collects every Toggle
 * under this panel. PrepareQuiz turns the ticked toggles into system names, filters the anatomy
 * objects by them, drops right-side ones and closes the panel half a second later. When the close
 * animation ends, PanelClosed starts the quiz with that list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class QuizMenuPanel : Panel
{
	public QuizPanel phoneQuizPanel;
	public QuizPanel tabletQuizPanel;

	private QuizPanel quizPanel;

	private List<Toggle> quizMenuToggleButtons;

	private List<AnatomyObject> validObjectList;

	protected override void Start()
	{
		base.Start();

		if (AppController.phone)
		{
			quizPanel = phoneQuizPanel;
		}
		else if (AppController.tablet)
		{
			quizPanel = tabletQuizPanel;
		}

		quizMenuToggleButtons = new List<Toggle>();
		validObjectList = new List<AnatomyObject>();

		FindToggleButtons(transform);
	}

	// recurively find any toggle buttons on this panel
	private void FindToggleButtons(Transform t)
	{
		Toggle toggle = t.GetComponent<Toggle>();
		if (toggle != null)
		{
			quizMenuToggleButtons.Add(toggle);
		}

		foreach (Transform child in t)
		{
			FindToggleButtons(child);
		}
	}

	public void PrepareQuiz()
	{
		// get the list of selected object types
		List<string> objectTypes = new List<string>();

		foreach (Toggle toggle in quizMenuToggleButtons)
		{
			if (toggle.isOn)
			{
				// The type is the text between the first "(" and the first ")" of the toggle's
				// name, so "Toggle (Skeletal)" gives "Skeletal"; toggles with the same type are
				// counted once.
				int indexStart = toggle.name.IndexOf("(") + 1;
				int indexEnd = toggle.name.IndexOf(")");
				string type = toggle.name.Substring(indexStart, (indexEnd - indexStart));

				if (!objectTypes.Contains(type))
				{
					objectTypes.Add(type);
				}
			}
		}

		if (objectTypes.Count == 0)
		{
			Alert.ShowAlert("Quiz", "Select at least one system.");
			return;
		}

		// see which objects in the list have a system type that was selected
		validObjectList.Clear();

		foreach (AnatomyObject anatomyObject in AnatomyController.controller.objectList)
		{
			if (objectTypes.Contains(anatomyObject.system))
			{
				validObjectList.Add(anatomyObject);
			}
		}

		if (validObjectList.Count == 0)
		{
			Alert.ShowAlert("Quiz", "There aren't any objects available for that selection.");
			return;
		}

		Debug.Log("Quiz selected types: " + objectTypes.Count + ", valid objects: " + validObjectList.Count);

		// This gets the full list, before right-side objects are taken out of the quiz list below.
		AnatomyController.controller.SetObjectsVisible(validObjectList);

		// remove anything on the right side
		for (int i = validObjectList.Count - 1; i >= 0 ; i--)
		{
			if (validObjectList[i].position == AnatomyObject.Position.Right)
			{
				validObjectList.RemoveAt(i);
			}
		}

		// close info panels and menu
		CanvasController.controller.contentPanel.CloseInfoView();
		CanvasController.controller.SetSubtitle(string.Empty);

		Invoke("ClosePanel", 0.5f);
	}

	protected override void PanelClosed()
	{
		// start up the quiz panel
		if (validObjectList.Count == 0)
		{
			// The list is empty when the panel is closed without a successful PrepareQuiz, so no
			// quiz starts.
			return;
		}

		quizPanel.StartQuiz(validObjectList);

		// Clearing the list stops a later close from starting the same quiz again.
		validObjectList.Clear();
	}
}
