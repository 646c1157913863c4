/*
 * Pops up a menu for one body system next to the button that opened it, with rows that show, hide
 * or isolate the system's objects, either all of them or one type. CreateMenu loads and caches the
 * prefabs, fills the rows and stores the opener's centre in targetPosition. Start then runs
 * SetPosition, which waits a frame before placing the menu. A row button builds the full list of
 * objects to be visible, hands it to AnatomyController and moves the camera if some are out of
 * view. A touch that begins outside the menu destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SystemMenu : MonoBehaviour
{
    public RectTransform arrowTransform;

    /// <summary>
    /// Prefabs are loaded from Resources on first use and shared by every menu.
    /// </summary>
    private static GameObject menuPrefab;
    private static GameObject rowPrefab;
    private static GameObject linePrefab;

    private RectTransform rectTransform;
    private string system;
    /// <summary>
    /// Canvas-unit point at the opener's centre, with y as a negative offset from the top;
    /// CreateMenu sets it before Start runs.
    /// </summary>
    private Vector2 targetPosition;
    
    void Start()
    {
        rectTransform = GetComponent<RectTransform>();

        // Reposition elements along the bottom.
        if (AppController.phone)
        {
            // On phones the arrow is turned a quarter turn and anchored 32 units below the menu's
            // bottom centre.
            arrowTransform.transform.rotation = Quaternion.Euler(0, 0, 90); 
            arrowTransform.pivot = new Vector2(0.0f, 0.5f);
            arrowTransform.anchorMin = new Vector2(0.5f, 0.0f);
            arrowTransform.anchorMax = new Vector2(0.5f, 0.0f);
            arrowTransform.anchoredPosition = new Vector2(0, -32);
        }

        StartCoroutine("SetPosition");
    }

    void Update()
    {
        // Only the first touch and only its Began phase count.
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began && !RectTransformUtility.RectangleContainsScreenPoint(rectTransform, touch.position))
            {
                Close();
            }
        }
    }

    IEnumerator SetPosition()
    {
        // Place it off screen to avoid jump in position when setting the anchoredPosition.
        rectTransform.anchoredPosition = new Vector2(-500, -500);

        // The menu's sizeDelta, which the clamping below reads, is taken only after this one-frame
        // wait.
        yield return 0;

        Vector2 point = targetPosition;

        if (AppController.phone)
        {
            // The bottom-centre pivot puts the menu 20 units above the opener's centre.
            rectTransform.pivot = new Vector2(0.5f, 0.0f);
            point.y += 20;

            // Check whether the menu goes off the left or right hand side and adjust accordingly.
            if (point.x - (rectTransform.sizeDelta.x / 2) < 10.0f) {
                point.x = 10.0f + (rectTransform.sizeDelta.x / 2);
            } else if (point.x + (rectTransform.sizeDelta.x / 2) > Screen.width / CanvasController.controller.GetScaleFactor() - 10.0f) {
                point.x = Screen.width / CanvasController.controller.GetScaleFactor() - 10.0f - (rectTransform.sizeDelta.x / 2);
            }

            // Bring arrow back into position.
            float deltaX = targetPosition.x - point.x;
            // The arrow shifts back by the same amount, here 50 - 110 = -60, so it still points at
            // the opener.
            arrowTransform.anchoredPosition += new Vector2(deltaX, 0);
        }
        else if (AppController.tablet)
        {
            // Tablets place the menu 50 units right of the opener's centre.
            point.x += 50;
        }

        rectTransform.anchoredPosition = point;
    }

    void Close()
    {
        Destroy(gameObject);
    }

    void AddRow(string title, string type)
    {
        if (rowPrefab == null)
        {
            rowPrefab = Resources.Load("Prefabs/SystemMenuRow") as GameObject;
        }

        GameObject row = GameObject.Instantiate(rowPrefab);
        row.transform.SetParent(transform, false);
        // AddRow(title) passes "all", so both that and an empty type give the name "Row (all)".
        row.name = (!string.Empty.Equals(type) ? "Row (" + type + ")" : "Row (all)");

        Text text = row.GetComponentInChildren<Text>();
        text.text = title;

        Button[] buttons = row.GetComponentsInChildren<Button>();
        foreach (Button button in buttons)
        {
            // Every button in the row gets the row's type; ButtonPressed reads the button's own
            // name to choose the action.
            button.onClick.AddListener(delegate()
            {
                ButtonPressed(button, type);
            });
        }
    }

    void AddRow(string title)
    {
        AddRow(title, "all");
    }

    void AddLine()
    {
        if (linePrefab == null)
        {
            linePrefab = Resources.Load("Prefabs/SystemMenuDivider") as GameObject;
        }

        GameObject line = GameObject.Instantiate(linePrefab);
        line.name = "Line";
        line.transform.SetParent(transform, false);
    }

    void ButtonPressed(Button button, string type)
    {
        AnatomyObject.Type objectType = AnatomyObject.GetType(type);
        
        List<AnatomyObject> objectList = new List<AnatomyObject>();
        // Show keeps every object that is not hidden and adds the system's objects of the chosen
        // type, or all of the system for "all".
        if (button.name.Contains("Show"))
        {
            // Start with objects that are already visible.
            foreach (AnatomyObject anatomyObject in AnatomyController.controller.objectList)
            {
                if ((anatomyObject.system == system) &&
                     (type == "all" || anatomyObject.type == objectType))
                {
                    objectList.Add(anatomyObject);
                }
                else if (anatomyObject.mode != AnatomyObject.Mode.Hidden)
                {
                    objectList.Add(anatomyObject);
                }
            }

            CanvasController.controller.SetSubtitle(string.Empty);
        }
        else if (button.name.Contains("Hide"))
        {
            // Start with objects that are already visible.
            foreach (AnatomyObject anatomyObject in AnatomyController.controller.objectList)
            {
                // Hide keeps every object that is not hidden except the system's objects of the
                // chosen type; for "all" the inner check is false, so the whole system drops out.
                if ((anatomyObject.system == system) &&
                    (anatomyObject.mode != AnatomyObject.Mode.Hidden))
                {
                    // If the current object is of the type being hidden, don't add it.
                    if (type != "all" && anatomyObject.type != objectType) {
                        objectList.Add(anatomyObject);
                    }
                } 
                else if (anatomyObject.mode != AnatomyObject.Mode.Hidden) 
                {
                    objectList.Add(anatomyObject);
                }
            }

            CanvasController.controller.SetSubtitle(string.Empty);
        }
        else if (button.name.Contains("Isolate"))
        {
            foreach (AnatomyObject anatomyObject in AnatomyController.controller.objectList)
            {
                // Isolate keeps only the system's objects of the chosen type and drops everything
                // else.
                if (anatomyObject.system == system)
                {
                    if (type == "all" || anatomyObject.type == objectType) {
                        objectList.Add(anatomyObject);
                    }
                }
            }

            // Example: "skeletal" becomes "Skeletal System".
            string systemLabel = system[0].ToString().ToUpper()+ system.Substring(1) +" System";
            CanvasController.controller.SetSubtitle(systemLabel);
        }

        AnatomyController.controller.UpdateStateList();
        // The list names everything meant to be visible afterwards, not only the change.
        AnatomyController.controller.SetObjectsVisible(objectList);

        // The camera moves only when some listed object is out of view.
        if (!CameraController.controller.CheckObjectsAreVisible(objectList)) {
            CameraController.controller.MoveCameraToObjects(objectList, string.Empty);
        }
    }

    public static void CreateMenu(string system, Button button)
    {
        if (menuPrefab == null)
        {
            menuPrefab = Resources.Load("Prefabs/SystemMenu") as GameObject;
        }

        GameObject obj = GameObject.Instantiate(menuPrefab);
        obj.name = "System Menu (" + system + ")";
        obj.transform.SetParent(CanvasController.controller.transform, false);

        // Get menu object.
        SystemMenu systemMenu = obj.GetComponent<SystemMenu>();
        // Unity calls Start after Instantiate returns, so system and targetPosition are set before
        // Start and SetPosition use them.
        systemMenu.system = system;

        // Populate menu items.
        if (system == "muscular")
        {
            // Single-row systems use type "all"; the skeletal menu has no all-types row.
            systemMenu.AddRow("Muscles");
        }
        else if (system == "skeletal")
        {
            systemMenu.AddRow("Bones", "bone");
            systemMenu.AddRow("Connective Tissue", "ligament");
        }
        else if (system == "nervous")
        {
            systemMenu.AddRow("Nervous System");
            systemMenu.AddLine();
            systemMenu.AddRow("Nerves", "nerve");
            systemMenu.AddRow("Brain", "organ");
        }
        else if (system == "circulatory")
        {
            systemMenu.AddRow("Circulatory System");
            systemMenu.AddLine();
            systemMenu.AddRow("Arteries", "artery");
            systemMenu.AddRow("Veins", "vein");
            systemMenu.AddRow("Heart", "organ");
        }
        else if (system == "digestive")
        {
            systemMenu.AddRow("Digestive System");
        }
        else if (system == "respiratory")
        {
            systemMenu.AddRow("Respiratory System");
        }
        else if (system == "urinary")
        {
            systemMenu.AddRow("Urinary System");
        }
        else if (system == "reproductive")
        {
            systemMenu.AddRow("Reproductive System");
        }
        else if (system == "lymphatic")
        {
            systemMenu.AddRow("Lymphatic System");
        }
        else if (system == "sensory")
        {
            systemMenu.AddRow("Sensory Organs");
        }

        // Position to button just clicked.
        RectTransform buttonRect = button.GetComponent<RectTransform>();
        Vector3[] corners = new Vector3[4];
        buttonRect.GetWorldCorners(corners);

        Vector2 position = Vector2.zero;
        // Averaging the four corners gives the button centre, each y turned into a negative offset
        // from the top: corners at 700 and 740 on an 800-pixel screen give -100 and -60, averaging
        // -80.
        for (int index = 0; index < corners.Length; index++)
        {
            position.x += corners[index].x;
            position.y += -(Screen.height - corners[index].y);
        }

        position /= 4;

        // Dividing by the canvas scale factor turns pixels into canvas units: -80 at scale 2
        // becomes -40.
        position /= CanvasController.controller.GetScaleFactor();

        systemMenu.targetPosition = position;
    }
}
