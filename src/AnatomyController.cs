/*
 * Builds and drives the anatomy model: at startup it collects the AnatomyObjects under `body`,
 * fills in names, regions, systems and content from the XML in contentTextFile, removes landmarks
 * from the main list and wraps each direct child of `body` in an AnatomyObjectGroup. At runtime
 * Update turns one-finger taps into selection (SingleTapAction) and double-tap camera moves
 * (DoubleTapAction), and refreshes group detail through UpdateLOD. Show, hide and isolate requests
 * first push an undo snapshot with UpdateStateList, then go through SetObjectsVisible. That method
 * stages fades by body system in the FadeObjects coroutine, and animatingObjects blocks further
 * visibility changes and Undo while the fades run. Label, panel and camera work is handed to the
 * CanvasController and CameraController singletons.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AnatomyController : MonoBehaviour
{
	/// <summary>
	/// Static access point set in Awake; if more than one instance wakes, the last one to run Awake
	/// is the one stored.
	/// </summary>
	public static AnatomyController controller;
	public Transform body;
	public TextAsset contentTextFile;
	/// <summary>
	/// After Awake this holds every non-landmark object found below `body`, in depth-first
	/// hierarchy order; landmarks stay reachable only through their parent's landmarks list.
	/// </summary>
	public List<AnatomyObject> objectList;
	public List<AnatomyObjectGroup> groupList;
	/// <summary>
	/// Cleared by DeselectObjects, except while the content panel is open, so the panel keeps
	/// referring to the object it shows.
	/// </summary>
	public AnatomyObject selectedObject;
	public bool objectSelectionEnabled = true;

	Vector3 touchStartPoint;
	bool touchStartedOnUI;
	bool touchMoved;
	/// <summary>
	/// stateList, stateCameraPositions and stateCameraRotations are parallel lists; UpdateStateList
	/// and Undo always add or remove one entry at the same index in all three.
	/// </summary>
	List<List<string>> stateList;//one state is a list of object IDs that should be visible
	List<Vector3> stateCameraPositions;
	List<Quaternion> stateCameraRotations;

	/// <summary>
	/// Awake appends to this list without creating it, so it depends on the serialized public list
	/// already existing.
	/// </summary>
	public List<Scene> scenes;

	/// <summary>
	/// Seconds allowed between taps for them to count as a double tap; the same window also expires
	/// tapCount in Update.
	/// </summary>
	float doubleTapTime = 0.4f;
	int tapCount;
	float previousTapTime;
	Vector3 previousTapPoint;
	/// <summary>
	/// Distance from the camera to the surface along its forward axis, used by UpdateLOD; when the
	/// probe ray misses, the last value (initially 4) is kept.
	/// </summary>
	float cameraDistanceToBody = 4;
	/// <summary>
	/// True from the moment SetObjectsVisible starts a fade until FadeObjects finishes; while set,
	/// SetObjectsVisible and Undo do nothing and the periodic LOD refresh is skipped.
	/// </summary>
	bool animatingObjects;
	float previousLODUpdateTime;
    

	void Awake()
	{
		// Other scripts reach this instance through the static field, so it is set before any
		// parsing.
		controller = this;

		stateList = new List<List<string>>();
		stateCameraPositions = new List<Vector3>();
		stateCameraRotations = new List<Quaternion>();

		// The root `body` itself is excluded; only its descendants become objects.
		objectList = CreateObjectList(body, false);
		Debug.Log("Object Count " + objectList.Count);
		// The XML is read in document order, and each object element opens a new AnatomyContent
		// that the following text, connection and part elements are added to.
		XmlReader reader = XmlReader.Create(new StringReader(contentTextFile.text));
		List<AnatomyObject> activeAnatomyObjects = new List<AnatomyObject>();
		AnatomyContent anatomyContent = null;

		while (reader.Read ()) {
			if (reader.IsStartElement()) {
				// Every scene object whose anatomyID equals the id attribute is updated, so left
				// and right copies of one structure end up sharing a single AnatomyContent.
				if (reader.Name == "object") {
					string anatomyID = reader.GetAttribute("id");
					string parentID = reader.GetAttribute("parent");
					activeAnatomyObjects.Clear();
					AnatomyObject anatomyObject = null;
					// The parent is picked up during the same pass, so the parent link is only
					// made when the parent comes earlier in objectList than the matching object.
					foreach (AnatomyObject obj in objectList) {
						if (parentID != null) {
							if (obj.anatomyID.Equals(parentID)) {
								anatomyObject = obj;
							}
						}
						if (obj.anatomyID.Equals(anatomyID)) {
							obj.name = reader.GetAttribute ("name");
							obj.region = reader.GetAttribute ("region");
							obj.system = reader.GetAttribute ("system");
							obj.type = AnatomyObject.GetType (reader.GetAttribute ("type"));
							if (anatomyObject != null) {
								obj.parent = anatomyObject;
								anatomyObject.landmarks.Add(obj);
							}
							activeAnatomyObjects.Add (obj);
						}
					}
					anatomyContent = new AnatomyContent ();
					foreach (AnatomyObject obj in activeAnatomyObjects) {
						obj.content = anatomyContent;
					}
				} else if (reader.Name == "text") {
					anatomyContent.AddText(reader.GetAttribute("title"), reader.GetAttribute("text"));
				} else if (reader.Name == "connection") {
					AnatomyConnection connection = new AnatomyConnection();
					connection.ID = reader.GetAttribute("id");
					connection.type = reader.GetAttribute("type");
					connection.description = reader.GetAttribute("name");
					anatomyContent.Connections.Add(connection);
				} else if (reader.Name == "part") {
					AnatomyObject part = new AnatomyObject();
					part.anatomyID = reader.GetAttribute("id");
					part.name = reader.GetAttribute("name");
					anatomyContent.Parts.Add (part);
				} else if (reader.Name == "scene") {
					Scene scene = new Scene();
					scene.ID = reader.GetAttribute("id");
					scene.name = reader.GetAttribute("name");
					scene.text = reader.GetAttribute("text");
					scene.viewpoint = reader.GetAttribute("viewpoint");
					scenes.Add(scene);

					string sceneObjects = reader.GetAttribute("objects");
					// The objects attribute is a comma-separated ID list; empty entries are kept
					// because of StringSplitOptions.None.
					string[] objectIDArray = sceneObjects.Split(new string[]{","}, StringSplitOptions.None);
					scene.objects.AddRange(objectIDArray);
				}
			}
		}

		reader.Close ();
		// The XML text is no longer needed after parsing, so the reference is dropped.
		contentTextFile = null;

		int missingContentCount = 0;
		// Objects that no object element matched get placeholder content, the Organ type and their
		// objectID as display name, so later code can rely on content and name being set.
		foreach (AnatomyObject obj in objectList) {
			if (obj.content == null) {
				obj.type = AnatomyObject.Type.Organ;
				missingContentCount++;
				obj.content = new AnatomyContent();
				obj.name = obj.objectID;
			}
		}
		// Both branches log through LogError, so this summary appears as an error even when
		// nothing is missing.
		if (missingContentCount == 0) {
			Debug.LogError ("All objects have content (disable this check)");
		} else {
			Debug.LogError ("Objects missing content: " + missingContentCount);
		}

		int regionMissingCount = 0;
		foreach (AnatomyObject obj in objectList) {
			// Null or empty regions default to trunk.
			if ((obj.region == null) || (obj.region.Length == 0)) {
				obj.region = "trunk";
				regionMissingCount++;
			}
		}
		if (regionMissingCount == 0) {
			Debug.LogError ("All objects have regions (disable this check)");
		} else {
			Debug.LogError ("Objects missing region: " + regionMissingCount);
		}

		int systemMissingCount = 0;
		foreach (AnatomyObject obj in objectList) {
			if (obj.system == null || obj.system.Length == 0) {
				systemMissingCount++;
			} else {
				// Any system string containing reproductive is reduced to exactly that word, so
				// all such variants fall into one system group.
				if (obj.system.Contains("reproductive")) {
					obj.system = "reproductive";
				}
			}
		}
		if (systemMissingCount == 0) {
			Debug.LogError ("All objects have systems (disable this check)");
		} else {
			Debug.LogError ("Objects missing system: " + systemMissingCount);
		}


		// Counts objects per system name for the log only; objects with a null system are left
		// out.
		Dictionary<string, int> systemTypeCount = new Dictionary<string, int>();
		foreach (AnatomyObject obj in objectList) {
			if (obj.system != null) {
				if (!systemTypeCount.ContainsKey(obj.system)) {
					systemTypeCount.Add(obj.system, 0);
				}
				systemTypeCount[obj.system]++;
			}
		}
		foreach (string key in systemTypeCount.Keys) {
			Debug.Log(key + ": " + systemTypeCount[key]);
		}

		// Runs backwards so that RemoveAt does not shift entries that have not been checked yet.
		for (int i = objectList.Count - 1; i >= 0; --i) {
			if (objectList[i].type == AnatomyObject.Type.Landmark) {
				objectList.RemoveAt(i);//remove all landmarks
			}
		}
		Debug.Log("Visible objects: " + objectList.Count);

		int missingIDCount = 0;
		foreach (AnatomyObject obj in objectList) {
			// The side suffix is stripped before the check, so a name such as A B left is tested
			// as A B, and B must be the anatomyID of one of the object's content parts. Names with
			// no space after stripping are skipped.
			string objID = obj.transform.name;
			objID = objID.Replace (" left", string.Empty);
			objID = objID.Replace (" right", string.Empty);
			if (!objID.Contains(" ")) {
				continue;
			}
			string[] values = objID.Split(new string[]{" "}, StringSplitOptions.None);
			bool found = false;
			foreach (AnatomyObject part in obj.content.Parts) {
				if (part.anatomyID == values[1]) {
					found = true;
				}
			}
			if (!found) {
				missingIDCount++;
				Debug.LogError("Unidentified object: " + obj.objectID);
			}
		}
		Debug.LogError("Unidentified objects with spaces: " + missingIDCount);

		groupList = new List<AnatomyObjectGroup>();
		// Each direct child of body becomes one group; deeper nodes reach the groups only through
		// the AnatomyObjectGroup constructor.
		foreach (Transform group in body) {
			AnatomyObjectGroup o = new AnatomyObjectGroup(group);
			groupList.Add(o);
		}
	}

	/// <summary>
	/// Recursively walks the hierarchy depth-first. For each node the first space-separated token
	/// of its name becomes anatomyID, and a left or right token sets position, so A left gives ID A
	/// on the left side. Nodes whose names contain [group] or [lod] are not added, but their
	/// children are still visited.
	/// </summary>
	List<AnatomyObject> CreateObjectList(Transform obj, bool includeRootObject)
	{
		List<AnatomyObject> aObjects = new List<AnatomyObject>();

		if (includeRootObject) {
			string[] identifications = obj.name.Split(new string[]{" "}, StringSplitOptions.None);
			AnatomyObject aObject = new AnatomyObject(obj);
			aObject.anatomyID = identifications[0];
			for (int i = 1; i < identifications.Length; ++i) {
				if (identifications[i] == "left") {
					aObject.position = AnatomyObject.Position.Left;
				} else if (identifications[i] == "right") {
					aObject.position = AnatomyObject.Position.Right;
				}
			}
			if (!obj.name.Contains("[group]") && !obj.name.Contains("[lod]")) {
				aObjects.Add(aObject);
			}
		}

		foreach (Transform child in obj) {
			aObjects.AddRange(CreateObjectList(child, true));
		}

		return aObjects;
	}

	/// <summary>
	/// Linear search over objectList by reference; returns null for transforms not in the list,
	/// which includes landmarks.
	/// </summary>
	public AnatomyObject FindObjectWithTransform(Transform transform)
	{
		foreach (AnatomyObject aObject in objectList) {
			if (aObject.transform == transform) {
				return aObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first object, in list order, whose anatomyID or objectID equals ID, checking
	/// each object's landmarks right after the object itself. If nothing matches and ID has a
	/// space, it retries with only the first token, so A left falls back to the first object with
	/// ID A, whichever side that is.
	/// </summary>
	public AnatomyObject FindObjectWithID(string ID)
	{
		foreach (AnatomyObject aObject in objectList) {//find object
			if (aObject.anatomyID.Equals(ID) || aObject.objectID.Equals(ID)) {
				return aObject;
			}
			foreach (AnatomyObject landmark in aObject.landmarks) {//find object landmark
				if (landmark.anatomyID.Equals(ID) || landmark.objectID.Equals(ID)) {
					return landmark;
				}
			}
		}
		if (ID.Contains (" ")) {//find by separator
			string[] IDSegments = ID.Split(new string[]{" "}, StringSplitOptions.None);
			return FindObjectWithID(IDSegments[0]);
		}
		return null;
	}

	/// <summary>
	/// Tries the side-qualified name first, e.g. A plus Left becomes A left, and falls back to the
	/// bare ID; positions other than Left and Right search the bare ID twice.
	/// </summary>
	public AnatomyObject FindObjectWithID(string ID, AnatomyObject.Position position)
	{
		string ID_and_position = ID;
		if (position == AnatomyObject.Position.Left) {
			ID_and_position += " left";
		} else if (position == AnatomyObject.Position.Right) {
			ID_and_position += " right" ;
		}
		AnatomyObject obj = FindObjectWithID(ID_and_position);
		if (obj == null) {
			return FindObjectWithID(ID);
		}
		return obj;
	}

	void Update()
	{
		// When selection is disabled the whole frame is skipped, including Escape undo and LOD
		// refreshes.
		if (!objectSelectionEnabled) {
			return;
		}

		if (Input.touchCount == 1) {
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Began) {
				// A touch that begins over UI is flagged so that its release is not treated as a
				// tap, and the rest of Update is skipped for that frame.
				if (AppController.IsPointerOverUIObject()) {
					if (touch.phase == TouchPhase.Began) {
						touchStartedOnUI = true;
					} else if (touch.phase == TouchPhase.Ended) {
						touchStartedOnUI = false;
					}
					return;
				} else {
					// Tap positions are taken from Input.mousePosition rather than from the Touch
					// struct.
					touchStartPoint = Input.mousePosition;
				}
			}
			else if (touch.phase == TouchPhase.Moved && !touchMoved) {
				float moveAmount = Vector3.Distance(touchStartPoint, Input.mousePosition);
				// Movement of 10 screen pixels or more from the start point turns the gesture into
				// a drag, so its release no longer selects anything.
				if (moveAmount >= 10) {
					touchMoved = true;
				}
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {//tap
				if (!touchMoved && !touchStartedOnUI) {
					// Both actions run on every tap: the single-tap selection first, then the
					// double-tap counter, which moves the camera on the second quick tap.
					SingleTapAction();
					DoubleTapAction();
				}
				touchStartedOnUI = false;
				touchMoved = false;
			}
		} else if (Input.touchCount > 1) {
			// Multi-finger gestures count as moved so lifting the fingers is not read as a tap;
			// the flag is cleared only when the first two touches end in the same frame.
			touchMoved = true;
			Touch t0 = Input.GetTouch(0);
			Touch t1 = Input.GetTouch(1);
			if (t0.phase == TouchPhase.Ended || t0.phase == TouchPhase.Canceled) {
				if (t1.phase == TouchPhase.Ended || t1.phase == TouchPhase.Canceled) {
					touchMoved = false;//disable zoom reset when zooming out
				}
			}
		}

		if (Input.GetKeyDown(KeyCode.Escape)) {
			Undo();
		}

		// A tap sequence older than doubleTapTime is discarded, so a later tap starts counting
		// from zero again.
		if (tapCount > 0 && Time.time > previousTapTime + doubleTapTime) {
			previousTapTime = 0;
			tapCount = 0;
		}

		if (Input.touchCount > 0) {
			bool touchEnded = false;
			for (int i = 0; i < Input.touchCount; ++i) {
				Touch touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					touchEnded = true;
				}
			}
			// LOD is refreshed as soon as any finger lifts, and below at most every 0.5 s while
			// touching, unless a fade is running.
			if (touchEnded) {
				UpdateLOD();
			}
		}
		if (Input.touchCount > 0 && (Time.time > previousLODUpdateTime + 0.5f && !animatingObjects)) {
			UpdateLOD();
			previousLODUpdateTime = Time.time;
		}
	}

	/// <summary>
	/// Casts a 7 by 7 grid of rays around the tap, at offsets from -12 to +12 pixels in steps of 4,
	/// each reaching 10 units. Hits are counted per collider, and the object hit by the most rays
	/// wins. A nerve, artery or vein anywhere in the grid takes priority: with an artery at 3 hits
	/// and a muscle at 20, the artery is chosen. Ties keep the object first met in grid order.
	/// </summary>
	void SingleTapAction()
	{
		List<string> hits = new List<string>();
		List<AnatomyObject> hitAnatomyObjects = new List<AnatomyObject>();
		Dictionary<string, List<RaycastHit>> objectRaycastHits = new Dictionary<string, List<RaycastHit>>();
		for (int y = 0; y < 7; ++y) {
			for (int x = 0; x < 7; ++x) {
				Vector3 tapPosition = Input.mousePosition + new Vector3((x - 3) * 4, (y - 3) * 4, 0);
				Ray tapRay = Camera.main.ScreenPointToRay(tapPosition);
				RaycastHit raycastHit;
				if (Physics.Raycast(tapRay, out raycastHit, 10)) {
					string hitName = raycastHit.transform.name;
					if (!hits.Contains(hitName)) {
						hits.Add(hitName);
						// Hits are keyed by transform name, which equals objectID. A collider that
						// is not in objectList adds a null entry here, dropped after the grid.
						hitAnatomyObjects.Add(FindObjectWithTransform(raycastHit.transform));
					}
					if (!objectRaycastHits.ContainsKey(hitName)) {
						objectRaycastHits.Add(hitName, new List<RaycastHit>());
					}
					List<RaycastHit> r = objectRaycastHits[hitName];
					r.Add(raycastHit);
				}
			}
		}
		hitAnatomyObjects.RemoveAll(obj => obj == null);

		if (hitAnatomyObjects.Count > 0) {
			AnatomyObject.Type[] criticalTypes = new AnatomyObject.Type[]{AnatomyObject.Type.Nerve, AnatomyObject.Type.Artery, AnatomyObject.Type.Vein};
			List<AnatomyObject.Type> criticalTypeList = new List<AnatomyObject.Type>(criticalTypes);
			bool hitCriticalObjects = false;
			foreach (AnatomyObject obj in hitAnatomyObjects) {
				if (criticalTypeList.Contains(obj.type)) {
					hitCriticalObjects = true;
				}
			}
			AnatomyObject selectedObj = null;
			int selectedObjHits = 0;
			foreach (AnatomyObject obj in hitAnatomyObjects) {
				if (hitCriticalObjects && !criticalTypeList.Contains(obj.type)) {
					continue;
				}
				int objHits = objectRaycastHits[obj.objectID].Count;
				if (objHits > selectedObjHits) {
					selectedObjHits = objHits;
					selectedObj = obj;
				}
			}
			// The label anchor is the mean of every grid hit point on the chosen object, not of
			// the centre ray alone.
			List<RaycastHit> rayHits = objectRaycastHits[selectedObj.objectID];
			Vector3 locationPoint = Vector3.zero;
			foreach (RaycastHit rayHit in rayHits) {
				locationPoint += rayHit.point;
			}
			locationPoint /= rayHits.Count;//average raycast collision points
			SelectObject(selectedObj, locationPoint);
		} else {
			// Only reached when no grid ray hit an object in objectList; a 0.05-radius sphere cast
			// along the centre ray is the fallback, and if that misses too the current selection
			// is cleared.
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit raycastHit;
			if (Physics.SphereCast(ray, 0.05f, out raycastHit, 10)) {
				SelectObject(raycastHit.transform, raycastHit.point);
			} else {
				DeselectObjects();
			}
		}
	}
	/// <summary>
	/// Counts taps that land within 0.2 world units of the previous hit point. The second such tap
	/// inside doubleTapTime flies the camera to 1 unit in front of the surface along its normal,
	/// looking back into it. A far-off hit does not count but still becomes the new reference
	/// point, and tapping empty space resets the count.
	/// </summary>
	void DoubleTapAction()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit raycastHit;
		if (Physics.Raycast(ray, out raycastHit, Mathf.Infinity)) {
			if (tapCount == 0 || Vector3.Distance(previousTapPoint, raycastHit.point) < 0.2f) {
				tapCount++;
			}
			previousTapPoint = raycastHit.point;
		} else {
			tapCount = 0;
		}
		
		if (tapCount >= 2 && Time.time < previousTapTime + doubleTapTime) {
			CameraController.controller.MoveToPoint(raycastHit.point + raycastHit.normal * 1.0f, Quaternion.LookRotation(-raycastHit.normal, Vector3.up), 0.8f);
			tapCount = 0;
		} else {
			// The window is measured from the last tap that did not trigger the move.
			previousTapTime = Time.time;
		}
	}

	/// <summary>
	/// Does nothing when the transform belongs to no object in objectList, e.g. a landmark or an
	/// unlisted collider.
	/// </summary>
	public void SelectObject(Transform obj, Vector3 point)
	{
		foreach (AnatomyObject o in objectList) {
			if (o.transform == obj) {
				SelectObject(o, point);
				break;
			}
		}
	}

	public void SelectObject(AnatomyObject anatomyObject)
	{
		SelectObject(anatomyObject, anatomyObject.transform.position);
	}

	/// <summary>
	/// Tapping the already selected object while its label exists only moves the label's target
	/// point and keeps highlight and panel as they are. Any other selection clears the previous one
	/// first. Landmarks are neither highlighted nor asked to update a group.
	/// </summary>
	public void SelectObject(AnatomyObject anatomyObject, Vector3 point)
	{
		if (selectedObject != null) {
			if (anatomyObject == selectedObject) {
				AnatomyLabel label = CanvasController.controller.GetLabelForObject(selectedObject);
				if (label != null) {
					label.targetPoint = point;
					return;
				}
			}
		}

		DeselectObjects();
		selectedObject = anatomyObject;
		Debug.Log("Select " + selectedObject.objectID);
		if (selectedObject.type != AnatomyObject.Type.Landmark) {
			selectedObject.SetMode(AnatomyObject.Mode.Highlighted);
			selectedObject.group.UpdateGroup();
		}
		// With the info panel open, the new selection is shown there instead of as a floating
		// label.
		if (CanvasController.controller.contentPanel.IsVisible()) {
			CanvasController.controller.contentPanel.ShowInfoForObject(selectedObject);
		} else {
			CanvasController.controller.ShowLabelForObject(selectedObject, point);
		}
	}

	/// <summary>
	/// Resets every highlighted object to Normal, not only the selected one, and refreshes the
	/// selected object's group if it has one.
	/// </summary>
	public void DeselectObjects()
	{
		if (selectedObject == null) {
			return;
		}
		Debug.Log("Deselect");
		CanvasController.controller.RemoveAllLabels();
		CanvasController.controller.RemoveAllLandmarks();
		foreach (AnatomyObject obj in objectList) {
			if (obj.mode == AnatomyObject.Mode.Highlighted) {
				obj.SetMode(AnatomyObject.Mode.Normal);
			}
		}
		if (selectedObject.group != null) {
			selectedObject.group.UpdateGroup();
		}
		// While the content panel is open the selection is kept, because the panel still shows
		// that object.
		if (!CanvasController.controller.contentPanel.IsVisible()) {
			selectedObject = null;
		}
	}

	/// <summary>
	/// Cursor for the TEST_ navigation methods; -1 makes the first TEST_NextObject call land on
	/// index 0.
	/// </summary>
	int TEST_index = -1;

	/// <summary>
	/// Saves an undo snapshot before making everything visible, then moves the camera to a fixed
	/// overview pose and clears the subtitle.
	/// </summary>
	public void ShowAllObjects()
	{
		UpdateStateList();
		CanvasController.controller.RemoveAllLabels();
		CanvasController.controller.RemoveAllLandmarks();
		CanvasController.controller.contentPanel.CloseInfoView();
		SetObjectsVisible(objectList);
		CameraController.controller.MoveToPoint(new Vector3(0, 6, 5.6f), Quaternion.Euler(20, 180, 0));
		CanvasController.controller.SetSubtitle(string.Empty);
	}

	public void ShowInfoForObject(AnatomyObject anatomyObject)
	{
		// Sets the selection without highlighting it or touching its group.
		selectedObject = anatomyObject;
		CanvasController.controller.contentPanel.ShowInfoForObject(anatomyObject);
		CanvasController.controller.RemoveAllLabels();
	}

	public void ShowObject(AnatomyObject anatomyObject)
	{
		// Each of these visibility methods stores the current state first, so Undo returns to the
		// view before the change.
		UpdateStateList();
		anatomyObject.SetMode(AnatomyObject.Mode.Highlighted);
		anatomyObject.group.UpdateGroup();
		CanvasController.controller.RemoveLabelsForObject(anatomyObject);
	}

	public void HideObject(AnatomyObject anatomyObject)
	{
		UpdateStateList();
		// The group is split before the object is hidden, so the rest of the group stays shown as
		// separate objects.
		anatomyObject.group.SetMode(AnatomyObjectGroup.Mode.Split);
		anatomyObject.SetMode(AnatomyObject.Mode.Hidden);
		CanvasController.controller.RemoveLabelsForObject(anatomyObject);
	}

	public void HideObjects(List<AnatomyObject> anatomyObjects)
	{
		UpdateStateList();
		foreach (AnatomyObject anatomyObject in anatomyObjects) {
			anatomyObject.SetMode(AnatomyObject.Mode.Hidden);
			anatomyObject.group.UpdateGroup();
			CanvasController.controller.RemoveLabelsForObject(anatomyObject);
		}
	}

	/// <summary>
	/// Shows only this object, and opens its info once the camera has finished moving to it.
	/// </summary>
	public void IsolateObject(AnatomyObject anatomyObject)
	{
		UpdateStateList();
		CanvasController.controller.RemoveAllLabels();
		selectedObject = anatomyObject;
		selectedObject.SetMode(AnatomyObject.Mode.Normal);
		List<AnatomyObject> visibleObjects = new List<AnatomyObject>();
		visibleObjects.Add(anatomyObject);
		SetObjectsVisible(visibleObjects);
		CameraController.controller.MoveToObject(selectedObject.transform,
			delegate {
				ShowInfoForObject(anatomyObject);
			}
		);
	}

	/// <summary>
	/// hiddenCount actually counts objects that are not hidden; the result is true when the given
	/// object is visible and exactly one object in objectList is visible.
	/// </summary>
	public bool IsObjectIsolated(AnatomyObject anatomyObject)
	{
		if (anatomyObject.mode == AnatomyObject.Mode.Hidden) {
			return false;
		}
		int hiddenCount = 0;
		foreach (AnatomyObject obj in controller.objectList) {
			if (obj.mode != AnatomyObject.Mode.Hidden) {
				hiddenCount++;
			}
		}
		return hiddenCount == 1;
	}

	/// <summary>
	/// Fades objects so that exactly the given ones end up visible. Targets that are now hidden are
	/// queued to fade in and non-targets that are visible are queued to fade out; objects that
	/// already match are left alone. Whole groups whose members all change together fade as one
	/// combined mesh. Returns at once while a fade is running, so such a request is dropped rather
	/// than queued.
	/// </summary>
	public void SetObjectsVisible(List<AnatomyObject> anatomyObjects)
	{
		if (animatingObjects) {
			return;//don't allow state change over transition. looks buggy
		}

		CanvasController.controller.RemoveAllLabels();
		CanvasController.controller.RemoveAllLandmarks();
		foreach (AnatomyObject obj in anatomyObjects) {
			// Colliders of every target are switched on before fading, so raycasts can hit them.
			obj.meshCollider.enabled = true;
		}
		List<AnatomyObject> hiddenAnatomyObjects = new List<AnatomyObject>();
		List<AnatomyObject> visibleAnatomyObjects = new List<AnatomyObject>();
		foreach (AnatomyObject obj in objectList) {
			// Highlights are cleared on every object, whether or not it changes.
			if (obj.mode == AnatomyObject.Mode.Highlighted) {
				obj.SetMode(AnatomyObject.Mode.Normal);
			}
			if (anatomyObjects.Contains(obj)) {
				if (obj.mode == AnatomyObject.Mode.Hidden) {
					hiddenAnatomyObjects.Add(obj);
				}
			} else if (obj.mode != AnatomyObject.Mode.Hidden) {
				visibleAnatomyObjects.Add(obj);
			}
		}

		List<AnatomyObjectGroup> hiddenGroups = new List<AnatomyObjectGroup>();
		List<AnatomyObjectGroup> visibleGroups = new List<AnatomyObjectGroup>();
		// Every member of a group is checked against both change lists. groupHasSplitGroupingType
		// stays true only when no member changes, and then the group is left alone. Every group is
		// expected to have at least one member, because group.objects[0] is read further down.
		foreach (AnatomyObjectGroup group in groupList) {//set object group renderer
			bool groupAllVisible = true;
			bool groupAllHidden = true;
			bool groupHasSplitGroupingType = true;
			foreach (AnatomyObject obj in group.objects) {
				if (!visibleAnatomyObjects.Contains(obj)) {
					groupAllVisible = false;
				}
				if (!hiddenAnatomyObjects.Contains(obj)) {
					groupAllHidden = false;
				}
				if (visibleAnatomyObjects.Contains(obj) || hiddenAnatomyObjects.Contains(obj)) {
					groupHasSplitGroupingType = false;
				}
			}
			// When the whole group fades out, its members are hidden immediately and the group is
			// removed from the per-object list; the group fades as one mesh instead. The fade-in
			// case is the mirror image, with members set back to Normal.
			if (groupAllVisible) {
				foreach (AnatomyObject obj in group.objects) {
					obj.SetMode(AnatomyObject.Mode.Hidden, false);
					visibleAnatomyObjects.Remove(obj);
				}
				visibleGroups.Add(group);
			} else if (groupAllHidden) {
				foreach (AnatomyObject obj in group.objects) {
					obj.SetMode(AnatomyObject.Mode.Normal, false);
					hiddenAnatomyObjects.Remove(obj);
				}
				hiddenGroups.Add(group);
			} else if (!groupHasSplitGroupingType)  {
				group.SetMode(AnatomyObjectGroup.Mode.Split);
			}
		}

		animatingObjects = true;

		// Fade-outs go muscular, circulatory, other, skeletal, and fade-ins go in reverse, so
		// hiding muscles over a bone starts with the outer layers while showing them starts with
		// the skeleton. Any system not in the list, including null, falls into the other stage.
		List<string> systemFadeOrder = new List<string>(new string[]{"muscular", "circulatory", "other", "skeletal"});
		List<List<object>> fadeOutObjectLists = new List<List<object>>();
		List<List<object>> fadeInObjectLists = new List<List<object>>();
		for (int i = 0; i < systemFadeOrder.Count; ++i) {
			List<object> fadeOutObjects = new List<object>();
			foreach (AnatomyObject obj in visibleAnatomyObjects) {
				if (obj.system == systemFadeOrder[i] || (!systemFadeOrder.Contains(obj.system) && systemFadeOrder[i] == "other")) {
					fadeOutObjects.Add(obj);
				}
			}
			foreach (AnatomyObjectGroup group in visibleGroups) {
				// A group's system is taken from its first member.
				if (group.objects[0].system == systemFadeOrder[i] || (!systemFadeOrder.Contains(group.objects[0].system) && systemFadeOrder[i] == "other")) {
					fadeOutObjects.Add(group);
				}
			}
			// Stages with nothing to fade are dropped so the coroutine does not wait on empty
			// steps.
			if (fadeOutObjects.Count > 0) {
				fadeOutObjectLists.Add(fadeOutObjects);
			}
		}
		for (int i = systemFadeOrder.Count - 1; i >= 0; --i) {
			List<object> fadeInObjects = new List<object>();
			foreach (AnatomyObject obj in hiddenAnatomyObjects) {
				if (obj.system == systemFadeOrder[i] || (!systemFadeOrder.Contains(obj.system) && systemFadeOrder[i] == "other")) {
					fadeInObjects.Add(obj);
				}
			}
			foreach (AnatomyObjectGroup group in hiddenGroups) {
				if (group.objects[0].system == systemFadeOrder[i] || (!systemFadeOrder.Contains(group.objects[0].system) && systemFadeOrder[i] == "other")) {
					fadeInObjects.Add(group);
				}
			}
			if (fadeInObjects.Count > 0) {
				fadeInObjectLists.Add(fadeInObjects);
			}
		}
		StartCoroutine(FadeObjects(fadeOutObjectLists, fadeInObjectLists));
	}

	/// <summary>
	/// Each inner list is one system stage: every entry in the first list is started together, and
	/// the next stage begins only once none of that stage's transforms still carries a
	/// FadeAnimation, polled every 0.1 s. The fade-ins run before the fade-outs.
	/// </summary>
	IEnumerator FadeObjects(List<List<object>> fadeOutObjectLists, List<List<object>> fadeInObjectLists)
	{
		// The short delay before the first stage lets the frame that started the change finish.
		yield return new WaitForSeconds(0.1f);
		foreach (List<object> objectList in fadeInObjectLists) {
			foreach (object obj in objectList) {
				if (obj is AnatomyObject) {
					(obj as AnatomyObject).FadeIn();
				} else if (obj is AnatomyObjectGroup) {
					(obj as AnatomyObjectGroup).SetMode(AnatomyObjectGroup.Mode.Combined);
				}
			}
			bool animationsActive = true;
			while (animationsActive) {
				yield return new WaitForSeconds(0.1f);
				animationsActive = false;
				foreach (object obj in objectList) {
					Transform objTransform = null;
					if (obj is AnatomyObject) {
						objTransform = (obj as AnatomyObject).transform;
					} else if (obj is AnatomyObjectGroup) {
						objTransform = (obj as AnatomyObjectGroup).meshRenderer.transform;
					}
					// An entry counts as finished once its transform no longer has a FadeAnimation
					// component; groups are checked through their mesh renderer's transform. If
					// that component never goes away, the coroutine keeps waiting and
					// animatingObjects stays true.
					if (objTransform.GetComponent<FadeAnimation>() != null) {
						animationsActive = true;
						break;
					}
				}
			}
		}
		foreach (List<object> objectList in fadeOutObjectLists) {
			foreach (object obj in objectList) {
				if (obj is AnatomyObject) {
					(obj as AnatomyObject).FadeOut();
				} else if (obj is AnatomyObjectGroup) {
					(obj as AnatomyObjectGroup).SetMode(AnatomyObjectGroup.Mode.Hidden);
				}
			}
			bool animationsActive = true;
			while (animationsActive) {
				yield return new WaitForSeconds(0.1f);
				animationsActive = false;
				foreach (object obj in objectList) {
					Transform objTransform = null;
					if (obj is AnatomyObject) {
						objTransform = (obj as AnatomyObject).transform;
					} else if (obj is AnatomyObjectGroup) {
						objTransform = (obj as AnatomyObjectGroup).meshRenderer.transform;
					}
					if (objTransform.GetComponent<FadeAnimation>() != null) {
						animationsActive = true;
						break;
					}
				}
			}
		}
		// Once all fades are done, groups are rebuilt and LOD is recomputed for the new visible
		// set, unused assets are unloaded, and only then is the animatingObjects lock released.
		foreach (AnatomyObjectGroup group in groupList) {//set LOD for objects in group
			group.UpdateGroup();
		}
		UpdateLOD();
		Resources.UnloadUnusedAssets();
		animatingObjects = false;
	}

	/// <summary>
	/// Casts a 21 by 21 grid of rays, each 5 units long, parallel to the camera's forward axis over
	/// a square whose side is the camera-to-body distance clamped to 0.2–2.0. Every group with at
	/// least one member hit gets full detail and every other group gets low detail. At distance 1
	/// the rays are 0.05 apart, spanning -0.5 to +0.5 around the camera.
	/// </summary>
	public void UpdateLOD()
	{
		Ray cameraRay = new Ray(CameraController.controller.transform.position, CameraController.controller.transform.forward);
		RaycastHit raycastHit;
		if (Physics.Raycast(cameraRay, out raycastHit, 5)) {
			cameraDistanceToBody = Vector3.Distance(cameraRay.origin, raycastHit.point);
		}
		List<Transform> croppedFocusObjects = new List<Transform>();
		float hitPointFrequency = 20;
		float maxOffsetDistance = cameraDistanceToBody;
		maxOffsetDistance = Mathf.Clamp(maxOffsetDistance, 0.2f, 2.0f);
		Transform cam = CameraController.controller.transform;

		for (int y = 0; y <= hitPointFrequency; ++y) {
			for (int x = 0; x <= hitPointFrequency; ++x) {
				Vector3 origin = cam.position;
				origin += cam.right * x * (maxOffsetDistance / hitPointFrequency) - cam.right * (maxOffsetDistance/2);
				origin += cam.up * y * (maxOffsetDistance / hitPointFrequency) - cam.up * (maxOffsetDistance/2);
				//offset by half width
				if (y % 2 == 0) {
					origin += cam.right * (maxOffsetDistance / hitPointFrequency) / 2;
				}
				Ray ray = new Ray(origin, cam.forward);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, 5)) {
					if (!croppedFocusObjects.Contains(hit.transform)) {
						croppedFocusObjects.Add(hit.transform);
					}
				}
			}
		}

		foreach (AnatomyObjectGroup group in controller.groupList) {
			bool subDivisionFound = false;
			foreach (AnatomyObject obj in group.objects) {
				if (croppedFocusObjects.Contains(obj.transform)) {
					subDivisionFound = true;
					break;
				}
			}
			if (subDivisionFound) {
				group.SetLowDetail(false);
			} else {
				group.SetLowDetail(true);
			}
		}
	}

	/// <summary>
	/// Stores the objectIDs of every Normal or Highlighted object together with the current camera
	/// pose. Only the newest 50 snapshots are kept: adding a 51st drops the oldest from all three
	/// lists.
	/// </summary>
	public void UpdateStateList()
	{
		List<string> stateObjectList = new List<string>();
		foreach (AnatomyObject obj in objectList) {
			if (obj.mode == AnatomyObject.Mode.Normal || obj.mode == AnatomyObject.Mode.Highlighted) {
				stateObjectList.Add(obj.objectID);
			}
		}
		Debug.Log("Saved state: " + stateObjectList.Count + "/" + objectList.Count + " visible objects");
		stateList.Add(stateObjectList);
		stateCameraPositions.Add(CameraController.controller.transform.position);
		stateCameraRotations.Add(CameraController.controller.transform.rotation);
		if (stateList.Count > 50) {
			stateList.RemoveAt(0);
			stateCameraPositions.RemoveAt(0);
			stateCameraRotations.RemoveAt(0);
		}
	}

	public void Undo()
	{
		// Blocked during fades because SetObjectsVisible would ignore the request while the
		// snapshot would still be consumed.
		if ((stateList.Count == 0) || animatingObjects) {
			return;
		}
		List<string> previousStateObjectList = stateList[stateList.Count - 1];
		// Each snapshot is a separate list instance, so Remove takes out exactly the last entry.
		stateList.Remove(previousStateObjectList);

		List<AnatomyObject> visibleAnatomyObjects = new List<AnatomyObject>();
		foreach (AnatomyObject o in objectList) {
			// Matching is by objectID against objectList, so the restored view covers only
			// non-landmark objects.
			if (previousStateObjectList.Contains(o.objectID)) {
				visibleAnatomyObjects.Add(o);
			}
		}
		SetObjectsVisible(visibleAnatomyObjects);
		CanvasController.controller.RemoveAllLabels();
		CanvasController.controller.RemoveAllLandmarks();
		Vector3 cameraPosition = stateCameraPositions[stateCameraPositions.Count - 1];
		stateCameraPositions.RemoveAt(stateCameraPositions.Count - 1);
		Quaternion cameraRotation = stateCameraRotations[stateCameraRotations.Count - 1];
		stateCameraRotations.RemoveAt(stateCameraRotations.Count - 1);
		// The camera is sent back to the pose saved with that snapshot, after the visibility
		// change has been started.
		CameraController.controller.MoveToPoint(cameraPosition, cameraRotation);
	}

	public void SystemButtonAction(Button button)
	{
		// The button's GameObject name is used directly as the system name for the menu.
		string systemName = button.name;
		SystemMenu.CreateMenu(systemName, button);
	}

	public void TestSystem(Button button)
	{
		DeselectObjects();
		// The button name must have at least two space-separated tokens: the action and the
		// system, e.g. show skeletal. Any action other than show hides that system, and objects of
		// other systems keep their current visibility.
		string[] values = button.name.Split(new string[]{" "}, StringSplitOptions.None);
		bool show = values[0] == "show";
		string system = values[1];

		List<AnatomyObject> visibleObjectList = new List<AnatomyObject>();
		foreach (AnatomyObject obj in objectList) {
			if (obj.system == system) {
				if (show) {
					visibleObjectList.Add(obj);
				}
			} else if (obj.mode != AnatomyObject.Mode.Hidden) {
				visibleObjectList.Add(obj);
			}
		}
		SetObjectsVisible(visibleObjectList);
	}

	/// <summary>
	/// Steps the TEST_index cursor backwards through objectList, wrapping from 0 to the last entry.
	/// Each step selects the object, frames it with the camera and writes index and objectID to the
	/// Text on the GameObject named TEST_Label, which must exist.
	/// </summary>
	public void TEST_PreviousObject()
	{
		TEST_index--;
		if (TEST_index < 0) {
			TEST_index = objectList.Count - 1;
		}
		List<AnatomyObject> visibleObjects = new List<AnatomyObject>();
		visibleObjects.Add(objectList[TEST_index]);
		SelectObject(visibleObjects[0]);
		CameraController.controller.MoveCameraToObjects(visibleObjects);
		Text label = GameObject.Find("TEST_Label").GetComponent<Text>();
		label.text = TEST_index + ": " + visibleObjects[0].objectID;
	}

	/// <summary>
	/// Same as TEST_PreviousObject but steps forwards, wrapping from the last entry back to 0.
	/// </summary>
	public void TEST_NextObject()
	{
		TEST_index++;
		if (TEST_index > objectList.Count - 1) {
			TEST_index = 0;
		}
		List<AnatomyObject> visibleObjects = new List<AnatomyObject>();
		visibleObjects.Add(objectList[TEST_index]);
		SelectObject(visibleObjects[0]);
		CameraController.controller.MoveCameraToObjects(visibleObjects);
		Text label = GameObject.Find("TEST_Label").GetComponent<Text>();
		label.text = TEST_index + ": " + visibleObjects[0].objectID;
	}

	/// <summary>
	/// Steps back like TEST_PreviousObject, then also opens the object's info and its
	/// connected-objects view in the content panel.
	/// </summary>
	public void TEST_PreviousConnectedObjects()
	{
		TEST_index--;
		if (TEST_index < 0) {
			TEST_index = objectList.Count - 1;
		}
		
		List<AnatomyObject> visibleObjects = new List<AnatomyObject>();
		visibleObjects.Add(objectList[TEST_index]);
		SelectObject(visibleObjects[0]);
		CameraController.controller.MoveCameraToObjects(visibleObjects);
		Text label = GameObject.Find("TEST_Label").GetComponent<Text>();
		label.text = TEST_index + ": " + visibleObjects[0].objectID;
		CanvasController.controller.contentPanel.ShowInfoForObject(objectList[TEST_index]);
		CanvasController.controller.contentPanel.ShowConnectedObjects();
	}

	/// <summary>
	/// Forward version of TEST_PreviousConnectedObjects, wrapping from the last entry to 0.
	/// </summary>
	public void TEST_NextConnectedObjects()
	{
		TEST_index++;
		if (TEST_index > objectList.Count - 1) {
			TEST_index = 0;
		}
		
		List<AnatomyObject> visibleObjects = new List<AnatomyObject>();
		visibleObjects.Add(objectList[TEST_index]);
		SelectObject(visibleObjects[0]);
		CameraController.controller.MoveCameraToObjects(visibleObjects);
		Text label = GameObject.Find("TEST_Label").GetComponent<Text>();
		label.text = TEST_index + ": " + visibleObjects[0].objectID;
		CanvasController.controller.contentPanel.ShowInfoForObject(objectList[TEST_index]);
		CanvasController.controller.contentPanel.ShowConnectedObjects();
	}
}
