/*
 * Runs the app's main UI controller, which other code reaches through the static controller field
 * set in Awake. Start picks the phone or tablet toolbars and info panel from the AppController
 * flags. The class slides toolbars with SmoothStep coroutines, opens popup menus and toggles side
 * panels. It also creates and removes label objects under the labels and landmarks containers,
 * taking label text from AnatomyObject.GetFullName or a landmark's name. While the screen is
 * touched, Update reorders landmark labels by their distance to the camera.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class CanvasController : MonoBehaviour {
	
	//Global variables
	public static CanvasController controller;
	public Canvas canvas;
	public Text subtitle;
	public Transform labels;
	public Transform landmarks;
	/// <summary>
	/// Loaded in Start, so the label and landmark methods work only after Start has run.
	/// </summary>
	GameObject labelPrefab;
	GameObject landmarkPrefab;
	
	//UI configuration
	public GameObject tabletTitle;
	public GameObject tabletToolbar;
	public ContentPanel tabletInfoPanel;
	public GameObject phoneTitle;
	public GameObject phoneTopToolbar;
	public GameObject phoneBottomToolbar;
	public ContentPanel phoneInfoPanel;
	public GameObject phoneSystemToolbar;
	public GameObject tabletSystemToolbar;

	//Single Panel Controllers
	public GameObject modalPanelBackground;
	public ContentPanel contentPanel;
	public SearchPanel searchPanel;
	public ScenesPanel scenesPanel;
	public AnatomyPanel anatomyPanel;
	public QuizMenuPanel quizMenuPanel;
	public MCQPanel mcqPanel;
	public AboutPanel aboutPanel;
	public TutorialPanel tutorialPanel;

    void Awake () {
		controller = this;
	}

	void Start () {
		//Load prefabs
		labelPrefab = Resources.Load("Prefabs/AnatomyLabel") as GameObject;
		landmarkPrefab = Resources.Load("Prefabs/Label") as GameObject;

		//Set the UI interface based on the device
		phoneTopToolbar.SetActive(AppController.phone);
        phoneBottomToolbar.SetActive(AppController.phone);
		tabletTitle.SetActive(AppController.tablet);
        tabletToolbar.SetActive(AppController.tablet);
		
		// If neither flag is set, contentPanel keeps whatever was assigned in the inspector.
		if (AppController.phone) {
			contentPanel = phoneInfoPanel;
		} else if (AppController.tablet) {
			contentPanel = tabletInfoPanel;
		}
		
		// The phone system toolbar starts inactive; AnimateSystemToolbar activates it when it is
		// shown.
		phoneSystemToolbar.SetActive(false);
		tabletSystemToolbar.SetActive(AppController.tablet);
	}

	void Update () {
		//Sort the labels
		if (Input.touchCount >= 1 && landmarks.childCount >= 1) {

			Vector3 cameraPosition = CameraController.controller.transform.position;

			// Compares every pair of landmark labels and moves the nearer one to index j. Later
			// siblings draw on top, so nearer labels tend to end up drawn over farther ones.
			for (int i = 0; i < landmarks.childCount - 1; i++) {
				for (int j = i + 1; j < landmarks.childCount; j++) {
					Transform child1 = landmarks.GetChild(i);
					Transform child2 = landmarks.GetChild(j);

					Label label1 = child1.GetComponent<Label>();
					Label label2 = child2.GetComponent <Label>();

					if (Vector3.Distance(cameraPosition, label1.GetEndPoint()) < Vector3.Distance(cameraPosition, label2.GetEndPoint())) {
						child1.SetSiblingIndex(j);
					}
				}
			}
		}
	}

	public float GetScaleFactor() {
		return canvas.scaleFactor;
	}

	// Methods For General UI

	public void SetSubtitle(string text) {
		// Empty text hides the subtitle object entirely rather than showing a blank line; text
		// must not be null, since Length is read.
		if (text.Length > 0) {
			subtitle.text = text;
			subtitle.gameObject.SetActive(true);
		} else {
			subtitle.text = string.Empty;
			subtitle.gameObject.SetActive(false);
		}
	}

	public void SetToolbarVisible(bool visible) {
		// Started by name so the coroutine can be stopped by that same name. A second call while
		// one is running stops it and slides on from where it is.
		StopCoroutine("AnimateSetToolbarVisible");
		StartCoroutine("AnimateSetToolbarVisible", visible);
	}

	IEnumerator AnimateSetToolbarVisible(bool visible) {
        // animationTime runs from 0 to 1 over animationDuration seconds. At 60 fps each frame adds
        // about 0.0167 / 0.4 ≈ 0.042, so the slide takes about 24 frames.
        float animationTime = 0f;
        float animationDuration = 0.4f;
        float step = 0f;

        RectTransform rectTransform = tabletToolbar.GetComponent<RectTransform>();
        Vector2 startPosition = rectTransform.anchoredPosition;
        // When visible, both toolbars slide to x 0; when hidden, the tablet toolbar moves right by
        // its own width and the system toolbar moves left by its width.
        Vector2 targetPosition = new Vector2(visible ? 0f : rectTransform.sizeDelta.x, startPosition.y);

        RectTransform systemToolbarTransform = tabletSystemToolbar.GetComponent<RectTransform>();
        Vector2 systemToolbarStartPosition = systemToolbarTransform.anchoredPosition;
        Vector2 systemToolbarTargetPosition = new Vector2(visible ? 0f : -systemToolbarTransform.sizeDelta.x, systemToolbarStartPosition.y);

        while (animationTime < 1f) {
            animationTime += Time.deltaTime / animationDuration;
            // SmoothStep eases the linear time so the slide starts and ends slowly.
            step = Mathf.SmoothStep(0f, 1f, animationTime);
            rectTransform.anchoredPosition = Vector2.Lerp(startPosition, targetPosition, step);
            systemToolbarTransform.anchoredPosition = Vector2.Lerp(systemToolbarStartPosition, systemToolbarTargetPosition, step);
            yield return null;
        }
        // The last step can pass 1, so the tablet toolbar is placed exactly on its target at the
        // end.
        rectTransform.anchoredPosition = targetPosition;
	}

	public void ShowMenu(Button button) {
		if (AppController.phone) {
			RectTransform rectTransform = button.GetComponent<RectTransform>();

			// The phone menu has a quiz item that the tablet menu lacks; items and actions pair by
			// index, so both arrays must keep the same order.
			string[] items = {"How to use this app", "About this app", "Start Quiz"};

			UnityEngine.Events.UnityAction[] actions = {
		        () => { tutorialPanel.ShowPanel(); },
		        () => { aboutPanel.ShowPanel(); },
		        () => { quizMenuPanel.ShowPanel(); }
		    };

		    PopupMenu.ShowMenu(string.Empty, items, actions, null, rectTransform);
	    } else if (AppController.tablet) {
	    	RectTransform rectTransform = button.GetComponent<RectTransform>();

			string[] items = {"How to use this app", "About this app"};

			UnityEngine.Events.UnityAction[] actions = {
		        () => { tutorialPanel.ShowPanel(); },
		        () => { aboutPanel.ShowPanel(); }
		    };

		    PopupMenu.ShowMenu(string.Empty, items, actions, null, rectTransform);
	    }
	}

	public void ShowViewMenu(Button button) {
		// Cranial looks straight down from above and Plantar straight up from below. Anterior and
		// Posterior look from opposite sides along z, toward the model, with a 20 degree downward
		// tilt. Labels and actions pair by index.
		string[] items = {"Cranial", "Plantar", "Anterior", "Posterior"};
		UnityEngine.Events.UnityAction[] actions = {
	        () => { CameraController.controller.MoveToPoint(new Vector3(0, 7.8f, 0), Quaternion.LookRotation(-Vector3.up, -Vector3.forward)); },
	        () => { CameraController.controller.MoveToPoint(new Vector3(0, -1.6f, 0), Quaternion.LookRotation(Vector3.up, Vector3.forward)); },
	        () => { CameraController.controller.MoveToPoint(new Vector3(0, 6f, 5.6f), Quaternion.Euler(20, 180, 0)); },
	        () => { CameraController.controller.MoveToPoint(new Vector3(0, 6f, -5.6f), Quaternion.Euler(20, 0, 0)); }
	    };

		RectTransform rectTransform = button.GetComponent<RectTransform>();

	    PopupMenu.ShowMenu("Body Views", items, actions, null, rectTransform);
	}

	public void ShowSearchPanel() {
		// Acts as a toggle: a second tap closes the panel, and opening it closes the scenes panel
		// so only one of the two shows.
		if (searchPanel.gameObject.activeSelf) {
			searchPanel.gameObject.SetActive(false);
		} else {
			searchPanel.ShowPanel();
			scenesPanel.gameObject.SetActive(false);
		}
	}

	public void ShowScenesPanel() {
		if (scenesPanel.gameObject.activeSelf) {
			scenesPanel.gameObject.SetActive(false);
		} else {
			scenesPanel.ShowPanel();
			// The scene list is rebuilt each time the panel opens, after ShowPanel has run.
			scenesPanel.UpdateList();
			searchPanel.gameObject.SetActive(false);
		}
	}

	public void ShowAnatomyPanel() {
        // The bottom toolbar slides out first; the system toolbar starts 0.3 s later, the length
        // of the first slide, so the two don't overlap. CloseSystemToolbar uses the reverse order.
        StartCoroutine(AnimatePhoneToolbar(false, 0));
        StartCoroutine(AnimateSystemToolbar(true, 0.3f));
	}

	public void CloseSystemToolbar() {
		StartCoroutine(AnimateSystemToolbar(false, 0));
		StartCoroutine(AnimatePhoneToolbar(true, 0.3f));
	}

    IEnumerator AnimatePhoneToolbar(bool showToolbar, float delay) {
    	yield return new WaitForSeconds(delay);

        RectTransform rectTransform = phoneBottomToolbar.GetComponent<RectTransform>();

        float animationTime = 0f;
        float animationDuration = 0.3f;
        float step = 0f;

        Vector2 startPosition = rectTransform.anchoredPosition;
        Vector2 targetPosition = new Vector2(startPosition.x, showToolbar ? 0f : -rectTransform.sizeDelta.y);
 
        while (animationTime < 1f) {
            animationTime += Time.deltaTime / animationDuration;
            step = Mathf.SmoothStep(0f, 1f, animationTime);
            rectTransform.anchoredPosition = Vector2.Lerp(startPosition, targetPosition, step);
            yield return null;
        }
        rectTransform.anchoredPosition = targetPosition;
    }

    IEnumerator AnimateSystemToolbar(bool showToolbar, float delay) {
    	yield return new WaitForSeconds(delay);

        RectTransform rectTransform = phoneSystemToolbar.GetComponent<RectTransform>();

        // On first show, the toolbar is placed one height below its anchor before it is activated,
        // so it slides up from off screen.
        if (!phoneSystemToolbar.activeSelf && showToolbar) {
            rectTransform.anchoredPosition = new Vector2(0, -rectTransform.sizeDelta.y);
        	phoneSystemToolbar.SetActive(true);
        }

        float animationTime = 0f;
        float animationDuration = 0.3f;
        float step = 0f;

        Vector2 startPosition = rectTransform.anchoredPosition;
        // Hidden means the toolbar sits one full height below the anchor.
        Vector2 targetPosition = new Vector2(startPosition.x, showToolbar ? 0f : -rectTransform.sizeDelta.y);
 
        while (animationTime < 1f) {
            animationTime += Time.deltaTime / animationDuration;
            step = Mathf.SmoothStep(0f, 1f, animationTime);
            rectTransform.anchoredPosition = Vector2.Lerp(startPosition, targetPosition, step);
            yield return null;
        }
        rectTransform.anchoredPosition = targetPosition;

        // Deactivated once hidden, so the next show starts again from below.
        if (!showToolbar) phoneSystemToolbar.SetActive(false);
    }

    // Functions for dealing with labels in the UI
    
    public void ShowLabelForObject(AnatomyObject anatomyObject) {
    	// Uses the object's pivot position as the label point.
    	ShowLabelForObject(anatomyObject, anatomyObject.transform.position);
    }

    public void ShowLabelForObject(AnatomyObject anatomyObject, Vector3 point) {
    	// Shows a single label. Destroy takes effect only at the end of the frame, so GetLabels in
    	// the same frame still sees the old ones.
    	RemoveAllLabels();
    	AddLabelForObject(anatomyObject, point);
    }

    public void RemoveAllLabels() {
    	foreach (Transform child in labels) {
            GameObject.Destroy(child.gameObject);
        }
    }

    public void AddLabelForObject(AnatomyObject anatomyObject, Vector3 point) {
    	AddLabelForObject(anatomyObject, point, anatomyObject.GetFullName());
    }

    public void AddLabelForObject(AnatomyObject anatomyObject, Vector3 point, string labelText) {
        GameObject labelObject = Instantiate(labelPrefab);
        RectTransform labelTransform = labelObject.GetComponent<RectTransform>();
        // SetParent with false keeps the prefab's local layout rather than its world position.
        labelTransform.SetParent(labels, false);

        AnatomyLabel label = labelObject.GetComponent<AnatomyLabel>();
        label.targetObject = anatomyObject;
        label.targetPoint = point;
        label.title.text = labelText;
    }

    /// <summary>
    /// A child without an AnatomyLabel adds a null entry to the list.
    /// </summary>
    public List<AnatomyLabel> GetLabels() {
        var list = new List<AnatomyLabel>();
        foreach (Transform child in labels) {
            list.Add(child.GetComponent<AnatomyLabel>());
        }
        return list;
    }

    /// <summary>
    /// Returns the first label that targets the object, or null if none does.
    /// </summary>
    public AnatomyLabel GetLabelForObject(AnatomyObject anatomyObject) {
    	foreach (Transform child in labels) {
            AnatomyLabel label = child.GetComponent<AnatomyLabel>();
            if (label.targetObject == anatomyObject) {
                return label;
            }
        }
        return null;
    }

    /// <summary>
    /// Removes every label that targets the object, not only the first.
    /// </summary>
    public void RemoveLabelsForObject(AnatomyObject anatomyObject) {
    	foreach (Transform child in labels) {
            AnatomyLabel label = child.GetComponent<AnatomyLabel>();
            if (label.targetObject == anatomyObject) {
                Destroy(label.gameObject);
            }
        }
    }

    // Functions for dealing with landmarks in the UI
    
    public void ShowLandmark(AnatomyObject landmark) {
        Vector3 startPoint = landmark.transform.position;
        // The label line runs from the landmark 0.1 units along its forward axis.
        Vector3 endPoint = landmark.transform.position + (landmark.transform.forward * 0.1f);

        GameObject labelObject = Instantiate(landmarkPrefab);
        labelObject.name = landmark.objectID;
        labelObject.transform.SetParent(landmarks, false);

        Label label = labelObject.GetComponent<Label>();
        label.SetText(landmark.name);
        label.SetLinePoints(startPoint, endPoint);
    }

    public void ShowLandmarksForObject(AnatomyObject anatomyObject) {
    	// Clears both anatomy labels and landmarks first, so an object with an empty landmarks
    	// list ends with nothing shown.
    	RemoveAllLabels();
    	RemoveAllLandmarks();

    	foreach (AnatomyObject landmark in anatomyObject.landmarks) {
    		ShowLandmark(landmark);
    	}
    }

    public void RemoveAllLandmarks() {
    	foreach (Transform child in landmarks) {
            GameObject.Destroy(child.gameObject);
        }
    }
}
