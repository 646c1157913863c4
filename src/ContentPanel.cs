/*
 * Drives the sliding information panel. Opening or closing it animates the panel's position, the
 * main camera's viewport and field of view, and on tablet the toolbar's alpha. The panel shows
 * either an anatomy object's text, tabs and action buttons, or free-standing content such as the
 * welcome page. ShowInfoForObject and the hyperlink menu both go through SetCurrentObject, which
 * builds the connected-object list, opens the panel through ToggleInfoView when needed, lays out
 * the buttons and shows tab 0. Every path reads selectedObject, visible and animationActive: a
 * null selectedObject means free content, and animationActive blocks a second slide while one
 * runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ContentPanel : MonoBehaviour
{
    /// <summary>
    /// Object whose content is shown; null while the panel shows welcome or other SetContent text.
    /// </summary>
    public AnatomyObject selectedObject;
    public Text titleLabel;
    public GameObject textPanel;
    public TabPanel tabPanel;
    public TextController textArea;
    public ScrollRect textScrollView;
    public GameObject buttonPanel;
    /// <summary>
    /// Index 0 gets its caption reset to Hide, index 2 is shown only when the object has landmarks,
    /// and index 3 only when it has connected objects.
    /// </summary>
    public RectTransform[] buttons;

    private RectTransform rectTransform;
    /// <summary>
    /// True from the first frame of AnimateInfoView until it finishes; ToggleInfoView and
    /// CloseInfoView return early meanwhile.
    /// </summary>
    private bool animationActive;
    /// <summary>
    /// Changed only when an animation completes, so during a slide it still holds the old state.
    /// </summary>
    private bool visible;
    private float xPosition;
    /// <summary>
    /// Canvas-unit position where the current touch began, and whether it began over the panel;
    /// only swipes that began on the panel can close it.
    /// </summary>
    private Vector2 swipeStartPoint;
    private bool swipeStartedInPanel;
    /// <summary>
    /// Objects linked to selectedObject, rebuilt by IdentifyConnectedObjects on each
    /// SetCurrentObject.
    /// </summary>
    private List<AnatomyObject> connectedObjects;


    void Start()
    {
        visible = false;
        animationActive = false;
        rectTransform = GetComponent<RectTransform>();

        // Parks the panel off screen, 300 units below on phone or 300 to the right on tablet,
        // matching the closed targets in AnimateInfoView.
        if (AppController.phone)
        {
            Vector2 anchoredPosition = rectTransform.anchoredPosition;
            anchoredPosition.y = -300f;
            rectTransform.anchoredPosition = anchoredPosition;
        }
		else if(AppController.tablet)
		{
			Vector2 anchoredPosition = rectTransform.anchoredPosition;
			anchoredPosition.x = 300f;
			rectTransform.anchoredPosition = anchoredPosition;
		}

        tabPanel.tabSelectedCallback = TabSelected;
        textArea.hyperlinkSelected = HyperlinkSelected;
        connectedObjects = new List<AnatomyObject>();

        // The panel starts inactive; ToggleInfoView reactivates it before starting the coroutine,
        // because Unity cannot start coroutines on an inactive object.
        this.gameObject.SetActive(false);
    }


	void Update()
	{
        // Swipe to Close
        if(AppController.tablet && visible && Input.touchCount >= 1)
        {
            Touch touch = Input.GetTouch(0);
            // Dividing by the canvas scale factor turns pixels into canvas units, so the 150
            // threshold below is in layout units.
            Vector2 touchPoint = touch.position / CanvasController.controller.GetScaleFactor();

            if(touch.phase == TouchPhase.Began)
            {
                swipeStartPoint = touchPoint;
                swipeStartedInPanel = RectTransformUtility.RectangleContainsScreenPoint(rectTransform, touch.position);
            }

            // Closes on a rightward swipe longer than 150 units whose horizontal part is more than
            // twice its vertical part: from (100, 500) to (300, 540) the distance is about 204 and
            // 200 > 2 × 40, so the panel closes.
            if(swipeStartedInPanel && Vector2.Distance(swipeStartPoint, touchPoint) > 150f && 
                touchPoint.x > swipeStartPoint.x && 
                Mathf.Abs(swipeStartPoint.x - touchPoint.x) > Mathf.Abs(swipeStartPoint.y - touchPoint.y) * 2f)
            {
                // While the finger stays down this runs every frame, but animationActive blocks
                // re-entry and the panel deactivates once closed, so only one slide starts.
                ToggleInfoView();
            }
        }
	}


    public bool IsVisible()
    {
        return visible;
    }


    public void ToggleInfoView()
    {
        if(animationActive)
        {
            return;
        }
        gameObject.SetActive(true);

        if(!visible && AnatomyController.controller.selectedObject != null && selectedObject == null && AnatomyController.controller.selectedObject != selectedObject)
        {
            // Showing it opens the panel through a nested call, so the slide is not started twice.
            ShowInfoForObject(AnatomyController.controller.selectedObject);
            return;
        }

        // StartCoroutine runs AnimateInfoView up to its first yield at once, so animationActive is
        // already true when SetContent below checks it, and the welcome text doesn't trigger a
        // second toggle.
        StartCoroutine("AnimateInfoView", !visible);

        // The welcome content loads only when no object is shown and the text area is still empty;
        // its object buttons are hidden, and on phone so is the button panel.
        if (selectedObject == null && textArea.GetText().Length == 0)
        {
            SetContent("Welcome", string.Empty, "<size=20><b>Welcome to Pocket Anatomy</b></size>\nTap on any structure on the human body to bring up your viewing and learning options.\n\n<size=16><b>Video Tutorial:</b></size>\nView a <a href=\"http://vimeo.com/233635119\">short video tutorial</a> on how this app works.\n\n<size=16><b>View:</b></size>\n- Show, Hide and Isolate any Structure. \n- View any structure\n- View Connected Objects. \n- Show, Hide and Isolate each System.\n\n<size=16><b>Learn:</b></size>\nThis info panel will display:\n- Anatomy, function and clinical content. \n- Links to related and connected structures.\n");
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].gameObject.SetActive(false);
            }
            if (AppController.phone)
            {
                buttonPanel.SetActive(false);
            }
        }
    }


    public void CloseInfoView()
    {
        // Unlike ToggleInfoView, this never opens the panel, and it is ignored mid-animation.
        if (animationActive || visible == false)
        {
            return;
        }

        StartCoroutine("AnimateInfoView", false);
    }


    private IEnumerator AnimateInfoView(bool open)
    {
        animationActive = true;

        // The slide starts from the panel's and camera's current state, so it begins wherever they
        // actually are.
        Vector2 startPosition = rectTransform.anchoredPosition;
        Vector2 targetPosition = Vector2.zero;

        Rect cameraStartRect = Camera.main.rect;
        Rect cameraTargetRect = Rect.zero;

        float screenWidth = Screen.width / CanvasController.controller.GetScaleFactor();
        float screenHeight = Screen.height / CanvasController.controller.GetScaleFactor();

        if (open)
        {
			// On phone the camera keeps the top part of the screen above the 300-unit panel: with
			// a screen 1000 units high the viewport height is 0.7 and its y is 0.3.
			if (AppController.phone)
			{
                targetPosition = new Vector2(rectTransform.anchoredPosition.x, 0f);

                cameraTargetRect.size = new Vector2(1f, (screenHeight - 300f) / screenHeight);
                cameraTargetRect.position = new Vector2(0f, 1f - cameraTargetRect.size.y);
			}
			else if(AppController.tablet)
			{
				// On tablet the panel stops at x = -52 and the viewport keeps width (screenWidth -
				// 352) / screenWidth from the left edge; a 1352-unit screen gives 1000/1352, about
				// 0.74.
				targetPosition = new Vector2(-52f, rectTransform.anchoredPosition.y);

                cameraTargetRect.size = new Vector2((screenWidth - 352f) / screenWidth, 1f);
			}
        }
        else
        {
            if (AppController.phone)
            {
                targetPosition = new Vector2(rectTransform.anchoredPosition.x, -300f);
            }
            else if (AppController.tablet)
            {
                targetPosition = new Vector2(300f, rectTransform.anchoredPosition.y);
            }

            // Closing restores the full-screen viewport on both devices.
            cameraTargetRect.position = Vector2.zero;
            cameraTargetRect.size = Vector2.one;
        }
        float animationTime = 0;
        float animationDuration = 0.4f;
        // The field of view narrows from 60 to 30 while opening and widens back while closing.
        float startFOV = open ? 60 : 30;
        float endFOV = open ? 30 : 60;
        // The toolbar Image is looked up on every device but recoloured only on tablet, with alpha
        // going to 1 when opening and 150/255 when closing.
        Image toolbar = CanvasController.controller.tabletToolbar.GetComponent<Image>();
        Color startColor = toolbar.color;
        Color endColor = new Color(startColor.r, startColor.g, startColor.b, open ? 255f / 255f : 150f / 255f);

       
        while (animationTime < 1)
        {

            // animationTime grows by deltaTime / 0.4, so the loop lasts about 0.4 s; SmoothStep
            // clamps any overshoot, so the last pass uses step 1 and each lerp ends on its target.
            animationTime += Time.deltaTime * (1 / animationDuration);
            float step = Mathf.SmoothStep(0, 1, animationTime);

            rectTransform.anchoredPosition = Vector2.Lerp(startPosition, targetPosition, step);

            CameraController.SetCameraViewportRect(new Rect(Vector2.Lerp(cameraStartRect.position, cameraTargetRect.position, step), 
                                            Vector2.Lerp(cameraStartRect.size, cameraTargetRect.size, step)));
            CameraController.SetCameraFOV(Mathf.Lerp(startFOV, endFOV, step));
            if (AppController.tablet)
            {
                toolbar.color = Color.Lerp(startColor, endColor, step);
            }

            yield return null;
        }

        rectTransform.anchoredPosition = targetPosition;
        // visible flips only here, after the motion ends.
        visible = open;
        animationActive = false;

        if (!open)
        {
            // A closed panel deactivates itself, which also stops Update's swipe check.
            this.gameObject.SetActive(false);
        }
    }


    public void ShowInfoForObject(AnatomyObject anatomyObject)
    {
         // The camera pans only while the panel is hidden: to the label's target point if the
         // object has a label, else to the object's transform.
         if (visible == false)
        {
            
            AnatomyLabel label = CanvasController.controller.GetLabelForObject(anatomyObject);
            if(label != null)
            {
                CameraController.controller.PanToPoint(label.targetPoint);
            }
            else
            {
                CameraController.controller.PanToPoint(anatomyObject.transform.position);
            }
            
        }
         
        // Reselecting the object already on display does nothing; a different object, or the same
        // one while hidden, reloads the panel.
        if (visible && selectedObject == anatomyObject)
        {
            return;
        }
        
        SetCurrentObject(anatomyObject);
    }


    private void SetCurrentObject(AnatomyObject newObject)
    {
        SetCurrentObject(newObject, 0);
    }


    private void SetCurrentObject(AnatomyObject newObject, int textIndex)
    {
        // selectedObject must be set before IdentifyConnectedObjects, which reads it, and the
        // connected list must exist before the button layout checks its count.
        selectedObject = newObject;

        IdentifyConnectedObjects();
        
        Debug.Log("Show info for " + selectedObject.anatomyID + ", text index " + textIndex);

        // Opening here finds selectedObject non-null, so ToggleInfoView only slides and skips the
        // welcome text.
        if (visible == false)
        {
            ToggleInfoView();
        }

        titleLabel.text = selectedObject.GetFullName();

        if (AppController.phone)
        {
            List<string> tabs = new List<string>();

            tabs.Add("Text");
            tabs.Add("Options");

            tabPanel.SetTabs(tabs.ToArray());
            tabPanel.interactable = true;

            // Phone stacks the visible buttons downward from y = -20, 39 units apart; with no
            // landmarks, buttons 0, 1 and 3 land at -20, -59 and -98.
            float buttonY = -20;
            for (int i = 0; i < buttons.Length; i++)
            {
                if (i == 2 && selectedObject.landmarks.Count == 0)
                {
                    buttons[i].gameObject.SetActive(false);
                    continue;
                }
                if (i == 3)
                {
                    if (connectedObjects.Count == 0)
                    {
                        buttons[i].gameObject.SetActive(false);
                        continue;
                    }
                }
                if (i == 0)
                {
                    buttons[i].GetComponentInChildren<Text>().text = "Hide";
                }
                RectTransform button = buttons[i];
                button.gameObject.SetActive(true);
                button.anchoredPosition = new Vector2(0, buttonY);
                buttonY -= 39;
            }

        }
        else if (AppController.tablet)
        {
            
            tabPanel.SetTabs(selectedObject.content.TitleList.ToArray());
            tabPanel.interactable = true;
            float buttonY = 10;

            // Tablet stacks the buttons upward from y = 10, starting with the last index; with
            // four buttons shown, indices 3 to 0 sit at 10, 49, 88 and 127.
            for (int i = buttons.Length - 1; i >= 0; i--)
            {
                if (i == 2 && selectedObject.landmarks.Count == 0)
                {
                    buttons[i].gameObject.SetActive(false);
                    continue;
                }
                if (i == 3)
                {
                    if (connectedObjects.Count == 0)
                    {
                        buttons[i].gameObject.SetActive(false);
                        continue;
                    }
                }

                if (i == 0)
                {
                    buttons[i].GetComponentInChildren<Text>().text = "Hide";
                }

                RectTransform button = buttons[i];
                button.gameObject.SetActive(true);
                button.anchoredPosition = new Vector2(0, buttonY);
                buttonY += 39;
            }

            // The text panel's bottom edge goes 10 units above the next free slot, 176 in that
            // example, keeping the text clear of the buttons.
            buttonY += 10;

            RectTransform textPanelRect = textPanel.GetComponent<RectTransform>();
            textPanelRect.offsetMin = new Vector2(0, buttonY);
            textPanel.SetActive(true);
            buttonPanel.SetActive(true);
        }

        // Each object load starts on the first tab, scrolled to the top (normalized position 1).
        TabSelected(0);
        textScrollView.verticalNormalizedPosition = 1;
    }


    private void TabSelected(int index)
    {
        // Phone has two fixed tabs: tab 0 joins every section into one scrolling text with bold
        // size-18 headings and hides the buttons, and tab 1 swaps to the buttons; other indices
        // change nothing.
        if (AppController.phone)
        {
            if (index == 0)
            {
                string text = string.Empty;

                for (int j = 0; j < selectedObject.content.TextCount(); j++)
                {
                    text += "<size=18><b>" + selectedObject.content.TitleList[j] + "</b></size>\n\n";
                    text += selectedObject.content.TextList[j] + "\n\n";
                }
                textArea.SetText(text);
                textPanel.SetActive(true);
                buttonPanel.SetActive(false);
            }
            else if (index == 1)
            {
                textPanel.SetActive(false);
                buttonPanel.SetActive(true);
            }
        }
        else if (AppController.tablet)
        {

            // On tablet each tab index maps to one content section, matching the titles passed to
            // SetTabs.
            string text = selectedObject.content.Text(index);
            textArea.SetText(text);
        }
    }


    public void SetContent(string title, string tabTitle, string text)
    {
        // A null selectedObject marks free content, which ToggleInfoView's welcome check and
        // HyperlinkSelected's side lookup both read.
        selectedObject = null;
        // The animationActive check prevents a nested open when this runs from ToggleInfoView
        // mid-slide.
        if (visible == false && animationActive == false)
        {
            ToggleInfoView();
        }

        titleLabel.text = title;

        textArea.SetText(text);        
        textScrollView.verticalNormalizedPosition = 1;

        // A single non-interactive tab labelled tabTitle replaces the object's tabs.
        tabPanel.SetTabs(new string[]{tabTitle});
        tabPanel.interactable = false;

        if (AppController.tablet)
        {
            buttonPanel.SetActive(false);
        }

        // With no buttons shown, the text panel stretches back down to the bottom edge.
        RectTransform textPanelRect = textPanel.GetComponent<RectTransform>();
        textPanelRect.offsetMin = new Vector2(0, 0);
    }

    public void HideObject(Button button)
    {
        // Toggles between Hidden and shown; the caption then names the action the next press will
        // perform.
        if (selectedObject.mode == AnatomyObject.Mode.Hidden)
        {
            AnatomyController.controller.ShowObject(selectedObject);
            button.GetComponentInChildren<Text>().text = "Hide";
        }
        else
        {
            AnatomyController.controller.HideObject(selectedObject);
            button.GetComponentInChildren<Text>().text = "Show";
        }
    }


    public void IsolateObject()
    {
        AnatomyController.controller.IsolateObject(selectedObject);
    }


    public void ShowLandmarks()
    {
        // The object is isolated before its landmarks are shown, unless it already is.
        if (AnatomyController.controller.IsObjectIsolated(selectedObject) == false)
        {
            AnatomyController.controller.IsolateObject(selectedObject);
        }
        CanvasController.controller.ShowLandmarksForObject(selectedObject);
    }


    public void ShowConnectedObjects()
    {
        // The visible set is the selected object plus its connected objects; labels and landmark
        // markers are then cleared and the camera pans back to the selected object.
        List<AnatomyObject> objects = new List<AnatomyObject>();
        objects.Add(selectedObject);
        objects.AddRange(connectedObjects);
        AnatomyController.controller.UpdateStateList();

        AnatomyController.controller.SetObjectsVisible(objects);
        CameraController.controller.PanToPoint(selectedObject.transform.position);
        CanvasController.controller.RemoveAllLabels();
        CanvasController.controller.RemoveAllLandmarks();
    }


    private void IdentifyConnectedObjects()
    {
        connectedObjects.Clear();

        // A bone is linked to every object whose connections name the bone, one of its landmarks,
        // or an ID that starts with the bone's ID plus a hyphen.
        if(selectedObject.type == AnatomyObject.Type.Bone)
        {
            foreach(AnatomyObject obj in AnatomyController.controller.objectList)
            {
                foreach(AnatomyConnection connection in obj.content.Connections)
                {
                    bool objectFound = false;
                    if(connection.GetObjectID().Equals(selectedObject.anatomyID))
                    {
                        objectFound = true;
                    }
                    else
                    {
                        foreach(AnatomyObject landmark in selectedObject.landmarks)
                        {
                            if(connection.GetObjectID().Equals(landmark.anatomyID))
                            {
                                objectFound = true;
                            }
                        }
                    }
                    // For a bone ID of A, a connection to A-2 counts as a match.
                    if(connection.GetObjectID().StartsWith(selectedObject.anatomyID + "-"))
                    {
                        objectFound = true;
                    }
                    if(objectFound)
                    {
                        // Only origin and insertion connections link a bone, and each object is
                        // added once.
                        if (connection.type == "origin" || connection.type == "insertion")
                        {
                            if (connectedObjects.Contains(obj) == false)
                            {
                                connectedObjects.Add(obj);
                            }
                        }
                    }
                }
            }
        }
        else if (selectedObject.type == AnatomyObject.Type.Muscle)
        {
            // For a muscle, the IDs its own connections name are collected first and then matched
            // against every other object.
            List<string> connectionIDs = new List<string>();
            foreach(AnatomyConnection connection in selectedObject.content.Connections)
            {
                connectionIDs.Add(connection.GetObjectID());
            }

            foreach(AnatomyObject obj in AnatomyController.controller.objectList)
            {
                if(obj == selectedObject)
				{
					continue;
				}
                // Arteries, veins and nerves count if any of their connections names the muscle.
                // Any other object counts if the muscle names it, if it has the muscle's ID, if
                // the muscle names one of its landmarks, or if the muscle names an ID that starts
                // with its ID plus a hyphen.
                if(obj.type == AnatomyObject.Type.Artery || obj.type == AnatomyObject.Type.Vein || obj.type == AnatomyObject.Type.Nerve)
				{
                    foreach(AnatomyConnection connection in obj.content.Connections)
					{
                        if(connection.GetObjectID() == selectedObject.anatomyID)
                        {
                            if(connectedObjects.Contains(obj) == false)
                            {
                                connectedObjects.Add(obj);    
                                break;
                            }
						}
					}
				}
				else if (connectionIDs.Contains(obj.anatomyID) || obj.anatomyID == selectedObject.anatomyID)
				{
                    if (connectedObjects.Contains(obj) == false)
					{
						connectedObjects.Add(obj);
					}
				}
                else
                {
                    bool objFound = false;
                    foreach(AnatomyObject landmark in obj.landmarks)
                    {
                        if(connectionIDs.Contains(landmark.anatomyID))
                        {
                            objFound = true;
                        }
                    }
                    if(objFound)
                    {
                        if (connectedObjects.Contains(obj) == false)
                        {
                            connectedObjects.Add(obj);
                        }
                    
                    }
                    else
                    {
                        foreach(string id in connectionIDs)
                        {
                            if(id.StartsWith(obj.anatomyID + "-"))
                            {
                                objFound = true;
                            }
                        }
                        if(objFound)
                        {
                            if (connectedObjects.Contains(obj) == false)
                            {
                                connectedObjects.Add(obj);
                            }
                        }
                    }

                }
            }
        }
        else if(selectedObject.type == AnatomyObject.Type.Nerve || selectedObject.type == AnatomyObject.Type.Artery || selectedObject.type == AnatomyObject.Type.Vein)
        {
            // Nerves, arteries and veins link only to objects whose IDs appear in their own
            // connections.
            List<string> connections = new List<string>();
            foreach(AnatomyConnection connection in selectedObject.content.Connections)
            {
                connections.Add(connection.GetObjectID());
            }

            foreach(AnatomyObject obj in AnatomyController.controller.objectList)
            {
                if(obj == selectedObject)
                {
                    continue;
                }

                if(connections.Contains(obj.anatomyID))
                {
                    connectedObjects.Add(obj);
                }
            }
        }

        // Objects on the other side are then dropped unless either object is Center: a Left
        // selection keeps Left and Center objects and drops Right ones. Looping backwards keeps
        // the indexes valid while removing.
        for (int i = connectedObjects.Count - 1; i >= 0; i--)
        {
            if (selectedObject.position != connectedObjects[i].position && selectedObject.position != AnatomyObject.Position.Center && connectedObjects[i].position != AnatomyObject.Position.Center)
            {
                connectedObjects.RemoveAt(i);
            }
        }
    }


    private void HyperlinkSelected(string target)
    {
        Debug.Log("Hyperlink: " + target);

        // The link target is looked up on the shown object's side, or on Center for free content
        // such as the welcome page.
        AnatomyObject.Position positionToLook = AnatomyObject.Position.Center;
        if (selectedObject != null)
        {
            positionToLook = selectedObject.position;
        }

        AnatomyObject linkObject = AnatomyController.controller.FindObjectWithID(target, positionToLook);
        
        // A link to a structure that isn't in the body opens nothing.
        if (linkObject == null)
        {
            return;
        }

		List<string> options = new List<string>();
        List<UnityAction> functions = new List<UnityAction>();

        // A landmark gets one menu entry; any other object can be loaded into the panel or just
        // highlighted.
        if (linkObject.type == AnatomyObject.Type.Landmark)
        {
            options.Add("See Landmark");
            functions.Add(() => HighlightLandmark(linkObject));
        }
        else
        {
            options.Add("Show Info");
            // Show Info clears the 3D selection, highlights the object and loads it directly
            // through SetCurrentObject, bypassing ShowInfoForObject.
            functions.Add(() => 
            {
                AnatomyController.controller.DeselectObjects();
                HighlightObject(linkObject);

                SetCurrentObject(linkObject);
            });

            options.Add("See Object");
            functions.Add(() => 
            {
                HighlightObject(linkObject);
            });
        }


        // The menu opens at the pointer position, titled with the object's full name.
        Vector2 pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		PopupMenu.ShowMenu(linkObject.GetFullName(), options.ToArray(), functions.ToArray(), null, pos);
    }
    private void HighlightObject(AnatomyObject obj)
    {
        
        // Earlier highlights are cleared, except on the object shown in the panel.
        foreach (AnatomyObject anatomyObject in AnatomyController.controller.objectList)
        {
            if (anatomyObject.mode == AnatomyObject.Mode.Highlighted)
            {
                if (anatomyObject != selectedObject)
                {
                    anatomyObject.SetMode(AnatomyObject.Mode.Normal);
                }
            }
        }
        List<AnatomyObject> objectsToHighlight = new List<AnatomyObject>();
        
        // A landmark is highlighted through its parent structure.
        if (obj.type != AnatomyObject.Type.Landmark)
        {
        
            objectsToHighlight.Add(obj);
        }
        else
        {
            objectsToHighlight.Add(obj.parent);
        }

        // The ID for the mirror lookup is cut at the first space, so "A B" becomes "A".
        string id = obj.objectID;
        if (id.Contains(" "))
        {
            id = id.Split(new string[] { " " }, StringSplitOptions.None)[0];
        }
        // When a Center object is shown and the link points to a Left object, the Right object
        // with the same trimmed ID is highlighted too (or its parent, if it is a landmark).
        if (selectedObject != null && selectedObject.position == AnatomyObject.Position.Center && obj.position == AnatomyObject.Position.Left)
        {
            
            AnatomyObject objFound = AnatomyController.controller.FindObjectWithID(id, AnatomyObject.Position.Right);
            if (objFound != null)
            {
                
                if (objFound.type != AnatomyObject.Type.Landmark)
                {
                    
                    objectsToHighlight.Add(objFound);
                }
                else
                {
                    
                    objectsToHighlight.Add(objFound.parent);
                }
                
            }
        }

        foreach (AnatomyObject objectToHighlight in objectsToHighlight)
        {   
         
            objectToHighlight.SetMode(AnatomyObject.Mode.Highlighted);
            // The group is refreshed after each member's mode changes.
            objectToHighlight.group.UpdateGroup();
        }

        // The label and camera target the linked object itself, even when its parent or mirror
        // object was the one highlighted.
        CanvasController.controller.ShowLabelForObject(obj);
        CameraController.controller.LookAtPoint(obj.transform.position);
    }
    private void HighlightLandmark(AnatomyObject landmark)
    {
      
        // Highlights the landmark's parent and shows the landmark's label, whose button is then
        // hidden; GetLabelForObject must return the label that ShowLabelForObject just created.
        landmark.parent.SetMode(AnatomyObject.Mode.Highlighted);

        CanvasController.controller.ShowLabelForObject(landmark);

        AnatomyLabel label = CanvasController.controller.GetLabelForObject(landmark);
        label.SetButtonHidden();
    }
}
