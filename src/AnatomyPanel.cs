/*
 * Lets the user pick systems and regions with toggles. When the panel is closed through
 * UpdateAnatomy, only the anatomy objects that match both choices are shown. Start collects every
 * Toggle under the panel once. PanelClosed then reads each active, switched-on toggle's name,
 * clears labels and landmarks, and sets the matching objects visible. If none of them is on
 * screen, it moves the camera to them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AnatomyPanel : Panel {

	private List<Toggle> toggleButtons;

	private bool updateAnatomyAfterClosing;

	protected override void Start () {
		base.Start();

		toggleButtons = new List<Toggle>();
		FindToggleButtons(transform);
	}

	/// <summary>
	/// Recurses depth-first through every child, inactive ones included, so toggles hidden at Start
	/// are still collected and are filtered by IsActive later.
	/// </summary>
	private void FindToggleButtons (Transform t) {
		Toggle toggle = t.GetComponent<Toggle>();
		if (toggle != null) {
			toggleButtons.Add(toggle);
		}
		foreach (Transform child in t) {
			FindToggleButtons(child);
		}
	}

	public void UpdateAnatomy () {
		updateAnatomyAfterClosing = true;
		ClosePanel();
	}

	/// <summary>
	/// Closing the panel any other way leaves the scene unchanged; the flag is cleared before the
	/// work so the next close starts fresh.
	/// </summary>
	protected override void PanelClosed () {
		if (!updateAnatomyAfterClosing) {
			return;
		}
		updateAnatomyAfterClosing = false;

		List<AnatomyObject.Type> typeList = new List<AnatomyObject.Type>();
		List<string> regionList = new List<string>();

		foreach (Toggle toggle in toggleButtons) {
			if (toggle.isOn && toggle.IsActive()) {
				// The value is the text between the first '(' and the first ')', so a toggle named
				// 'Region (X)' yields 'X'; 'Type' or 'Region' in the name decides which list it
				// joins.
				int indexStart = toggle.name.IndexOf("(") + 1;
				int indexEnd = toggle.name.IndexOf(")");
				string s = toggle.name.Substring(indexStart, indexEnd - indexStart);

				if (toggle.name.Contains("Type")) {
					AnatomyObject.Type type = AnatomyObject.GetType(s);
					if (!typeList.Contains(type)) {
						typeList.Add(type);
					}
				} else if (toggle.name.Contains("Region")) {
					if (!regionList.Contains(s)) {
						regionList.Add(s);
					}
				}
			}
		}

		// An empty system or region selection stops here, before any labels are removed or any
		// visibility changes.
		if (typeList.Count == 0 || regionList.Count == 0) {
			Alert.ShowAlert("Anatomy", "Select at least one system and region.");
			return;
		}

		CanvasController.controller.RemoveAllLabels();
		CanvasController.controller.RemoveAllLandmarks();
		AnatomyController.controller.UpdateStateList();

		List<AnatomyObject> objectsToSet = new List<AnatomyObject>();

		foreach (AnatomyObject anatomyObject in AnatomyController.controller.objectList) {
			bool hasType = typeList.Contains(anatomyObject.type);
			bool inRegion = false;
			// An object qualifies when its region contains any of the selected region strings.
			foreach (string region in regionList) {
				if (anatomyObject.region.Contains(region)) {
					inRegion = true;
				}
			}
			if (hasType && inRegion) {
				objectsToSet.Add(anatomyObject);
			}
		}

		AnatomyController.controller.SetObjectsVisible(objectsToSet);

		bool objectInView = false;
		// An object counts as on screen when its own renderer is enabled and visible, or else when
		// its parent's renderer is visible.
		foreach (AnatomyObject anatomyObject in objectsToSet) {
			if (anatomyObject.meshRenderer.enabled && anatomyObject.meshRenderer.isVisible) {
				objectInView = true;
			} else {
				MeshRenderer parentRenderer = anatomyObject.transform.parent.GetComponent<MeshRenderer>();
				if (parentRenderer.isVisible) {
					objectInView = true;
				}
			}
		}
		if (!objectInView) {
			CameraController.controller.MoveCameraToObjects(objectsToSet, string.Empty);
		}

	}

}
