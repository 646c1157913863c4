/*
 * Holds one multiple-choice question with its text, explanation and answers.
 */
using System.Collections.Generic;

public class MCQQuestion : UnityEngine.Object {
	public string text;
	public string explanation;
	public List<string> answers;

	public MCQQuestion() {
		answers = new List<string>();
	}
}
