using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PopupMenu : MonoBehaviour
{
	private static GameObject menuPrefab;

	public GameObject buttonPrefab;
	public GameObject imageButtonPrefab;
	public Text title;

	private RectTransform rectTransform;

	private void Start()
	{
		rectTransform = GetComponent<RectTransform>();
	}

	private void AddButton(string title, UnityEngine.Events.UnityAction action)
	{
		// add a new button to the menu
		GameObject buttonObj = Instantiate(buttonPrefab);
		buttonObj.transform.SetParent(this.transform, false);

		// setup the button callback
		Button button = buttonObj.GetComponent<Button>();
		button.onClick.AddListener(action);
		// Close is added after the action, so every button dismisses the menu once its action has
		// run.
		button.onClick.AddListener(Close);

		// set the title
		Text titleText = buttonObj.GetComponentInChildren<Text>();
		titleText.text = title;
	}

	private void AddImageButton(string title, UnityEngine.Events.UnityAction action, Sprite icon)
	{
		// add a new button to the menu
		GameObject buttonObj = Instantiate(imageButtonPrefab);
		buttonObj.transform.SetParent(this.transform, false);

		// setup the button callback
		Button button = buttonObj.GetComponent<Button>();
		button.onClick.AddListener(action);
		button.onClick.AddListener(Close);

		// set the title
		Text titleText = buttonObj.GetComponentInChildren<Text>();
		titleText.text = title;

		// set the icon
		Image iconImage = buttonObj.transform.GetChild(1).GetComponent<Image>();
        iconImage.sprite = icon;
	}
    
	private void Close()
	{
		// just destroy this popup
		Destroy(gameObject);
	}

	private void Update()
	{
		if (Input.touchCount > 0)
		{
			Touch t = Input.GetTouch(0);

			if (t.phase == TouchPhase.Began)
			{
				// A touch that begins anywhere outside the menu closes it.
				if (!RectTransformUtility.RectangleContainsScreenPoint(rectTransform, t.position))
				{
					Close();
				}
			}
		}
	}

	// these functions are generally intended for use on iPad, where we present a popup menu from an incoming button
	public static void ShowMenu(string title, string[] buttonTitles, UnityEngine.Events.UnityAction[] buttonActions, Sprite[] icons, RectTransform relativeToObject)
	{
		// get the center of the relative object
		Vector2 center = Vector2.zero;

		Vector3[] corners = new Vector3[4];
		relativeToObject.GetWorldCorners(corners);

		for (int i = 0; i < corners.Length; i++)
		{
			center.x += corners[i].x;
			center.y += corners[i].y;
		}
		// The average of the four world corners is the centre of the source object.
		center = center / 4;
        
		PopupMenu menu = CreateMenu(title, buttonTitles, buttonActions, icons);
        RectTransform r = menu.GetComponent<RectTransform>();

		Vector2 pivot = Vector2.zero;
		Vector2 moveSpace = Vector2.zero;

		// The 210-unit menu width is converted to screen pixels so it can be compared with the
		// Screen sizes.
		float menuWidth = 210 * CanvasController.controller.GetScaleFactor();
        
		// Near the right edge the menu is anchored to the right and its x becomes negative,
		// measured from that edge.
		if (center.x > Screen.width - (menuWidth / 2))
		{
			pivot.x = 1;
			center.x = -(Screen.width - center.x);
			moveSpace.x = -30;
		}
		else if (center.x > menuWidth / 2)
		{
			pivot.x = 0.5f;
			// In the middle the position is measured from the centre of the screen to match the
			// 0.5 anchor.
			center.x = center.x - (Screen.width / 2f);
		}
		else
		{
			moveSpace.x = 30;

			// on phone need to adjust for the arrow
			if (AppController.phone)
			{
				moveSpace.x = -20;
			}
		}

		// The vertical check also uses the menu width as its margin.
		if (center.y > Screen.height - (menuWidth / 2))
		{
			pivot.y = 1;
			center.y = -(Screen.height - center.y);
			moveSpace.y = 20;

			// on phone need to adjust for the arrow
			if (AppController.phone)
			{
				moveSpace.y = -20;
			}
		}
		else if (center.y > menuWidth / 2)
		{
			pivot.y = 0.5f;
			center.y = center.y - (Screen.height / 2f);
		}
		else
		{
			moveSpace.y = 20;
		}

		// set the final position
		center = center / CanvasController.controller.GetScaleFactor();
        r.anchoredPosition = center + moveSpace;

		// set the pivot so the menu will expand correctly
		r.anchorMin = pivot; 
		r.anchorMax = pivot;
		r.pivot = pivot;
	}
    
	// these functions are generally intended for use on iPhone
	public static void ShowMenu(string title, string[] buttonTitles, UnityEngine.Events.UnityAction[] buttonActions, Sprite[] icons, Vector2 center)
	{
        PopupMenu menu = CreateMenu(title, buttonTitles, buttonActions, icons);
        RectTransform r = menu.GetComponent<RectTransform>();

		// position the menu based on the provided canvas space, making sure it fits in the screen
		// work out if we should position above or below based on available space
		Vector2 menuPos = center = center / CanvasController.controller.GetScaleFactor();
		Vector2 screenSize = new Vector2(Screen.width, Screen.height) / CanvasController.controller.GetScaleFactor();
		// The estimated height is a 25-unit header plus 40 per button; three buttons give 145.
		int menuHeight = 25 + (buttonTitles.Length * 40);

		// If there is room above the point the menu goes 20 units above it; otherwise it is
		// dropped below by its height plus 20.
		if (menuPos.y < screenSize.y - menuHeight)
		{
			menuPos.y += 20;
		}
		else
		{
			menuPos.y -= menuHeight + 20;
		}

		// make sure the menu fits to the left and right of the screen
		if (menuPos.x - (r.sizeDelta.x / 2) < 10)
		{
			menuPos.x = 10 + r.sizeDelta.x / 2;
		}
		if (menuPos.x + (r.sizeDelta.x / 2) > screenSize.x - 10)
		{
			menuPos.x = screenSize.x - 10 - r.sizeDelta.x / 2;
		}

        r.anchoredPosition = menuPos;
	}

	private static PopupMenu CreateMenu(string title, string[] buttonTitles, UnityEngine.Events.UnityAction[] buttonActions, Sprite[] icons)
	{
		if (menuPrefab == null)
		{
			menuPrefab = Resources.Load("Prefabs/PopupMenu") as GameObject;
		}

		GameObject menuObj = Instantiate(menuPrefab);
		menuObj.transform.SetParent(CanvasController.controller.transform, false);
		PopupMenu menu = menuObj.GetComponent<PopupMenu>();

		// set the title, for iPhone this will be empty
		if (title.Length > 0)
		{
			menu.title.text = title;
		}
		else
		{
			// remove title object if not required
			foreach (Transform child in menu.transform)
			{
				child.gameObject.SetActive(false);
			}
		}

		// set the buttons
		if (icons != null)
		{
			// buttons with images
			for (int i = 0; i < buttonTitles.Length; i++)
			{
				menu.AddImageButton(buttonTitles[i], buttonActions[i], icons[i]);
			}
		}
		else
		{
			// buttons with text only
			for (int i = 0; i < buttonTitles.Length; i++)
			{
				menu.AddButton(buttonTitles[i], buttonActions[i]);
			}
		}

		return menu;
	}
}
