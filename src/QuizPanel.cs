/*
 * Runs a multiple-choice quiz that asks the user to name a highlighted anatomy object, on a panel
 * that slides on and off screen. StartQuiz copies the allowed objects, resets the counters and
 * calls SelectQuestion. SelectQuestion picks an object not yet asked, fills the answer buttons
 * with it and up to three decoys of the same type, and points the selection and camera at it. A
 * button press goes to SelectAnswer, which scores the answer and colours the buttons. NextQuestion
 * then asks the next question or, after the last one, starts a fresh quiz. SetPanelVisible runs
 * the slide coroutines, which on phones also fit the camera viewport to the space the panel and
 * toolbar leave free.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class QuizPanel : MonoBehaviour
{
    public static Color QuizCorrectColor = new Color(0.29f, 0.70f, 0.32f);
    public static Color QuizIncorrectColor = new Color(0.85f, 0.40f, 0.43f);

    public Text questionText;
    public Text resultText;
    public Text scoreLabel;
    public Button[] answerButtons;
    public Button nextQuestionButton;
    public GameObject toolbar;

    private RectTransform toolbarTransform;

    private Text title;
    private Button endQuizButton;

    /// <summary>
    /// validObjectList holds every object the quiz may use and supplies the decoys, while
    /// currentQuestionList is the part not yet asked, so each object is asked at most once per
    /// quiz.
    /// </summary>
    private List<AnatomyObject> validObjectList;
    private List<AnatomyObject> currentQuestionList;

    private AnatomyObject correctAnswerObject;
    /// <summary>
    /// Answers in display order: entry i is shown on answerButtons[i], which is how SelectAnswer
    /// maps a pressed button back to an object.
    /// </summary>
    private List<AnatomyObject> answerObjectList;

    private int currentQuestion;
    private int numberOfQuestions;

    private int score;

    /// <summary>
    /// The target visibility, changed as soon as a slide is requested rather than when it finishes.
    /// </summary>
    private bool visible;

    void Start()
    {
        // Parks the panel off screen before hiding it: 200 units below on phones, one panel width
        // to the right on tablets; AnimateSetPanelVisible slides between these spots and the
        // on-screen positions.
        RectTransform myRect = GetComponent<RectTransform>();
        if (AppController.phone) {
            myRect.anchoredPosition = new Vector2(myRect.anchoredPosition.x, -200.0f);
        } else {
            myRect.anchoredPosition = new Vector2(myRect.sizeDelta.x, myRect.anchoredPosition.y);
        }
        gameObject.SetActive(false);

        // Slide toolbar in/out for phone version.
        if (toolbar != null) {
            toolbarTransform = toolbar.GetComponent<RectTransform>();
            // The toolbar is parked 50 units up, the hidden position AnimateSetToolbarVisible uses
            // and the offset the phone viewport maths reads.
            toolbarTransform.anchoredPosition = new Vector2(toolbarTransform.anchoredPosition.x, 50.0f);
            toolbar.SetActive(false);
        }

        currentQuestionList = new List<AnatomyObject>();
        answerObjectList = new List<AnatomyObject>();

        nextQuestionButton.gameObject.SetActive(false);
        // Each lambda captures its own button, because foreach gives a fresh variable per pass, so
        // SelectAnswer learns which button was pressed.
        foreach (Button button in answerButtons) {
            button.onClick.AddListener(() => {
                SelectAnswer(button);
            });
        }
    }

    public void StartQuiz(List<AnatomyObject> validObjectList)
    {
        // Copies the list so later changes to the caller's list leave the quiz unchanged.
        this.validObjectList = new List<AnatomyObject>(validObjectList);
        StartQuiz();
    }

    /// <summary>
    /// Reuses the list saved by the overload, so that overload must have run at least once, and the
    /// list must hold at least one object because SelectQuestion indexes into it.
    /// </summary>
    public void StartQuiz()
    {
        currentQuestionList.Clear();
        currentQuestionList.AddRange(validObjectList);
        
        currentQuestion = 1;
        // At most ten questions: 25 objects give 10 questions, 7 objects give 7.
        numberOfQuestions = currentQuestionList.Count >= 10 ? 10 : currentQuestionList.Count;

        score = 0;

        SelectQuestion();

        // Object selection stays off until EndQuiz turns it back on.
        AnatomyController.controller.objectSelectionEnabled = false;

        Text buttonText = nextQuestionButton.GetComponentInChildren<Text>();
        buttonText.text = "Next Question";

        resultText.gameObject.SetActive(false);
        nextQuestionButton.gameObject.SetActive(false);

        if (AppController.phone)
            scoreLabel.text = "Score: 0";

        CanvasController.controller.contentPanel.CloseInfoView();

        SetPanelVisible(true);
    }

    public void EndQuiz()
    {
        // Undoes StartQuiz: selection comes back, highlighted objects return to normal and all
        // labels are removed.
        SetPanelVisible(false);

        AnatomyController.controller.objectSelectionEnabled = true;
        foreach (AnatomyObject anatomyObject in AnatomyController.controller.objectList) {
            if (anatomyObject.mode == AnatomyObject.Mode.Highlighted) {
                anatomyObject.SetMode(AnatomyObject.Mode.Normal);
            }
        }

        CanvasController.controller.RemoveAllLabels();
    }

    private void SelectQuestion()
    {
        answerObjectList.Clear();

        // Select correct answer.
        int index = Random.Range(0, currentQuestionList.Count);
        // Random.Range with ints excludes the upper bound, so the index stays in range; removing
        // the object keeps it from being asked again this quiz.
        correctAnswerObject = currentQuestionList[index];
        answerObjectList.Add(correctAnswerObject);
        currentQuestionList.Remove(correctAnswerObject);

        // Find incorrect answers of the same type.
        List<AnatomyObject> nextQuestionList = new List<AnatomyObject>(validObjectList);
        // Decoys come from the full list, not only unasked objects, so earlier answers can
        // reappear as wrong choices; walking backwards lets RemoveAt run without skipping entries.
        for (int index2 = nextQuestionList.Count-1; index2 >= 0; index2--)
        {
            if ((nextQuestionList[index2] == correctAnswerObject) ||
                (nextQuestionList[index2].type != correctAnswerObject.type)) 
            {
                nextQuestionList.RemoveAt(index2);
            }
        }

        // Try to add 3 incorrect answers; if no other object shares the type, there are none.
        for (int index2 = 0; index2 < 3 && nextQuestionList.Count > 0; index2++)
        {
            // Each pick is removed so decoys are distinct; a type shared by only two objects
            // yields one decoy and two buttons.
            int index3 = Random.Range(0, nextQuestionList.Count);
            AnatomyObject incorrectAnswerObject = nextQuestionList[index3];
            answerObjectList.Add(incorrectAnswerObject);
            nextQuestionList.Remove(incorrectAnswerObject);

            if (nextQuestionList.Count == 0) 
                break;
        }

        // Shuffle answers.
        for (int index2 = 0; index2 < answerObjectList.Count; index2++)
        {
            AnatomyObject temp = answerObjectList[index2];

            // Fisher–Yates shuffle: slot i swaps with a random slot from i to the end; with 4
            // answers slot 0 draws from 0–3 and slot 3 only from itself.
            int shuffleIndex = Random.Range(index2, answerObjectList.Count);
            answerObjectList[index2] = answerObjectList[shuffleIndex];
            answerObjectList[shuffleIndex] = temp;
        }

        // Set answer buttons.
        for (int index2 = 0; index2 < answerObjectList.Count; index2++)
        {
            AnatomyObject anatomyObject = answerObjectList[index2];
            // answerButtons needs at least four entries, since up to four answers are placed.
            Button button = answerButtons[index2];

            Text text = button.GetComponentInChildren<Text>();
            text.text = anatomyObject.GetName();

            // Clears the tint left by the previous answer; highlighted and disabled match normal
            // so the button looks unchanged when SelectAnswer makes it non-interactable.
            ColorBlock buttonColors = button.colors;
            buttonColors.normalColor = Color.white;
            buttonColors.highlightedColor = buttonColors.normalColor;
            buttonColors.pressedColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
            buttonColors.disabledColor = buttonColors.normalColor;
            button.colors = buttonColors;

            button.interactable = true;
            button.gameObject.SetActive(true);
        }
        // Buttons without an answer this question are hidden.
        for (int index2 = answerObjectList.Count; index2 < answerButtons.Length; index2++)
        {
            answerButtons[index2].gameObject.SetActive(false);
        }

        // On devices that are neither phone nor tablet the question text is left as it was.
        if (AppController.phone)
            questionText.text = "Q" + currentQuestion + " of " + numberOfQuestions;
        else if (AppController.tablet)
            questionText.text = "Q" + currentQuestion + " of " + numberOfQuestions + ":\nIdentify the selected object:";

        AnatomyController.controller.SelectObject(correctAnswerObject);

        // Hide all buttons but close on last label.
        List<AnatomyLabel> labels = CanvasController.controller.GetLabels();
        // Takes the newest label in the canvas list, so the list must not be empty here, and
        // replaces its title with the prompt.
        AnatomyLabel lastLabel = labels[labels.Count-1];
        lastLabel.title.text = "Identify this object";
        lastLabel.title.alignment = TextAnchor.MiddleCenter;
        lastLabel.SetButtonHidden();

        CameraController.controller.MoveToObject(correctAnswerObject.transform);
    }

    private void SelectAnswer(Button button)
    {
        // This index is also the correct button's index, because button i shows
        // answerObjectList[i].
        int correctIndex = answerObjectList.IndexOf(correctAnswerObject);
        // Stays 0 if the pressed button is not found in answerButtons.
        int userIndex = 0;

        for (int index2 = 0; index2 < answerButtons.Length; index2++)
        {
            Button answerButton = answerButtons[index2];
            // Every button is locked so only one answer counts per question.
            answerButton.interactable = false;

            if (answerButton == button)
            {
                userIndex = index2;
            }
        }

        if (userIndex == correctIndex)
        {
            // The score is shown against questions asked so far: 3 right by question 4 reads 3/4.
            score++;
            resultText.text = "Correct! Your current score is: " + score + "/" + currentQuestion + ".";
        }
        else
        {
            resultText.text = "Wrong! This is the " + correctAnswerObject.name + ".";

            ColorBlock colors = button.colors;
            // All four states take the same colour so the tint also shows while the button is
            // disabled.
            colors.normalColor = QuizIncorrectColor;
            colors.highlightedColor = colors.normalColor;
            colors.pressedColor = colors.normalColor;
            colors.disabledColor = colors.normalColor;
            button.colors = colors;
        }
        
        // The correct button is always tinted, so a wrong choice shows both the red and the green
        // button.
        Button correctButton = answerButtons[correctIndex];

        ColorBlock correctColors = correctButton.colors;
        correctColors.normalColor = QuizCorrectColor;
        correctColors.highlightedColor = correctColors.normalColor;
        correctColors.pressedColor = correctColors.normalColor;
        correctColors.disabledColor = correctColors.normalColor;
        correctButton.colors = correctColors;

        resultText.gameObject.SetActive(true);
        nextQuestionButton.gameObject.SetActive(true);

        // On the last question the final score replaces the per-question text; setting
        // currentQuestion to 100 keeps NextQuestion's count check false, so the next press runs
        // StartQuiz.
        if (currentQuestion == numberOfQuestions) {
            currentQuestion = 100;
            resultText.text = "Finished! Your final score is: " + score + "/" + numberOfQuestions + ".";

            Text buttonText = nextQuestionButton.GetComponentInChildren<Text>();
            buttonText.text = "Start New Quiz";
        }

        if (AppController.phone) 
            scoreLabel.text = "Score: " + score;
    }

    public void NextQuestion()
    {
        // After the last question this restarts with the same object list.
        if (currentQuestion < numberOfQuestions) {
            currentQuestion++;

            SelectQuestion();

            nextQuestionButton.gameObject.SetActive(false);
            resultText.gameObject.SetActive(false);
        } else {
            StartQuiz();
        }
    }

    private void SetPanelVisible(bool showPanel)
    {
        // A request for the visibility already targeted does nothing.
        if (visible == showPanel)
            return;

        // The object must be active before a coroutine can start on it.
        if (!visible)
            gameObject.SetActive(true);
        // Set at once, so a request during the slide reverses it.
        visible = showPanel;

        // Stopping the running slide first keeps two coroutines from moving the panel at once; the
        // new slide starts from wherever the old one stopped.
        StopCoroutine("AnimateSetPanelVisible");
        StartCoroutine("AnimateSetPanelVisible", showPanel);

        // Slide toolbar in/out for phone version.
        if (toolbar != null) 
        {
            StopCoroutine("AnimateSetToolbarVisible");
            StartCoroutine("AnimateSetToolbarVisible", showPanel);
        }

        // Disable top labels for tablet version.
        if (AppController.tablet) 
        {
            // On tablets the canvas toolbar is hidden while the quiz shows and restored when it
            // hides.
            CanvasController.controller.SetToolbarVisible(!showPanel);
        }
    }

    private IEnumerator AnimateSetPanelVisible(bool showPanel)
    {
        // animationTime runs from 0 to 1 over about 0.4 s, growing by deltaTime / 0.4 each frame,
        // and SmoothStep eases it into the lerp factor.
        float animationTime = 0;
        float animationDuration = 0.4f;

        float step = 0.0f;

        RectTransform rectTransform = GetComponent<RectTransform>();

        Vector2 startPosition = rectTransform.anchoredPosition;
        Vector2 targetPosition = Vector2.zero;

        // Targets match the parked spots in Start: phones move vertically between 0 and -200,
        // tablets horizontally between 0 and the panel width.
        if (AppController.phone)
        {
            if (showPanel) {
                targetPosition = new Vector2(startPosition.x, 0.0f);
            } else {
                targetPosition = new Vector2(startPosition.x, -200.0f);
            }
        }
        else if (AppController.tablet)
        {
            if (showPanel) {
                targetPosition = new Vector2(0.0f, startPosition.y);
            } else {
                targetPosition = new Vector2(rectTransform.sizeDelta.x, startPosition.y);
            }
        }

        /* Keep fixed field of view on iPad as it gives better results. */
        float startFOV = showPanel ? 60 : 30;
        float endFOV = showPanel ? 30 : 60;

        while (animationTime < 1.0f)
        {
            animationTime += Time.deltaTime * (1.0f / animationDuration);
            step = Mathf.SmoothStep(0.0f, 1.0f, animationTime);

            rectTransform.anchoredPosition = Vector2.Lerp(startPosition, targetPosition, step);

            if (AppController.phone)
            {
                // H is the screen height in canvas units; the viewport bottom works out to (panelY
                // + 200) / H and its height leaves out the panel and any shown part of the 50-unit
                // toolbar. With H = 1000, panel at 0 and toolbar at 0: y = 0.2 and height = (1000
                // - 200 - 50) / 1000 = 0.75. It reads toolbarTransform, so phones need a toolbar
                // assigned.
                float screenHeight = Screen.height / CanvasController.controller.GetScaleFactor();
                Rect viewportRect = Camera.main.rect;
                viewportRect.y = 1.0f - (screenHeight - (rectTransform.anchoredPosition.y + 200)) / screenHeight;
                viewportRect.height = ((screenHeight - (rectTransform.anchoredPosition.y + 200)) - (50 - toolbarTransform.anchoredPosition.y)) / screenHeight;
                
                CameraController.SetCameraViewportRect(viewportRect);
                // On phones the field of view narrows from 60 to 30 while showing and widens back
                // while hiding.
                CameraController.SetCameraFOV(Mathf.Lerp(startFOV, endFOV, step));
            }

            yield return null;
        }

        rectTransform.anchoredPosition = targetPosition;

        visible = showPanel;

        // Only make the object inactive at the end of the animation.
        if (!showPanel)
        {
            // A show request that interrupts the slide stops this coroutine before it gets here,
            // so the panel stays active.
            gameObject.SetActive(false);
        }
    }

    private IEnumerator AnimateSetToolbarVisible(bool showToolbar)
    {
        // Only change active state once animation has started.
        if (!toolbar.activeSelf) 
        {
            // The toolbar is activated here but not deactivated when hiding; it is only moved back
            // up.
            toolbar.SetActive(true);
        }

        float animationTime = 0;
        float animationDuration = 0.4f;

        float step = 0.0f;

        RectTransform rectTransform = toolbar.GetComponent<RectTransform>();

        Vector2 startPosition = rectTransform.anchoredPosition;
        Vector2 targetPosition = Vector2.zero;

        // Shown at y 0 and hidden at y 50, the same 50-unit offset the phone viewport height
        // subtracts.
        if (showToolbar) {
            targetPosition = new Vector2(0.0f, 0.0f);
        } else {
            targetPosition = new Vector2(0.0f, 50.0f);
        }

        while (animationTime < 1.0f)
        {
            animationTime += Time.deltaTime * (1.0f / animationDuration);
            step = Mathf.SmoothStep(0.0f, 1.0f, animationTime);

            rectTransform.anchoredPosition = Vector2.Lerp(startPosition, targetPosition, step);

            yield return null;
        }

        rectTransform.anchoredPosition = targetPosition;
    }
}
