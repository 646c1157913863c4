using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LoadController : MonoBehaviour {
	public RectTransform loadingBar;

	private RectTransform loadingBarFrame;
	private List<AnatomyObject> objectList;

	void Start ()
	{
		GameObject mainCanvas = CanvasController.controller.gameObject;
		if (AppController.phone == true) {
			CanvasScaler mainScaler = mainCanvas.GetComponent<CanvasScaler>();
			CanvasScaler loadScaler = GetComponent<CanvasScaler>();
			// On phones the loading canvas uses twice the main reference resolution, making its UI
			// half as large.
			loadScaler.referenceResolution = mainScaler.referenceResolution * 2;
		}
		mainCanvas.SetActive(false); // Hide the canvas to prevent raycasts from hitting and reset objects
		gameObject.SetActive(true);
		
		loadingBarFrame = loadingBar.parent.GetComponent<RectTransform>();

		objectList = new List<AnatomyObject>();
		// Types load in this order, so bones appear first and muscles last.
		AnatomyObject.Type[] typeOrder = { AnatomyObject.Type.Bone, AnatomyObject.Type.Ligament, AnatomyObject.Type.Organ,
			AnatomyObject.Type.Artery, AnatomyObject.Type.Vein, AnatomyObject.Type.Nerve, AnatomyObject.Type.Muscle };

		foreach (AnatomyObject.Type type in typeOrder) {
			List<AnatomyObject> newCategory = new List<AnatomyObject>();

			foreach (AnatomyObject anatomyObject in AnatomyController.controller.objectList) {
				if (anatomyObject.type != type) {
					continue;
				}

				// Insertion keeps each category sorted from highest y to lowest, so parts load
				// from head to feet.
				foreach (AnatomyObject checkObject in newCategory) {
					if (anatomyObject.transform.position.y > checkObject.transform.position.y) {
						newCategory.Insert(newCategory.IndexOf(checkObject), anatomyObject);
						break;
					}
				}

				// Added at the end when no lower object exists, including into an empty list.
				if (newCategory.Contains(anatomyObject) == false) {
					newCategory.Add(anatomyObject);
				}

				// Hidden until its mesh is loaded; the group check below treats an enabled
				// renderer as loaded.
				anatomyObject.meshRenderer.enabled = false;
			}

			objectList.AddRange(newCategory);
		}
		
		if (AppController.phone == true) {
			CameraController.controller.transform.position = new Vector3(-1.6f, 6f, 5.4f);
			CameraController.controller.transform.eulerAngles = new Vector3(20f, 160f, 0);
		}
		else if (AppController.tablet == true) {
			CameraController.controller.transform.position = new Vector3(0, 6f, 5.6f);
			CameraController.controller.transform.eulerAngles = new Vector3(20f, 180f, 0);
		}
		CameraController.controller.SetUserControlEnabled(false);
		AnatomyController.controller.objectSelectionEnabled = false;

		// Disable all groups because this looks fancy during load
		foreach (AnatomyObjectGroup group in AnatomyController.controller.groupList) {
			group.SetLowDetail(false);
			group.meshRenderer.enabled = false;
		}
		
		StartCoroutine("LoadParts");
	}

	private IEnumerator LoadParts ()
	{
		// Yield after each object, because the load speed is determined by graphics performance as well as platform
		// Loading the mesh takes almost 0.1 seconds, so a large framerate drop is expected

		Debug.Log("Start loading...");

		// Go through the object list and load each mesh
		AssetBundle lowDetailBodyMeshes = AssetBundle.LoadFromFile(AppController.assetBundlePath + "body-low-detail");
		AssetBundle lowDetailGroupMeshes = AssetBundle.LoadFromFile(AppController.assetBundlePath + "body-groups-low-detail");
		AssetBundle groupMeshBundle = null;
		for (int i = 0; i < objectList.Count; i++) {
			AnatomyObject obj = objectList[i];

			obj.meshFilter.sharedMesh = lowDetailBodyMeshes.LoadAsset(obj.objectID) as Mesh;
			obj.meshRenderer.enabled = true;

			obj.meshCollider = obj.transform.gameObject.AddComponent<MeshCollider>();
			obj.meshCollider.sharedMesh = obj.meshFilter.sharedMesh;

			obj.boundsCenter = obj.meshCollider.bounds.center;
			obj.boundsExtents = obj.meshCollider.bounds.extents;

			// See if this object is part of a group and the group has been loaded completely
			foreach (AnatomyObjectGroup group in AnatomyController.controller.groupList) {
				// Individual-mode groups never get combined meshes.
				if (group.mode == AnatomyObjectGroup.Mode.Individual) {
					continue;
				}

				bool allMeshesLoaded = true;
				foreach (AnatomyObject anatomyObject in group.objects) {
					if (anatomyObject.meshRenderer.enabled == false) {
						allMeshesLoaded = false;
					}
				}

				if (allMeshesLoaded == true) {
					// The bundle name comes from the first member's type, so groups must not be
					// empty.
					string bundleName = group.objects[0].type.ToString().ToLower();
					if (group.transform.name.Contains(bundleName) == false) {
						// The name does not always correspond directly to the name of the GameObject type
						bundleName = "object";
					}
					// A group bundle is reloaded only when the needed name changes, so groups of
					// one type in a row share it.
					if (groupMeshBundle == null || groupMeshBundle.name.Contains(bundleName) == false) {
						// Do not load the mesh bundle unless it's needed
						// The meshes have already been extracted from the AssetBundle to shared assets files, so the actual files
						// on disk do not have to be persistent
						if (groupMeshBundle != null) {
							groupMeshBundle.Unload(false);	// Frees some memory when the application is running on a computer
						}
						groupMeshBundle = AssetBundle.LoadFromFile(AppController.assetBundlePath + "body-groups-" + bundleName);
						Debug.Log("LOAD BUNDLE: body-groups-" + bundleName + " (" + obj.objectID + ")");
					}

					// Set the mesh of the group to the one in the AssetBundle because there's no other way to serialize a Mesh
					MeshFilter meshFilter = group.transform.GetComponent<MeshFilter>();
					meshFilter.sharedMesh = groupMeshBundle.LoadAsset(group.transform.name) as Mesh;

					// Replace the low-detail mesh as well
					Mesh lowDetailMesh = lowDetailGroupMeshes.LoadAsset(group.transform.name + " (low detail)") as Mesh;
					foreach (Transform child in group.transform) {
						if (child.name.Contains("[lod]") == true) {
							child.GetComponent<MeshFilter>().sharedMesh = lowDetailMesh;
						}
					}

					group.SetMode(AnatomyObjectGroup.Mode.Combined);

					// Automatically enable low-detail for this group if it's located on the lower half of the body
					Vector3 averagePosition = Vector3.zero;
					foreach (AnatomyObject member in group.objects) {
						averagePosition += member.transform.position;
					}
					// Assumes the group has members; an empty group would divide by zero.
					averagePosition /= group.objects.Count;

					if (averagePosition.y < 5) {
						// 5 is about the halfway point where the feet start
						group.SetLowDetail(true);
					}
				}
			}

			Vector2 size = loadingBar.sizeDelta;
			// Progress uses i before this object is counted, so the bar ends just short of full.
			size.x = loadingBarFrame.rect.width * ((float)i / objectList.Count);
			loadingBar.sizeDelta = size;

			// Yields every fifth object to keep the UI responsive.
			if (i % 5 == 0) {
				// Framerate lowered to 6-7 FPS during this load period, so it takes even less time
				// Occasionally yield to prevent UI from feeling frozen
				yield return null;
			}
		}

		lowDetailBodyMeshes.Unload(false);
		lowDetailGroupMeshes.Unload(false);
		// Assumes at least one group finished loading; otherwise this bundle is still null.
		groupMeshBundle.Unload(false);
		Resources.UnloadUnusedAssets();

		Debug.Log("Load finished");

		StartCoroutine("FinishLoading");
		StartCoroutine("AnimateCanvases");
	}

	private IEnumerator FinishLoading ()
	{
		foreach (AnatomyObjectGroup group in AnatomyController.controller.groupList) {
			if (group.meshRenderer.enabled == false) {
				Debug.LogError("Group not enabled: " + group.transform.name);
			}
		}
		
		yield return new WaitForSeconds(0.2f);
		
		if (AppController.phone == true) {
			CameraController.controller.MoveToPoint(new Vector3(0, 6.4f, 3.2f), Quaternion.Euler(15, 180, 0));
		}
		else if (AppController.tablet == true) {
			CameraController.controller.MoveToPoint(new Vector3(0.75f, 6.4f, 2), Quaternion.Euler(15, 200, 0));
		}
		CameraController.controller.SetUserControlEnabled(true);
		AnatomyController.controller.objectSelectionEnabled = true;
	}

	private IEnumerator AnimateCanvases ()
	{
		GameObject mainCanvas = CanvasController.controller.gameObject;
		mainCanvas.SetActive(true);
		CanvasGroup mainCanvasGroup = mainCanvas.gameObject.AddComponent<CanvasGroup>();
		mainCanvasGroup.alpha = 0;

		CanvasGroup loadingCanvasGroup = gameObject.AddComponent<CanvasGroup>();
		// Fades out in about 20 steps, each at least 0.01 s.
		for (float i = 1; i >= 0; i -= 0.05f) {
			loadingCanvasGroup.alpha = i;

			yield return new WaitForSeconds(0.01f);
		}
		// The loading canvas is disabled before the main canvas fades in so both never draw
		// together.
		GetComponent<Canvas>().enabled = false;

		for (float i = 0; i <= 1; i += 0.05f) {
			mainCanvasGroup.alpha = i;

			yield return new WaitForSeconds(0.01f);
		}
		Destroy(mainCanvasGroup);

		Destroy(gameObject);
	}
}
