/*
 * Shows a modal text-entry dialog built from a Resources prefab under the canvas. ShowDialog sets
 * the title and save callback and turns on the shared modal background; Save hands the entered
 * text to the callback, and both Save and Cancel hide the background and remove the dialog. While
 * the touch-screen keyboard is visible, the dialog is raised 200 units.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextEditorDialog : MonoBehaviour
{
    public delegate void TextSavedAction(string text);

    public Text title;
    public Button saveButton;
    public Button cancelButton;
    public InputField textField;

    private RectTransform rectTransform;
    /// <summary>
    /// Holds the last seen keyboard state, so the position changes only when visibility changes and
    /// not on every frame.
    /// </summary>
    private bool keyboardOpened = false;

    private TextSavedAction textSavedAction;


    void Start()
    {
        rectTransform = GetComponent<RectTransform>();

        // Clearing first replaces any listeners set on the prefab, so each button runs only its
        // own handler.
        saveButton.onClick.RemoveAllListeners();
        saveButton.onClick.AddListener(Save);

        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(Close);
    }

    void Update()
    {
        if (keyboardOpened == false && TouchScreenKeyboard.visible)
        {
            rectTransform.anchoredPosition = new Vector2(0.0f, 200.0f);
            keyboardOpened = true;
        }
        else if (keyboardOpened == true && TouchScreenKeyboard.visible == false)
        {
            rectTransform.anchoredPosition = new Vector2(0.0f, 0.0f);
            keyboardOpened = false;
        }
    }


    void Save()
    {
        if(textSavedAction != null)
        {
            textSavedAction(textField.text);

            // Cleared after the call, so the callback fires at most once per dialog.
            textSavedAction = null;
        }

        Close();
    }

    /// <summary>
    /// The dialog is hidden at once and destroyed at the end of the frame; each ShowDialog creates
    /// a new instance.
    /// </summary>
    void Close()
    {
        CanvasController.controller.modalPanelBackground.SetActive(false);
        gameObject.SetActive(false);
        Destroy(gameObject);
    }


    public static void ShowDialog(string title, TextSavedAction textSavedAction)
    {
        GameObject textDialogPrefab = Resources.Load("Prefabs/TextEditorDialog") as GameObject;
        GameObject textDialogInstance = Object.Instantiate(textDialogPrefab);
        textDialogInstance.transform.SetParent(CanvasController.controller.transform, false);

        TextEditorDialog dialogController = textDialogInstance.GetComponent<TextEditorDialog>();
        dialogController.title.text = title;
        dialogController.textSavedAction = textSavedAction;

        CanvasController.controller.modalPanelBackground.SetActive(true);
    }
}
