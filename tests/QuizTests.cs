/*
 * Plays the identification quiz on tablet and phone, and the multiple choice quiz, through their
 * panels. Answers finds the four answer buttons of a panel. Answer picks a right or wrong one by
 * comparing each button's text with the name of the structure the quiz has selected, so the tests
 * need not know which button holds which answer. The multiple choice test reads quiz.xml itself to
 * match each shown question to its entry and find the correct answer.
 */
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class QuizTests : PlayerTest
{
	const string Menu = "Canvas/Quiz Menu Panel";
	const string Quiz = "Canvas/Tablet Quiz Panel";

	[Fact]
	public void QuizMenuAlertsWithoutASystemOrWithoutStructures()
	{
		Start(false);
		Run("click Canvas/Tablet Toolbar/Quiz");
		player.Wait(0.5f);
		Run("click " + Menu + "/Start");
		// Starting with no system toggled raises this alert, whose text is wrapped in newlines.
		Assert.Equal("\nSelect at least one system.\n", TextAt("Canvas/Alert(Clone)/Text"));
		Run("click Canvas/Alert(Clone)/OK");
		// Choosing only the digestive system raises the second alert, because it has no structures
		// available.
		Run("click " + Menu + "/Toggle (digestive)");
		Run("click " + Menu + "/Start");
		Assert.Equal("\nThere aren't any objects available for that selection.\n", TextAt("Canvas/Alert(Clone)/Text"));
	}

	Button[] Answers(string panel)
	{
		Button[] answers = new Button[4];
		// Expects buttons named Answer 1 to Answer 4 under the panel.
		for (int i = 0; i < 4; i++) answers[i] = Find(panel + "/Answer " + (i + 1)).GetComponent<Button>();
		return answers;
	}

	Button Answer(string panel, bool right)
	{
		string target = AnatomyController.controller.selectedObject.GetName();
		foreach (Button b in Answers(panel)) {
			// Returns the first button whose label equals the target when right is true, or the
			// first whose label differs when it is false; null if none matches.
			if ((b.GetComponentInChildren<Text>().text == target) == right) return b;
		}
		return null;
	}

	[Fact]
	public void IdentificationQuizCountsRightAndWrongAnswersAndStartsAgain()
	{
		Start(false);
		Run("click Canvas/Tablet Toolbar/Quiz");
		player.Wait(0.5f);
		Run("click " + Menu + "/Toggle (muscular)");
		Run("click " + Menu + "/Start");
		player.Wait(2);
		// Starting a muscular quiz leaves eight structures shown and hides the menu.
		Assert.Equal(8, Shown().Count);
		Assert.False(Find(Menu).activeInHierarchy);
		for (int q = 1; q <= 5; q++) {
			Assert.Equal("Q" + q + " of 5:\nIdentify the selected object:", TextAt(Quiz + "/Question"));
			AnatomyObject target = AnatomyController.controller.selectedObject;
			// The target is never a right-side structure, and selection by tapping is off during
			// the quiz.
			Assert.NotEqual(AnatomyObject.Position.Right, target.position);
			Assert.Equal("Identify this object", CanvasController.controller.GetLabels()[0].title.text);
			Assert.False(AnatomyController.controller.objectSelectionEnabled);
			Button right = Answer(Quiz, true), wrong = Answer(Quiz, false);
			// Odd questions are answered right and even ones wrong, so after question q the score
			// is (q + 1) / 2 out of q; for example, it is 2/3 after the third.
			Run("click " + Quiz + "/" + (q % 2 == 1 ? right : wrong).name);
			Assert.Equal(QuizPanel.QuizCorrectColor, right.colors.normalColor);
			// After any answer the right button is coloured and all four are locked.
			Assert.All(Answers(Quiz), b => Assert.False(b.interactable));
			if (q % 2 == 0) {
				Assert.Equal(QuizPanel.QuizIncorrectColor, wrong.colors.normalColor);
				// Result lines are checked only before the last question, whose result shows the
				// final score.
				if (q < 5) Assert.Equal("Wrong! This is the " + target.name + ".", TextAt(Quiz + "/Result"));
			} else if (q < 5) {
				Assert.Equal("Correct! Your current score is: " + (q + 1) / 2 + "/" + q + ".", TextAt(Quiz + "/Result"));
			}
			if (q < 5) {
				Run("click " + Quiz + "/Next");
				player.Wait(2);
			}
		}
		// Questions 1, 3 and 5 were right, giving 3/5; Next then restarts at Q1.
		Assert.Equal("Finished! Your final score is: 3/5.", TextAt(Quiz + "/Result"));
		Assert.Equal("Start New Quiz", TextAt(Quiz + "/Next/Text"));
		Run("click " + Quiz + "/Next");
		Assert.Equal("Q1 of 5:\nIdentify the selected object:", TextAt(Quiz + "/Question"));
	}

	[Fact]
	public void PhoneQuizFromTheMainMenuEndsBackInTheViewer()
	{
		Start(true);
		Run("click Canvas/Phone Top Toolbar/Menu");
		Run("click Canvas/PopupMenu(Clone)/Start Quiz");
		player.Wait(0.5f);
		Run("click " + Menu + "/Toggle (respiratory)");
		Run("click " + Menu + "/Start");
		player.Wait(2);
		const string phone = "Canvas/Phone Quiz Panel";
		// The respiratory quiz counts two questions, and its third answer button is inactive.
		Assert.Equal("Q1 of 2", TextAt(phone + "/Question"));
		Assert.False(Find(phone + "/Answer 3").activeSelf);
		Assert.Equal("Score: 0", TextAt("Canvas/Quiz Toolbar/Score"));
		Run("click " + phone + "/" + Answer(phone, true).name);
		Assert.Equal("Score: 1", TextAt("Canvas/Quiz Toolbar/Score"));
		// Ending the quiz closes the panel, turns selection back on, removes labels and leaves
		// nothing highlighted.
		Run("click Canvas/Quiz Toolbar/End Quiz");
		player.Wait(1);
		Assert.False(Find(phone).activeInHierarchy);
		Assert.True(AnatomyController.controller.objectSelectionEnabled);
		Assert.Empty(CanvasController.controller.GetLabels());
		Assert.DoesNotContain(AnatomyController.controller.objectList, o => o.mode == AnatomyObject.Mode.Highlighted);

		// A structure with no other of its type is asked with its own name alone.
		CanvasController.controller.quizMenuPanel.phoneQuizPanel.StartQuiz(new System.Collections.Generic.List<AnatomyObject> { Object("trachea") });
		Assert.Equal("Trachea", TextAt(phone + "/Answer 1/Text"));
		Assert.False(Find(phone + "/Answer 2").activeSelf);
	}

	[Fact]
	public void MultipleChoiceQuizAsksEachQuestionOnceWithExplanationsAndFinishes()
	{
		Start(false);
		XDocument quiz = XDocument.Load(MainScene.DataPath("quiz.xml"));
		const string Panel = "Canvas/MCQ Panel";
		Run("click Canvas/Tablet Toolbar/Questions");
		for (int q = 0; q < 3; q++) {
			player.Wait(1.5f);
			string question = TextAt(Panel + "/Question");
			// The shown question text is matched to its XML entry; the first semicolon-separated
			// item of its answers attribute is the correct answer.
			XElement entry = quiz.Root.Elements("mcq_question").First(e => e.Attribute("text").Value == question);
			string right = entry.Attribute("answers").Value.Split(';')[0];
			Button[] answers = Answers(Panel);
			Assert.All(answers, b => Assert.Equal(1, b.GetComponent<CanvasGroup>().alpha));
			Button correct = System.Array.Find(answers, b => b.GetComponentInChildren<Text>().text == right);
			// Only the first question is answered wrong, to check the wrong colour and the
			// explanation alert.
			Button chosen = q == 0 ? System.Array.Find(answers, b => b != correct) : correct;
			Run("click " + Panel + "/" + chosen.name);
			Assert.Equal(QuizPanel.QuizCorrectColor, correct.colors.normalColor);
			if (q == 0) {
				Assert.Equal(QuizPanel.QuizIncorrectColor, chosen.colors.normalColor);
				Run("click " + Panel + "/Explanation");
				Assert.Equal("\n" + entry.Attribute("explanation").Value + "\n", TextAt("Canvas/Alert(Clone)/Text"));
				Run("click Canvas/Alert(Clone)/OK");
			}
			Assert.All(answers, b => Assert.False(b.interactable));
			// The third question's Next reads Finish Quiz, and clicking it shows the completion
			// alert before the panel closes.
			if (q == 2) Assert.Equal("Finish Quiz", TextAt(Panel + "/Next/Text"));
			Run("click " + Panel + "/Next");
		}
		Assert.Equal("\nAll questions answered\n", TextAt("Canvas/Alert(Clone)/Text"));
		player.Wait(1);
		Assert.False(Find(Panel).activeInHierarchy);
	}
}
