using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Collections;

/// <summary>
/// Multiple-choice quiz panel; questions come from the XML content file and each is asked once, in
/// random order, until none remain.
/// </summary>
public class MCQPanel : Panel
{
	public TextAsset quizContentFile;
	public Text questionText;
	public Button[] answerButtons;
	public Button nextQuestionButton;
	public Button explanationButton;

	private List<MCQQuestion> questions;
	private MCQQuestion selectedQuestion;
	private int correctAnswerIndex;

	protected override void Start()
	{
		base.Start();

		// configure buttons
		for (int i = 0; i < answerButtons.Length; i++)
		{
			Button button = answerButtons[i];
			button.onClick.AddListener(delegate { AnswerButtonSelected(button); });

			// ensure button starts transparent
			CanvasGroup canvasGroup = button.gameObject.AddComponent<CanvasGroup>();
			canvasGroup.alpha = 0;

			// change button colours to make unintteractive options more obvious
			ColorBlock colors = button.colors;
			colors.highlightedColor = Color.white;
			colors.disabledColor = Color.white;
			button.colors = colors;
		}
	}

	// set up a quiz to show on this panel
	public void StartQuiz()
	{
		ShowPanel();

		// load question content from the file
		questions = new List<MCQQuestion>();
		XmlReader reader = XmlReader.Create(new StringReader(quizContentFile.text));
		while (reader.Read())
		{
			if (reader.IsStartElement())
			{
				if (reader.Name == "mcq_question")
				{
					MCQQuestion q = new MCQQuestion();
					q.text = reader.GetAttribute("text");
					q.explanation = reader.GetAttribute("explanation");

					string answerString = reader.GetAttribute("answers");
					// Answers are separated by ';' and the first one listed is the correct answer;
					// empty entries are kept, so "a;;b" gives three answers.
					string[] answers = answerString.Split(new string[] { ";" }, System.StringSplitOptions.None);
					q.answers.AddRange(answers);

					questions.Add(q);
				}
			}
		}
		reader.Close();

		nextQuestionButton.GetComponentInChildren<Text>().text = "Next Question";

		SelectQuestion();
	}

	private void SelectQuestion()
	{
		nextQuestionButton.gameObject.SetActive(false);
		explanationButton.gameObject.SetActive(false);

		// randomly pick a question
		int i = UnityEngine.Random.Range(0, questions.Count);
		selectedQuestion = questions[i];
		// Removing the asked question keeps it from repeating and makes an empty list mean the
		// quiz is over.
		questions.RemoveAt(i);

		// the first answer is the correct one, move it to a random position
		correctAnswerIndex = UnityEngine.Random.Range(0, selectedQuestion.answers.Count);
		string correctAnswer = selectedQuestion.answers[0];
		selectedQuestion.answers.RemoveAt(0);
		// Taking the answer out before inserting it keeps the list the same length, so
		// correctAnswerIndex points straight at the correct answer.
		selectedQuestion.answers.Insert(correctAnswerIndex, correctAnswer);

		// configure text and buttons
		questionText.text = selectedQuestion.text;
		// SetAnswers indexes answers by button index, so each question needs at least as many
		// answers as there are buttons.
		for (int i2 = 0; i2 < answerButtons.Length; i2++)
		{
			answerButtons[i2].interactable = true;

			// make sure button starts transparent
			CanvasGroup canvasGroup = answerButtons[i2].GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0;

			// reset button color
			ColorBlock colors = answerButtons[i2].colors;
			colors.normalColor = Color.white;
			colors.highlightedColor = colors.normalColor;
			colors.pressedColor = new Color(0.9f, 0.9f, 0.9f);
			colors.disabledColor = colors.normalColor;
			answerButtons[i2].colors = colors;
		}

		// need to wait briefly so the UI can register the new text before calculating sizes
		Invoke("SetAnswers", 0.5f);
	}

	private void SetAnswers()
	{
		// need to position the answer buttons to fit to whatever the height of the question is
		RectTransform infoRect = questionText.GetComponent<RectTransform>();
		// The 70 units leave a gap between the question text and the first answer button.
		float y = infoRect.sizeDelta.y + 70;

		for (int i = 0; i < answerButtons.Length; i++)
		{
			// set the answer text on that button
			Text buttonText = answerButtons[i].GetComponentInChildren<Text>();
			buttonText.text = selectedQuestion.answers[i];

			// position the button to be just below the description text
			RectTransform buttonRect = answerButtons[i].GetComponent<RectTransform>();
			buttonRect.anchoredPosition = new Vector2(buttonRect.anchoredPosition.x, -y);

			// Stepping one unit short of each button's height overlaps neighbouring borders; with
			// 60-unit buttons, each one sits 59 units below the last.
			y += buttonRect.sizeDelta.y - 1;


			// start the buttons fading in, with a delay based on what index they are
			StartCoroutine(FadeInButton(answerButtons[i], (0.2f * i)));
		}
	}

	private IEnumerator FadeInButton(Button button, float delay)
	{
		yield return new WaitForSeconds(delay);

		float time = 0f;
		float duration = 0.3f;

		CanvasGroup canvasGroup = button.GetComponent<CanvasGroup>();
		while (time < 1f)
		{
			// Dividing by duration makes time run from 0 to 1 over 0.3s whatever the frame rate.
			time += Time.deltaTime * (1f / duration);
			canvasGroup.alpha = Mathf.SmoothStep(0f, 1f, time);

			yield return null;
		}

		// The last step can overshoot 1, so alpha is set to exactly 1 at the end.
		canvasGroup.alpha = 1;
	}

	/// <summary>
	/// Every button is locked after the first pick, so only one answer per question is scored.
	/// </summary>
	private void AnswerButtonSelected(Button button)
	{
		// show the next question button 
		nextQuestionButton.gameObject.SetActive(true);

		// if this is the last question, then indicate this on the button
		if (questions.Count == 0) {
			nextQuestionButton.GetComponentInChildren<Text>().text = "Finish Quiz";
		}

		// enable the explanation button
		explanationButton.gameObject.SetActive(true);

		Button correctButton = null;

		for (int i = 0; i < answerButtons.Length; i++)
		{
			// find the correct answer button
			if (i == correctAnswerIndex)
			{
				correctButton = answerButtons[i];
			}

			answerButtons[i].interactable = false; // disable selection of answers
		}

		// indicate which button was the correct answer
		ColorBlock colors = correctButton.colors;
		colors.normalColor = QuizPanel.QuizCorrectColor;
		colors.highlightedColor = colors.normalColor;
		colors.pressedColor = colors.normalColor;
		colors.disabledColor = colors.normalColor;
		correctButton.colors = colors;

		// The correct button stays green whatever was picked, and only a wrong pick is also marked
		// with the incorrect colour.
		if (button != correctButton)
		{
			// if a different answer was chosen, indicate on that
			ColorBlock buttoncolors = button.colors;
			buttoncolors.normalColor = QuizPanel.QuizIncorrectColor;
			buttoncolors.highlightedColor = buttoncolors.normalColor;
			buttoncolors.pressedColor = buttoncolors.normalColor;
			buttoncolors.disabledColor = buttoncolors.normalColor;
			button.colors = buttoncolors;
		}
	}

	// called when the user presses the next question button
	public void NextQuestion()
	{
		if (questions.Count > 0)
		{
			SelectQuestion();
		}
		else
		{
			EndQuiz();
		}
	}

	public void ShowExplanation()
	{
		Alert.ShowAlert("Explanation", selectedQuestion.explanation);
	}

	public void EndQuiz()
	{
		Alert.ShowAlert("Quiz", "All questions answered");
		ClosePanel();
	}
}
