/*
 * Manages one group of parts that can be drawn either as a single combined mesh on the group's own
 * renderer or as separate parts. The constructor takes from AnatomyController's object list every
 * object whose transform is a direct child of the group and links it back to the group, so that
 * list must be filled first. UpdateGroup reads the members' modes and calls SetMode. SetMode
 * either turns the combined renderer on and clears the parts' meshes, or loads each part's mesh
 * from the group's asset bundle. SetLowDetail swaps which renderer is used for the combined view.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnatomyObjectGroup {
	
	public Mode mode;
	public List<AnatomyObject> objects;
	public Transform transform;
	public MeshRenderer meshRenderer;
	MeshRenderer mainRenderer;
	MeshRenderer lowDetailRenderer;
	
	public enum Mode {
		Combined, Split, Hidden, Individual
	}
	
	public AnatomyObjectGroup(Transform transform) {
		this.transform = transform;
		mode = Mode.Split;
		objects = new List<AnatomyObject>();
		foreach (AnatomyObject o in AnatomyController.controller.objectList) {
			if (o.transform.parent == this.transform) {
				objects.Add(o);
				o.group = this;
			}
		}
		
		//Find the mesh renderer for this group
		mainRenderer = transform.GetComponent<MeshRenderer>();
		//Find the low poly mesh, if any
		foreach (Transform t in transform) {
			// If several children carry "[lod]", the last one found is kept; with none,
			// lowDetailRenderer stays null and SetLowDetail cannot be used.
			if (t.name.Contains("[lod]")) {
				lowDetailRenderer = t.GetComponent<MeshRenderer>();
			}
		}
		meshRenderer = mainRenderer;
	}
	
	public void SetMode(Mode newMode) {
		// Repeating the current mode returns early, so Split does not reload the bundle on every
		// update.
		if (mode == newMode) return;
		Mode previousMode = mode;
		mode = newMode;
		
		if (mode == Mode.Combined) {
			meshRenderer.enabled = true;
			if (previousMode == Mode.Hidden) {
				transform.gameObject.SetActive(true);
				FadeAnimation.FadeObject(meshRenderer.transform, false);
			}

			foreach (AnatomyObject o in objects) {
				o.meshRenderer.enabled = false;
				// Clearing sharedMesh releases the part meshes while the combined mesh is shown;
				// Split loads them again.
				o.meshFilter.sharedMesh = null;
			}

		} else if (mode == Mode.Split) {
			transform.gameObject.SetActive(true);
			meshRenderer.enabled = false;

			//Load the group's bundle
			string bundleName = transform.name.Replace("[group]", "body").Replace(" ", "-");
			var bundle = AssetBundle.LoadFromFile(AppController.assetBundlePath + bundleName);

			foreach (AnatomyObject o in objects) {
				o.meshRenderer.enabled = true;
				// Each part's mesh is looked up by its objectID; a missing or non-mesh asset
				// leaves sharedMesh null.
				o.meshFilter.sharedMesh = bundle.LoadAsset(o.objectID) as Mesh;
			}

			bundle.Unload(false);

		} else if (mode == Mode.Hidden) {
			if (previousMode == Mode.Combined) {
				FadeAnimation.FadeObject(meshRenderer.transform, true, false, true);
			}
			foreach (AnatomyObject o in objects) {
				o.meshRenderer.enabled = false;
				o.meshFilter.sharedMesh = null;
			}
		}
	}
	
	public void UpdateGroup() {
		//If all objects are visible, turn the group to Combined
		//Else If all objects are hidden, hide the group
		//Otherwise, turn the group to split
		bool allVisible = true;
		bool allHidden = true;
		foreach (AnatomyObject o in objects) {
			// Faded and Highlighted count as visible here. For example, one Hidden member among
			// three gives Split, and an empty group counts as all visible and becomes Combined.
			if (o.mode == AnatomyObject.Mode.Hidden) allVisible = false;
			if (o.mode != AnatomyObject.Mode.Hidden) allHidden = false;
		}
		
		if (allVisible) {
			SetMode(Mode.Combined);
		} else if (allHidden) {
			SetMode(Mode.Hidden);
		} else {
			SetMode(Mode.Split);
		}
	}

	//Low detail mesh
	public void SetLowDetail(bool lowDetail) {
		// Only Combined mode shows either renderer. meshRenderer is repointed so that later
		// SetMode calls enable the chosen one.
		if (lowDetail) {
			mainRenderer.enabled = false;
			if (mode == Mode.Combined) {
				lowDetailRenderer.enabled = true;
			} else {
				lowDetailRenderer.enabled = false;
			}
			meshRenderer = lowDetailRenderer;
		} else {
			lowDetailRenderer.enabled = false;
			if (mode == Mode.Combined) {
				mainRenderer.enabled = true;
			} else {
				mainRenderer.enabled = false;
			}
			meshRenderer = mainRenderer;
		}
	}
	
	// Check if this group contains a specific object
	public bool ContainsObject(AnatomyObject anatomyObject) {
		return objects.Contains(anatomyObject);
	}
}
