/*
 * Runs the about panel: it shows the app version at start, switches tab content and tab icon
 * highlights when a tab button is pressed, and opens external links.
 */
using UnityEngine;
using UnityEngine.UI;
 
public class AboutPanel : Panel {
	public Text title;
	public GameObject tabBar;
	public GameObject[] tabs;
	public Text versionNumberLabel;

	protected override void Start ()
	{
		base.Start();

		versionNumberLabel.text = "Version " + Application.version;
	}

	public void SelectedTab (Button button)
	{
		title.text = button.GetComponentInChildren<Text>().text;
		
		// The pressed button's sibling index under the tab bar picks the tabs entry, so buttons
		// and the tabs array must share one order; e.g. the third button shows tabs[2] and hides
		// all others.
		for (int i = 0; i < tabs.Length; i++) {
			tabs[i].SetActive(i == button.transform.GetSiblingIndex());
		}
		
		foreach (Transform tabIcon in tabBar.transform) {
			Image highlight = null;
			foreach (Transform child in tabIcon) {
				if (child.name == "Highlight") {
					highlight = child.GetComponent<Image>();
				}
			}
			highlight.gameObject.SetActive(tabIcon.gameObject == button.gameObject);
		}
	}

	public void RateApp ()
	{
		Application.OpenURL("market://details?id=com.example.viewer");
	}
	
	public void ContactUs ()
	{
		Application.OpenURL("mailto:feedback@viewer.example");
	}
}
