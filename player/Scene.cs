/*
 * Creates in code the objects the app's scripts expect at startup and fills in their fields. Build
 * first calls BuildPrefabs, which makes UI templates, takes them out of the scene roots and
 * registers most of them by path in Resources.registry. Build then adds the root objects with
 * their controllers, builds the body from the Body table and hands the controllers to BuildCanvas,
 * which wires button clicks to their methods by name. Every UI object comes from UI, which sets
 * anchors, pivot, position and size; the other helpers add images, captions, buttons and
 * listeners. Player.Find and Player.Show match on the names given here, so renaming an object
 * changes the paths commands use.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the engine would load from the main scene and from Resources: the prefabs
/// and the scene, with every inspector field set and every handler wired as a user reaches it.
/// </summary>
public static class MainScene
{
	/// <summary>
	/// Anchor and pivot shorthands: Zero is a parent's bottom-left corner, One its top-right and
	/// Center its middle; V builds any other Vector2.
	/// </summary>
	static readonly Vector2 Center = new Vector2(0.5f, 0.5f);
	static readonly Vector2 Zero = new Vector2(0, 0);
	static readonly Vector2 One = new Vector2(1, 1);
	static Vector2 V(float x, float y) => new Vector2(x, y);

	// Structures of the body: group, transform name, centre and size. Landmarks have no mesh and
	// hang under their bone.
	static readonly string[] Body = {
		"[group] bone axial|skull|0 7.3 0|0.6 0.7 0.7",
		"[group] bone axial|sternum|0 5.7 0.35|0.2 0.8 0.1",
		"[group] bone axial|pelvis|0 4.3 0|1 0.5 0.5",
		"[group] bone upper|scapula #|0.6 6 -0.35|0.4 0.5 0.1",
		"[group] bone upper|humerus #|1 5.6 0|0.2 1 0.2",
		"[group] bone upper|radius #|1.1 4.5 0.05|0.15 0.9 0.15",
		"[group] bone lower|femur #|0.35 3.1 0|0.25 1.6 0.25",
		"[group] bone lower|tibia #|0.35 1.2 0|0.2 1.6 0.2",
		"humerus #|medial_epicondyle #|0.9 5.15 0|",
		"femur #|greater_trochanter #|0.5 3.8 0|",
		"tibia #|tibial_tuberosity #|0.35 1.9 0.12|",
		"[group] ligament|patellar_ligament #|0.35 2.15 0.18|0.12 0.3 0.05",
		"[group] ligament|collateral_ligament #|0.5 2.15 0|0.05 0.3 0.12",
		"[group] muscle upper|trapezius upper|0 6.5 -0.42|0.9 0.4 0.1",
		"[group] muscle upper|trapezius lower|0 5.9 -0.45|0.6 0.6 0.1",
		"[group] muscle upper|biceps_brachii #|1 5.6 0.15|0.2 0.8 0.12",
		"[group] muscle lower|quadriceps #|0.35 3.1 0.2|0.3 1.4 0.15",
		"[group] muscle lower|gluteus_medius #|0.45 4.1 -0.3|0.35 0.4 0.15",
		"[group] nerve|musculocutaneous_nerve #|0.88 5.6 0.1|0.04 0.8 0.04",
		"[group] nerve|femoral_nerve #|0.2 3.3 0.3|0.04 1.2 0.04",
		"[group] organ nervous|brain|0 7.4 0|0.45 0.4 0.5",
		"[group] organ nervous|spinal_cord|0 5.4 -0.2|0.08 2 0.08",
		"[group] artery|brachial_artery #|0.92 5.5 0.25|0.04 0.9 0.04",
		"[group] artery|femoral_artery #|0.25 3.2 0.32|0.05 1.3 0.05",
		"[group] vein|cephalic_vein #|1.12 5.5 0.15|0.04 0.9 0.04",
		"[group] vein|great_saphenous_vein #|0.5 2.5 0.15|0.05 2.5 0.05",
		"[group] organ circulatory|heart|0.1 5.5 0.1|0.35 0.4 0.3",
		"[group] organ circulatory|pericardium|0.1 5.5 0|0.45 0.5 0.2",
		"[group] thorax|trachea|0 6.4 0.1|0.1 0.5 0.1",
		"[group] thorax|lung #|0.3 5.6 0|0.35 0.8 0.4",
	};

	/// <summary>
	/// Data files sit in a data folder beside the executable. File.ReadAllText throws when
	/// content.xml or quiz.xml is missing, so Build fails before the scene is loaded.
	/// </summary>
	public static string DataPath(string file) => Path.Combine(System.AppContext.BaseDirectory, "data", file);

	/// <summary>
	/// BuildPrefabs runs first, so every registered prefab is in Resources.registry before any
	/// controller object exists, and its dictionary supplies the Tab template for the info panels.
	/// The controllers made here are passed to BuildCanvas so its buttons can be wired straight to
	/// them.
	/// </summary>
	public static void Build()
	{
		Dictionary<string, GameObject> prefabs = BuildPrefabs();

		// Scene roots, in the order the engine wakes and starts them.
		GameObject app = new GameObject("AppController");
		AppController appController = app.AddComponent<AppController>();
		// Only the names are set on these three sprites.
		appController.images = new Sprite[] { new Sprite { name = "Info" }, new Sprite { name = "Hide" }, new Sprite { name = "Isolate" } };

		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.AddComponent<Camera>();
		cameraObject.transform.position = new Vector3(0, 6, 5.6f);
		// The camera stands 6 up and 5.6 along +z, is turned 180 degrees to look back along -z and
		// is pitched 20 degrees down. Front structures such as the quadriceps, at z 0.2, face it.
		cameraObject.transform.rotation = Quaternion.Euler(20, 180, 0);
		CameraController cameraController = cameraObject.AddComponent<CameraController>();

		// Sorting order 1 places the loading canvas above the main Canvas, which BuildCanvas
		// creates with order 0.
		GameObject loading = Canvas("Loading Canvas", 1);
		LoadController loadController = loading.AddComponent<LoadController>();
		RectTransform frame = UI("Frame", loading.transform, Center, Center, Center, Zero, V(400, 20));
		frame.gameObject.AddComponent<Image>();
		// The bar starts with zero width. With its anchor and pivot both at the left middle of the
		// 400-wide frame, a larger sizeDelta.x widens it to the right only.
		loadController.loadingBar = UI("Bar", frame, V(0, 0.5f), V(0, 0.5f), V(0, 0.5f), Zero, V(0, 20));
		loadController.loadingBar.gameObject.AddComponent<Image>();

		GameObject anatomy = new GameObject("AnatomyController");
		AnatomyController anatomyController = anatomy.AddComponent<AnatomyController>();
		anatomyController.contentTextFile = new TextAsset(File.ReadAllText(DataPath("content.xml")));
		anatomyController.scenes = new List<global::Scene>();
		new GameObject("UserContentController").AddComponent<UserContentController>();
		new GameObject("FPSCounter").AddComponent<FPSCounter>();
		new GameObject("InputController").AddComponent<InputController>();
		new GameObject("EventSystem").AddComponent<EventSystem>();

		// BuildBody creates its root after the controller roots above, and the canvas root comes
		// after it.
		anatomyController.body = BuildBody();

		GameObject drawingObject = new GameObject("Drawing");
		// The drawing controller gets its toolbar, colour buttons and line material in
		// BuildCanvas.
		DrawingController drawing = drawingObject.AddComponent<DrawingController>();

		BuildCanvas(prefabs, appController, anatomyController, drawing);
	}

	/// <summary>
	/// Reads each Body line as parent|name|centre|size. nodes maps every created name, groups
	/// included, to its transform, so a later line can name an earlier structure as its parent. A
	/// line whose parent has not appeared yet starts a new group, so each landmark line must come
	/// after its bone's line.
	/// </summary>
	static Transform BuildBody()
	{
		Transform body = new GameObject("Body").transform;
		Dictionary<string, Transform> nodes = new Dictionary<string, Transform>();
		Dictionary<string, Material> materials = new Dictionary<string, Material>();
		Texture2D bumpMap = new Texture2D { name = "Muscle normal map" };

		foreach (string line in Body) {
			string[] f = line.Split('|');
			// A name containing # is built twice, once for each side; any other name is built
			// once, with an empty side.
			string[] sides = f[1].Contains("#") ? new[] { "left", "right" } : new[] { string.Empty };
			foreach (string side in sides) {
				Vector3 position = Parse(f[2]);
				// Coordinates are given for the right side and the left copy mirrors x, so humerus
				// # at x 1 gives humerus left at -1 and humerus right at 1.
				if (side == "left") position.x = -position.x;
				// # becomes the side word, and Trim drops the space an empty side leaves, so femur
				// # gives femur left and trapezius upper stays as written. The parent name is
				// changed the same way, so a landmark on humerus # hangs under the humerus of the
				// same side.
				string name = f[1].Replace("#", side).Trim();
				string parentName = f[0].Replace("#", side).Trim();
				if (!nodes.TryGetValue(parentName, out Transform parent)) {
					parent = Group(parentName, body, materials, bumpMap);
					nodes[parentName] = parent;
				}
				GameObject structure = new GameObject(name);
				// The world position is set after parenting, so the Body coordinates are world
				// coordinates whatever transform the parent has.
				structure.transform.SetParent(parent, true);
				structure.transform.position = position;
				// A repeated name replaces the earlier entry, so later lines would hang under the
				// newest object with that name.
				nodes[name] = structure.transform;
				// Only lines with a size get a scale, a mesh filter and a renderer that uses the
				// group's shared material. Landmark lines leave the size empty and stay bare
				// transforms.
				if (f[3].Length > 0) {
					structure.transform.localScale = Parse(f[3]);
					structure.AddComponent<MeshFilter>();
					structure.AddComponent<MeshRenderer>().sharedMaterial = Material(parentName, materials, bumpMap);
				}
			}
		}

		// Each group sits at the middle of its structures, so its combined mesh covers them.
		foreach (Transform group in body) {
			// For the bone axial group, skull at y 7.3, sternum at 5.7 and pelvis at 4.3 give a
			// centre of about (0, 5.77, 0.12); the z comes from the sternum's 0.35 divided by
			// three.
			List<Transform> children = new List<Transform>();
			Vector3 middle = Vector3.zero;
			foreach (Transform child in group) {
				children.Add(child);
				if (!child.name.Contains("[lod]")) middle += child.position;
			}
			// Moving the group moves every child with it, so the world positions are saved first.
			List<Vector3> positions = children.ConvertAll(t => t.position);
			// Count - 1 leaves out the one [lod] child that Group adds, which the sum above also
			// skips. Only direct children count, so landmarks under a bone add nothing.
			group.position = middle / (children.Count - 1);
			// Each structure goes back to where it was, which also brings back the landmarks
			// beneath it. The [lod] child moves to the group's new centre.
			for (int i = 0; i < children.Count; i++) children[i].position = children[i].name.Contains("[lod]") ? group.position : positions[i];
		}
		return body;
	}

	/// <summary>
	/// The group and its [lod] child each get their own mesh filter and a renderer with the group's
	/// shared material. The child is parented without keeping its world position, so it starts at
	/// the group's origin until BuildBody moves it.
	/// </summary>
	static Transform Group(string name, Transform body, Dictionary<string, Material> materials, Texture2D bumpMap)
	{
		GameObject group = new GameObject(name);
		group.transform.SetParent(body, false);
		group.AddComponent<MeshFilter>();
		group.AddComponent<MeshRenderer>().sharedMaterial = Material(name, materials, bumpMap);
		GameObject lod = new GameObject(name + " [lod]");
		lod.transform.SetParent(group.transform, false);
		lod.AddComponent<MeshFilter>();
		lod.AddComponent<MeshRenderer>().sharedMaterial = Material(name, materials, bumpMap);
		return group.transform;
	}

	/// <summary>
	/// Materials are cached by the second word of the group name, so [group] organ nervous and
	/// [group] organ circulatory share one organ material. The name must have at least two words.
	/// Only muscle gets the shared bump map, under _BumpMap.
	/// </summary>
	static Material Material(string group, Dictionary<string, Material> materials, Texture2D bumpMap)
	{
		string key = group.Split(' ')[1];
		if (!materials.TryGetValue(key, out Material material)) {
			material = new Material(AnatomyObject.NormalShader) { name = key };
			if (key == "muscle") material.SetTexture("_BumpMap", bumpMap);
			materials[key] = material;
		}
		return material;
	}

	/// <summary>
	/// Reads three space-separated floats with the invariant culture, so a dot is the decimal point
	/// whatever the locale. An empty field cannot be parsed, which is why BuildBody reads the size
	/// only when one is given.
	/// </summary>
	static Vector3 Parse(string s)
	{
		string[] v = s.Split(' ');
		return new Vector3(float.Parse(v[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(v[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(v[2], System.Globalization.CultureInfo.InvariantCulture));
	}

	// UI helpers

	static GameObject Canvas(string name, int sortingOrder)
	{
		GameObject go = new GameObject(name);
		// The RectTransform goes on before the Canvas, so ScreenCenter and Show's centre output
		// also work on the canvas root.
		go.AddComponent<RectTransform>();
		go.AddComponent<Canvas>().sortingOrder = sortingOrder;
		go.AddComponent<CanvasScaler>();
		return go;
	}

	/// <summary>
	/// Anchors and pivot are fractions of the parent's rectangle. sizeDelta is the absolute size
	/// when both anchors are equal, and is added to the anchor span when they differ. Phone Top
	/// Toolbar, anchored from (0,1) to (1,1) with size (0,50), spans the full width and is 50 high.
	/// A null parent leaves the object a root, as the prefab templates need.
	/// </summary>
	static RectTransform UI(string name, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector2 position, Vector2 size)
	{
		GameObject go = new GameObject(name);
		RectTransform rt = go.AddComponent<RectTransform>();
		// Parenting without keeping world position comes first, so the values set below are read
		// in the parent's space.
		if (parent != null) rt.SetParent(parent, false);
		rt.anchorMin = anchorMin;
		rt.anchorMax = anchorMax;
		rt.pivot = pivot;
		rt.anchoredPosition = position;
		rt.sizeDelta = size;
		return rt;
	}

	/// <summary>
	/// Fills the parent exactly: the anchors sit at opposite corners and the size delta is zero.
	/// </summary>
	static RectTransform Stretch(string name, Transform parent) => UI(name, parent, Zero, One, Center, Zero, Zero);

	/// <summary>
	/// A Text on its own object, anchored and centred at one point, with a fixed size.
	/// </summary>
	static Text Label(string name, Transform parent, string text, Vector2 anchor, Vector2 position, Vector2 size)
	{
		Text label = UI(name, parent, anchor, anchor, Center, position, size).gameObject.AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Adds an Image, a Button and a first child named Text, whose caption is the button's own
	/// name; Player.Show prints it inline and Player.Find can match it by text. With a target, a
	/// click calls the named method, passing the button itself when withSelf is set and null
	/// otherwise. A null target leaves the button without a listener.
	/// </summary>
	static Button Button(string name, Transform parent, Vector2 anchor, Vector2 position, Vector2 size, Object target, string method, bool withSelf = false)
	{
		RectTransform rt = UI(name, parent, anchor, anchor, Center, position, size);
		rt.gameObject.AddComponent<Image>();
		Button button = rt.gameObject.AddComponent<Button>();
		Label("Text", rt, name, Center, Zero, size);
		if (target != null) button.onClick.AddPersistentListener(target, method, withSelf ? button : null);
		return button;
	}

	/// <summary>
	/// Adds a listener with no argument to an existing button.
	/// </summary>
	static Button Wire(Button button, Object target, string method)
	{
		button.onClick.AddPersistentListener(target, method);
		return button;
	}

	/// <summary>
	/// A centred box with an Image, a CanvasGroup and the panel script T, whose
	/// allowTapToDismissPanel comes from tapToDismiss.
	/// </summary>
	static T Panel<T>(string name, Transform parent, Vector2 size, bool tapToDismiss) where T : global::Panel
	{
		RectTransform rt = UI(name, parent, Center, Center, Center, Zero, size);
		rt.gameObject.AddComponent<Image>();
		rt.gameObject.AddComponent<CanvasGroup>();
		T panel = rt.gameObject.AddComponent<T>();
		panel.allowTapToDismissPanel = tapToDismiss;
		return panel;
	}

	/// <summary>
	/// The Table script sits on the outer object and gets a ScrollRect that fills it. The scroll
	/// content hangs from the top edge, stretched across the width, with zero height to start.
	/// </summary>
	static Table Table(Transform parent, Vector2 position, Vector2 size)
	{
		RectTransform rt = UI("Table", parent, Center, Center, Center, position, size);
		Table table = rt.gameObject.AddComponent<Table>();
		ScrollRect scroll = Stretch("Scroll View", rt).gameObject.AddComponent<ScrollRect>();
		scroll.content = UI("Content", scroll.transform, V(0, 1), One, V(0.5f, 1), Zero, V(0, 0));
		table.scrollRect = scroll;
		return table;
	}

	/// <summary>
	/// Moves the object to the top level, removes it from Runtime.roots and marks it isAsset, so a
	/// template stays out of the live roots; its children go with it.
	/// </summary>
	static GameObject Asset(GameObject go)
	{
		go.transform.SetParent(null, false);
		Runtime.roots.Remove(go);
		go.isAsset = true;
		return go;
	}

	/// <summary>
	/// Each template is built, detached by Asset and, when it is reached by path, stored under that
	/// path in both the returned dictionary and Resources.registry. Templates used only through
	/// another script's field, such as the popup's buttons, are detached but not registered, and
	/// Tab goes into the dictionary only.
	/// </summary>
	static Dictionary<string, GameObject> BuildPrefabs()
	{
		Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		void Register(string path, GameObject go)
		{
			prefabs[path] = Asset(go);
			Resources.registry[path] = go;
		}

		// AnatomyLabel: the label over a selected structure, with its menu button and arrow.
		RectTransform label = UI("AnatomyLabel", null, Zero, Zero, Center, Zero, V(200, 40));
		label.gameObject.AddComponent<Image>();
		AnatomyLabel anatomyLabel = label.gameObject.AddComponent<AnatomyLabel>();
		// The whole label is a Button calling MenuButtonPressed, and its Menu Button child below
		// calls the same method, so a tap on either reaches it.
		Wire(label.gameObject.AddComponent<Button>(), anatomyLabel, "MenuButtonPressed");
		label.gameObject.AddComponent<LayoutElement>().enabled = false;
		// The right padding of 40 leaves room for the 30-wide menu button, which is centred 18 in
		// from the right edge and so covers 3 to 33 from it.
		label.gameObject.AddComponent<HorizontalLayoutGroup>().padding = new RectOffset { left = 10, right = 40 };
		anatomyLabel.title = Label("Title", label, string.Empty, Center, V(-15, 0), V(160, 30));
		anatomyLabel.button = Button("Menu Button", label, V(1, 0.5f), V(-18, 0), V(30, 30), anatomyLabel, "MenuButtonPressed");
		anatomyLabel.arrow = UI("Arrow", label, V(0.5f, 1), V(0.5f, 1), Center, Zero, V(20, 20));
		// With raycastTarget off, the arrow does not take taps meant for what lies under it.
		anatomyLabel.arrow.gameObject.AddComponent<Image>().raycastTarget = false;
		Register("Prefabs/AnatomyLabel", label.gameObject);

		// Label: a landmark's name with its line.
		RectTransform landmark = UI("Label", null, Zero, Zero, V(0, 0.5f), Zero, V(150, 24));
		landmark.gameObject.AddComponent<Text>();
		landmark.gameObject.AddComponent<LineRenderer>();
		// The left-middle pivot puts the text's left end at its position. The Label component also
		// makes Player.Show leave out this object's line renderer.
		landmark.gameObject.AddComponent<Label>();
		Register("Prefabs/Label", landmark.gameObject);

		RectTransform alert = UI("Alert", null, Center, Center, Center, Zero, V(300, 200));
		alert.gameObject.AddComponent<Image>();
		Alert alertScript = alert.gameObject.AddComponent<Alert>();
		alertScript.title = Label("Title", alert, string.Empty, V(0.5f, 1), V(0, -20), V(280, 30));
		Text alertText = Label("Text", alert, string.Empty, Center, V(0, 10), V(280, 100));
		// The pivot moves to the top-left after Label centred the text, so the same anchored
		// position now puts the text's top-left corner 10 above the alert's middle.
		alertText.rectTransform.pivot = V(0, 1);
		alertScript.textView = alertText.gameObject.AddComponent<TextController>();
		// OK closes the alert and is not kept in a field.
		Button("OK", alert, V(0.5f, 0), V(0, 30), V(100, 40), alertScript, "Close");
		Register("Prefabs/Alert", alert.gameObject);

		// The bottom-middle pivot makes the popup's position its bottom edge, and the layout group
		// with the size fitter sizes it from its rows.
		RectTransform popup = UI("PopupMenu", null, Zero, Zero, V(0.5f, 0), Zero, V(210, 200));
		popup.gameObject.AddComponent<Image>();
		popup.gameObject.AddComponent<VerticalLayoutGroup>().padding = new RectOffset { left = 5 };
		popup.gameObject.AddComponent<ContentSizeFitter>();
		PopupMenu popupMenu = popup.gameObject.AddComponent<PopupMenu>();
		popupMenu.title = Label("Title", popup, string.Empty, V(0.5f, 1), V(0, -10), V(200, 20));
		// Both row templates are detached and are reached only through buttonPrefab and
		// imageButtonPrefab.
		popupMenu.buttonPrefab = Asset(Button("Button", null, Center, Zero, V(200, 40), null, null).gameObject);
		Button imageButton = Button("ImageButton", null, Center, Zero, V(200, 40), null, null);
		// The Icon is added after the Text child, 20 in from the left edge, so Text stays the
		// first child for Player.Show.
		UI("Icon", imageButton.transform, V(0, 0.5f), V(0, 0.5f), Center, V(20, 0), V(30, 30)).gameObject.AddComponent<Image>();
		popupMenu.imageButtonPrefab = Asset(imageButton.gameObject);
		Register("Prefabs/PopupMenu", popup.gameObject);

		RectTransform systemMenu = UI("SystemMenu", null, V(0, 1), V(0, 1), V(0, 0.5f), Zero, V(260, 200));
		systemMenu.gameObject.AddComponent<Image>();
		systemMenu.gameObject.AddComponent<VerticalLayoutGroup>().padding = new RectOffset { left = 5 };
		systemMenu.gameObject.AddComponent<ContentSizeFitter>();
		SystemMenu systemMenuScript = systemMenu.gameObject.AddComponent<SystemMenu>();
		// The arrow's right-middle pivot sits on the menu's left edge, so the arrow lies just
		// outside the menu. ignoreLayout keeps the vertical layout from placing it as a row.
		systemMenuScript.arrowTransform = UI("Arrow", systemMenu, V(0, 0.5f), V(0, 0.5f), V(1, 0.5f), Zero, V(20, 20));
		systemMenuScript.arrowTransform.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
		Register("Prefabs/SystemMenu", systemMenu.gameObject);

		RectTransform row = UI("Row", null, Center, Center, Center, Zero, V(250, 40));
		Label("Title", row, string.Empty, V(0, 0.5f), V(60, 0), V(110, 30));
		foreach (string action in new[] { "Show", "Hide", "Isolate" }) {
			// The three row buttons are 36 wide and 40 apart, centred 105, 65 and 25 in from the
			// row's right edge. They get no listener and no Text child here.
			RectTransform b = UI(action, row, V(1, 0.5f), V(1, 0.5f), Center, V(action == "Show" ? -105 : action == "Hide" ? -65 : -25, 0), V(36, 36));
			b.gameObject.AddComponent<Image>();
			b.gameObject.AddComponent<Button>();
		}
		Register("Prefabs/SystemMenuRow", row.gameObject);

		RectTransform divider = UI("Divider", null, Center, Center, Center, Zero, V(250, 1));
		divider.gameObject.AddComponent<Image>();
		Register("Prefabs/SystemMenuDivider", divider.gameObject);

		// Table cells hang from the top of their parent and stretch across its width at a fixed
		// height: 40 for plain and checkbox cells, 30 for headers.
		RectTransform cell = UI("TableCell", null, V(0, 1), One, V(0.5f, 1), Zero, V(0, 40));
		cell.gameObject.AddComponent<Image>();
		cell.gameObject.AddComponent<Button>();
		Label("Text", cell, string.Empty, Center, Zero, V(300, 30));
		Register("Prefabs/TableCell", cell.gameObject);

		RectTransform checkbox = UI("TableCellCheckbox", null, V(0, 1), One, V(0.5f, 1), Zero, V(0, 40));
		checkbox.gameObject.AddComponent<Image>();
		checkbox.gameObject.AddComponent<Toggle>();
		Label("Text", checkbox, string.Empty, Center, Zero, V(300, 30));
		Register("Prefabs/TableCellCheckbox", checkbox.gameObject);

		// The header has no Image or Button, only its text.
		RectTransform header = UI("TableCellHeader", null, V(0, 1), One, V(0.5f, 1), Zero, V(0, 30));
		Label("Text", header, string.Empty, Center, Zero, V(300, 30));
		Register("Prefabs/TableCellHeader", header.gameObject);

		// The dialog fills its parent with a full-size Image behind a centred 300 by 160 panel.
		RectTransform inputDialog = UI("InputDialog", null, Zero, One, Center, Zero, Zero);
		inputDialog.gameObject.AddComponent<Image>();
		InputDialog inputDialogScript = inputDialog.gameObject.AddComponent<InputDialog>();
		RectTransform inputPanel = UI("Panel", inputDialog, Center, Center, Center, Zero, V(300, 160));
		inputPanel.gameObject.AddComponent<Image>();
		inputDialogScript.title = Label("Title", inputPanel, string.Empty, V(0.5f, 1), V(0, -20), V(280, 30));
		inputDialogScript.inputField = UI("InputField", inputPanel, Center, Center, Center, Zero, V(260, 36)).gameObject.AddComponent<InputField>();
		inputDialogScript.inputField.gameObject.AddComponent<Image>();
		// OK and Cancel are built without listeners and kept in fields, OK 60 right of the bottom
		// centre and Cancel 60 left of it.
		inputDialogScript.okButton = Button("OK", inputPanel, V(0.5f, 0), V(60, 30), V(100, 40), null, null);
		inputDialogScript.cancelButton = Button("Cancel", inputPanel, V(0.5f, 0), V(-60, 30), V(100, 40), null, null);
		Register("Prefabs/InputDialog", inputDialog.gameObject);

		RectTransform textEditor = UI("TextEditorDialog", null, Center, Center, Center, Zero, V(320, 240));
		textEditor.gameObject.AddComponent<Image>();
		TextEditorDialog textEditorScript = textEditor.gameObject.AddComponent<TextEditorDialog>();
		textEditorScript.title = Label("Title", textEditor, string.Empty, V(0.5f, 1), V(0, -20), V(300, 30));
		textEditorScript.textField = UI("TextField", textEditor, Center, Center, Center, Zero, V(300, 120)).gameObject.AddComponent<InputField>();
		textEditorScript.textField.gameObject.AddComponent<Image>();
		// Save and Cancel are likewise kept in fields without listeners, 60 either side of the
		// bottom centre.
		textEditorScript.saveButton = Button("Save", textEditor, V(0.5f, 0), V(60, 30), V(100, 40), null, null);
		textEditorScript.cancelButton = Button("Cancel", textEditor, V(0.5f, 0), V(-60, 30), V(100, 40), null, null);
		Register("Prefabs/TextEditorDialog", textEditor.gameObject);

		// This sprite is registered by its bare name, without the Prefabs/ prefix.
		Resources.registry["Tutorial play button"] = new Sprite { name = "Tutorial play button" };

		// Anchor and pivot both sit at the bottom-left, so the anchored position is the offset of
		// the tab's bottom-left corner.
		RectTransform tab = UI("Tab", null, Zero, Zero, Zero, Zero, V(100, 30));
		tab.gameObject.AddComponent<Image>();
		tab.gameObject.AddComponent<Button>();
		Label("Text", tab, string.Empty, Center, Zero, V(100, 30));
		// Tab is only in the returned dictionary, from which InfoPanel takes it as
		// tabButtonPrefab.
		prefabs["Tab"] = Asset(tab.gameObject);
		return prefabs;
	}

	/// <summary>
	/// Builds the main canvas with every toolbar and panel on it, each appended as the canvas's
	/// last child in the order written, and stores them on CanvasController, the drawing controller
	/// and the panels' fields. Both the tablet and the phone layouts are built. The controllers
	/// passed in and the panels made here are the targets of the buttons' listeners.
	/// </summary>
	static void BuildCanvas(Dictionary<string, GameObject> prefabs, AppController app, AnatomyController anatomy, DrawingController drawing)
	{
		GameObject canvasObject = Canvas("Canvas", 0);
		Transform canvas = canvasObject.transform;
		CanvasController c = canvasObject.AddComponent<CanvasController>();
		c.canvas = canvasObject.GetComponent<Canvas>();
		// Labels and Landmarks are empty full-screen layers made before any toolbar or panel, so
		// they draw beneath all of them.
		c.labels = Stretch("Labels", canvas);
		c.landmarks = Stretch("Landmarks", canvas);
		c.subtitle = Label("Subtitle", canvas, string.Empty, V(0.5f, 1), V(0, -75), V(300, 30));
		// The subtitle starts hidden.
		c.subtitle.gameObject.SetActive(false);

		c.tabletTitle = Label("Tablet Title", canvas, "Human Anatomy", V(0, 1), V(110, -25), V(200, 40)).gameObject;
		RectTransform tabletToolbar = UI("Tablet Toolbar", canvas, One, One, One, Zero, V(560, 50));
		// The tablet toolbar's white background has alpha 150 of 255, about 0.59.
		tabletToolbar.gameObject.AddComponent<Image>().color = new Color(1, 1, 1, 150f / 255f);
		c.tabletToolbar = tabletToolbar.gameObject;
		RectTransform phoneTop = UI("Phone Top Toolbar", canvas, V(0, 1), One, V(0.5f, 1), Zero, V(0, 50));
		phoneTop.gameObject.AddComponent<Image>();
		c.phoneTopToolbar = phoneTop.gameObject;
		c.phoneTitle = Label("Phone Title", phoneTop, "Human Anatomy", Center, Zero, V(160, 40)).gameObject;
		RectTransform phoneBottom = UI("Phone Bottom Toolbar", canvas, Zero, V(1, 0), V(0.5f, 0), Zero, V(0, 50));
		phoneBottom.gameObject.AddComponent<Image>();
		c.phoneBottomToolbar = phoneBottom.gameObject;

		c.tabletInfoPanel = InfoPanel("Tablet Info Panel", canvas, false, prefabs);
		c.phoneInfoPanel = InfoPanel("Phone Info Panel", canvas, true, prefabs);
		// The tablet info panel is the starting contentPanel.
		c.contentPanel = c.tabletInfoPanel;

		// System toolbars: a button per system, named by system.
		string[] systems = { "skeletal", "muscular", "nervous", "circulatory", "respiratory" };
		// The tablet column is 60 wide and 320 high at the left middle. The phone row is a
		// full-width 50-high strip at the bottom, in the same place as the phone bottom toolbar.
		RectTransform tabletSystems = UI("Tablet System Toolbar", canvas, V(0, 0.5f), V(0, 0.5f), V(0, 0.5f), Zero, V(60, 320));
		tabletSystems.gameObject.AddComponent<Image>();
		c.tabletSystemToolbar = tabletSystems.gameObject;
		RectTransform phoneSystems = UI("Phone System Toolbar", canvas, Zero, V(1, 0), V(0.5f, 0), Zero, V(0, 50));
		phoneSystems.gameObject.AddComponent<Image>();
		c.phoneSystemToolbar = phoneSystems.gameObject;
		for (int i = 0; i < systems.Length; i++) {
			// Each system gets a button in both toolbars, named by the system, and each button
			// passes itself to SystemButtonAction. Tablet buttons run down from 30 below the top
			// in steps of 60, so the fifth sits at -270 within the 320-high column. Phone buttons
			// run right from 30 in steps of 60. A path tells the same names apart by their
			// toolbar.
			Button(systems[i], tabletSystems, V(0.5f, 1), V(0, -30 - i * 60), V(50, 50), anatomy, "SystemButtonAction", true);
			Button(systems[i], phoneSystems, V(0, 0.5f), V(30 + i * 60, 0), V(50, 44), anatomy, "SystemButtonAction", true);
		}
		// Only the phone toolbar has a Close button, at its right end, calling CloseSystemToolbar.
		Button("Close", phoneSystems, V(1, 0.5f), V(-30, 0), V(50, 44), c, "CloseSystemToolbar");

		// A 100 by 330 column anchored at the bottom right, 5 in from the edge and 60 up, holds
		// buttons that call AnatomyController methods.
		RectTransform debug = UI("Debug", canvas, V(1, 0), V(1, 0), V(1, 0), V(-5, 60), V(100, 330));
		Text testLabel = Label("TEST_Label", debug, string.Empty, V(0.5f, 1), V(0, -15), V(100, 30));
		string[] steppers = { "TEST_PreviousObject", "TEST_NextObject", "TEST_PreviousConnectedObjects", "TEST_NextConnectedObjects" };
		// Each stepper button is named after the method it calls; they run down from -45 in steps
		// of 26.
		for (int i = 0; i < steppers.Length; i++) Button(steppers[i], debug, V(0.5f, 1), V(0, -45 - i * 26), V(100, 24), anatomy, steppers[i]);
		for (int i = 0; i < systems.Length; i++) {
			// Show and hide buttons sit in pairs 26 left and right of centre, one row per system
			// from -155 down to -259. Both call TestSystem with the button itself, whose name is
			// show or hide followed by the system.
			Button("show " + systems[i], debug, V(0.5f, 1), V(-26, -155 - i * 26), V(48, 24), anatomy, "TestSystem", true);
			Button("hide " + systems[i], debug, V(0.5f, 1), V(26, -155 - i * 26), V(48, 24), anatomy, "TestSystem", true);
		}

		// Drawing toolbar: eight colours, each with its check as first child, then Undo, Clear, Done.
		RectTransform drawingToolbar = UI("Drawing Toolbar", canvas, One, One, One, Zero, V(520, 50));
		drawingToolbar.gameObject.AddComponent<Image>();
		drawing.drawingToolbar = drawingToolbar.gameObject;
		drawing.colorbuttons = new Button[8];
		for (int i = 0; i < 8; i++) {
			// Colour buttons are 46 apart from 25 in, so the eighth centres at 347 and ends at
			// 369. Undo, centred 125 in from the right of the 520-wide toolbar, sits at 395 and
			// starts at 373, so the two do not overlap. Each colour button passes itself to
			// SetColor.
			Button color = Button("Color " + (i + 1), drawingToolbar, V(0, 0.5f), V(25 + i * 46, 0), V(44, 44), drawing, "SetColor", true);
			// Renaming the first child from Text to Check makes Player.Show list the check as its
			// own child rather than as the button's caption.
			color.transform.GetChild(0).name = "Check";
			color.transform.GetChild(0).GetComponent<Text>().text = "v";
			drawing.colorbuttons[i] = color;
		}
		drawing.undoButton = Button("Undo", drawingToolbar, V(1, 0.5f), V(-125, 0), V(44, 44), drawing, "Undo");
		drawing.clearButton = Button("Clear", drawingToolbar, V(1, 0.5f), V(-75, 0), V(44, 44), drawing, "ClearDrawings");
		Button("Done", drawingToolbar, V(1, 0.5f), V(-25, 0), V(44, 44), drawing, "FinishDrawing");
		drawing.lineMaterial = new Material(Shader.Find("Custom/LineShader"));

		// Quiz panels: phone slides up from the bottom with a toolbar at the top, tablet from the right.
		QuizPanel phoneQuiz = QuizPanel("Phone Quiz Panel", canvas, Zero, V(1, 0), V(0.5f, 0), V(0, 200));
		// The phone quiz gets a separate full-width toolbar at the top of the canvas with End Quiz
		// and the score, kept on the panel as toolbar and scoreLabel.
		RectTransform quizToolbar = UI("Quiz Toolbar", canvas, V(0, 1), One, V(0.5f, 1), Zero, V(0, 50));
		quizToolbar.gameObject.AddComponent<Image>();
		Button("End Quiz", quizToolbar, V(0, 0.5f), V(50, 0), V(90, 40), phoneQuiz, "EndQuiz");
		phoneQuiz.toolbar = quizToolbar.gameObject;
		phoneQuiz.scoreLabel = Label("Score", quizToolbar, string.Empty, V(1, 0.5f), V(-60, 0), V(110, 40));
		// The tablet quiz panel runs the full height of the right edge and is 300 wide. A height
		// delta of -60 with a centred pivot leaves 30 free at the top and the bottom.
		QuizPanel tabletQuiz = QuizPanel("Tablet Quiz Panel", canvas, V(1, 0), One, V(1, 0.5f), V(300, -60));
		Button("End Quiz", tabletQuiz.transform, V(0.5f, 0), V(0, 30), V(140, 40), tabletQuiz, "EndQuiz");

		RectTransform modal = Stretch("Modal Background", canvas);
		// The half-transparent black backdrop is made after the toolbars and quiz panels and
		// before the panels below. Among the canvas's children it therefore draws over the former
		// and under the latter. It starts hidden.
		modal.gameObject.AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
		modal.gameObject.SetActive(false);
		c.modalPanelBackground = modal.gameObject;

		SearchPanel search = Panel<SearchPanel>("Search Panel", canvas, V(400, 500), true);
		// The search field sits at the top, 30 left of centre to leave the right for Cancel. Its
		// path is Search Panel/InputField, which the type command uses.
		CustomInputField field = UI("InputField", search.transform, V(0.5f, 1), V(0.5f, 1), Center, V(-30, -30), V(320, 40)).gameObject.AddComponent<CustomInputField>();
		field.gameObject.AddComponent<Image>();
		// Each change of text calls SearchUpdated, and the keyboard's done calls SearchSubmit.
		field.onValueChanged.AddPersistentListener(search, "SearchUpdated");
		field.onKeyboardDone.AddPersistentListener(search, "SearchSubmit");
		search.inputField = field;
		// Cancel starts hidden.
		search.cancelButton = Button("Cancel", search.transform, V(1, 1), V(-25, -30), V(40, 40), search, "CancelSearch").gameObject;
		search.cancelButton.SetActive(false);
		search.resultsTable = Table(search.transform, V(0, -30), V(380, 380));
		Button("Close", search.transform, V(0.5f, 0), V(0, 20), V(100, 30), search, "ClosePanel");
		c.searchPanel = search;

		ScenesPanel scenes = Panel<ScenesPanel>("Scenes Panel", canvas, V(400, 500), true);
		scenes.table = Table(scenes.transform, V(0, 20), V(380, 400));
		// The scenes panel's Close sits at the top and starts hidden; Save and Clear sit at the
		// bottom.
		scenes.closeButton = Button("Close", scenes.transform, V(0.5f, 1), V(0, -20), V(100, 30), scenes, "ClosePanel");
		scenes.closeButton.gameObject.SetActive(false);
		Button("Save", scenes.transform, V(0.5f, 0), V(-60, 20), V(100, 30), scenes, "SaveScene");
		Button("Clear", scenes.transform, V(0.5f, 0), V(60, 20), V(100, 30), scenes, "ClearScenes");
		c.scenesPanel = scenes;

		AnatomyPanel anatomyPanel = Panel<AnatomyPanel>("Anatomy Panel", canvas, V(400, 500), false);
		string[] types = { "bone", "muscle", "ligament", "organ", "nerve", "artery", "vein" };
		string[] regions = { "head", "trunk", "upper limb", "lower limb" };
		// Type toggles run down the left column and region toggles down the right, 40 apart from
		// 200; all start on.
		for (int i = 0; i < types.Length; i++) Toggle("Toggle Type (" + types[i] + ")", anatomyPanel.transform, V(-100, 200 - i * 40), true);
		for (int i = 0; i < regions.Length; i++) Toggle("Toggle Region (" + regions[i] + ")", anatomyPanel.transform, V(100, 200 - i * 40), true);
		Button("Update", anatomyPanel.transform, V(0.5f, 0), V(60, 30), V(100, 40), anatomyPanel, "UpdateAnatomy");
		Button("Close", anatomyPanel.transform, V(0.5f, 0), V(-60, 30), V(100, 40), anatomyPanel, "ClosePanel");
		c.anatomyPanel = anatomyPanel;

		QuizMenuPanel quizMenu = Panel<QuizMenuPanel>("Quiz Menu Panel", canvas, V(400, 500), false);
		string[] quizSystems = { "skeletal", "muscular", "nervous", "circulatory", "respiratory", "digestive" };
		// One toggle per quiz system, including digestive, which has no system button; all start
		// off.
		for (int i = 0; i < quizSystems.Length; i++) Toggle("Toggle (" + quizSystems[i] + ")", quizMenu.transform, V(0, 200 - i * 40), false);
		Button("Start", quizMenu.transform, V(0.5f, 0), V(60, 30), V(100, 40), quizMenu, "PrepareQuiz");
		Button("Close", quizMenu.transform, V(0.5f, 0), V(-60, 30), V(100, 40), quizMenu, "ClosePanel");
		quizMenu.phoneQuizPanel = phoneQuiz;
		quizMenu.tabletQuizPanel = tabletQuiz;
		c.quizMenuPanel = quizMenu;

		MCQPanel mcq = Panel<MCQPanel>("MCQ Panel", canvas, V(400, 560), false);
		mcq.quizContentFile = new TextAsset(File.ReadAllText(DataPath("quiz.xml")));
		mcq.questionText = Label("Question", mcq.transform, string.Empty, V(0.5f, 1), V(0, -40), V(360, 60));
		// Answer buttons are 59 apart from 130 below the top and get no listener here.
		mcq.answerButtons = new Button[4];
		for (int i = 0; i < 4; i++) {
			// Each answer fades with its own CanvasGroup, which the first StartQuiz reads before the panel's Start.
			mcq.answerButtons[i] = Button("Answer " + (i + 1), mcq.transform, V(0.5f, 1), V(0, -130 - i * 59), V(360, 60), null, null);
			mcq.answerButtons[i].gameObject.AddComponent<CanvasGroup>();
		}
		mcq.nextQuestionButton = Button("Next", mcq.transform, V(0.5f, 0), V(60, 30), V(140, 40), mcq, "NextQuestion");
		mcq.explanationButton = Button("Explanation", mcq.transform, V(0.5f, 0), V(-90, 30), V(140, 40), mcq, "ShowExplanation");
		Button("Close", mcq.transform, V(1, 1), V(-25, -20), V(40, 30), mcq, "ClosePanel");
		c.mcqPanel = mcq;

		AboutPanel about = Panel<AboutPanel>("About Panel", canvas, V(400, 500), false);
		about.title = Label("Title", about.transform, "About", V(0.5f, 1), V(0, -20), V(300, 30));
		RectTransform tabBar = UI("Tab Bar", about.transform, V(0.5f, 0), V(0.5f, 0), Center, V(0, 80), V(300, 50));
		about.tabBar = tabBar.gameObject;
		string[] tabNames = { "About", "Credits" };
		about.tabs = new GameObject[tabNames.Length];
		for (int i = 0; i < tabNames.Length; i++) {
			// Each tab button passes itself to SelectedTab. Its children are Text and then
			// Highlight, and only the first tab's highlight starts active.
			Button tabButton = Button(tabNames[i], tabBar, V(0, 0.5f), V(75 + i * 150, 0), V(150, 50), about, "SelectedTab", true);
			UI("Highlight", tabButton.transform, V(0.5f, 0), V(0.5f, 0), Center, Zero, V(150, 4)).gameObject.AddComponent<Image>().gameObject.SetActive(i == 0);
			// The pages are siblings of the tab bar, each 360 by 200 and 60 above centre; only the
			// About page starts active.
			about.tabs[i] = Label(tabNames[i] + " Page", about.transform, i == 0 ? "A touch-screen 3D anatomy viewer." : "Made by the viewer's developers.", Center, V(0, 60), V(360, 200)).gameObject;
			about.tabs[i].SetActive(i == 0);
		}
		about.versionNumberLabel = Label("Version", about.transform, string.Empty, Center, V(0, -60), V(300, 30));
		Button("Rate", about.transform, V(0.5f, 0), V(-60, 20), V(100, 30), about, "RateApp");
		Button("Contact", about.transform, V(0.5f, 0), V(60, 20), V(100, 30), about, "ContactUs");
		Button("Close", about.transform, V(1, 1), V(-25, -20), V(40, 30), about, "ClosePanel");
		c.aboutPanel = about;

		TutorialPanel tutorial = Panel<TutorialPanel>("Tutorial Panel", canvas, V(400, 400), false);
		// The tutorial image is itself a button that calls ButtonAction.
		tutorial.image = UI("Image", tutorial.transform, Center, Center, Center, V(0, 20), V(200, 200)).gameObject.AddComponent<Image>();
		Wire(tutorial.image.gameObject.AddComponent<Button>(), tutorial, "ButtonAction");
		Button("Close", tutorial.transform, V(1, 1), V(-25, -20), V(40, 30), tutorial, "ClosePanel");
		c.tutorialPanel = tutorial;

		// Toolbar buttons: the tablet's along the top right, the phone's split over top and bottom.
		ContentPanel tabletInfo = c.tabletInfoPanel, phoneInfo = c.phoneInfoPanel;
		// Each entry is a triplet of button name, target object and method name, laid out left to
		// right in that order.
		object[] tabletButtons = {
			"Menu", c, "ShowMenu", "Views", c, "ShowViewMenu", "Search", c, "ShowSearchPanel", "Scenes", c, "ShowScenesPanel",
			"Anatomy", anatomyPanel, "ShowPanel", "Quiz", quizMenu, "ShowPanel", "Questions", mcq, "StartQuiz", "Info", tabletInfo, "ToggleInfoView",
			"Reset", anatomy, "ShowAllObjects", "Undo", anatomy, "Undo", "Draw", drawing, "StartDrawing", "Share", app, "TESTScreenshot" };
		// The last of the tablet's twelve buttons, Share, is centred at 531, inside the 560-wide
		// toolbar anchored at the top right.
		ToolbarButtons(tabletToolbar, tabletButtons);
		ToolbarButtons(phoneTop, new object[] { "Menu", c, "ShowMenu", "Search", c, "ShowSearchPanel", "Scenes", c, "ShowScenesPanel", "Anatomy", anatomyPanel, "ShowPanel" });
		// The phone's Info button sits at the right end of the top toolbar, outside the
		// left-to-right run, and toggles the phone info panel.
		Wire(Button("Info", phoneTop, V(1, 0.5f), V(-25, 0), V(44, 44), null, null), phoneInfo, "ToggleInfoView");
		// The phone bottom toolbar holds seven buttons; Systems calls CanvasController's
		// ShowAnatomyPanel.
		ToolbarButtons(phoneBottom, new object[] {
			"Views", c, "ShowViewMenu", "Systems", c, "ShowAnatomyPanel", "Questions", mcq, "StartQuiz", "Reset", anatomy, "ShowAllObjects",
			"Undo", anatomy, "Undo", "Draw", drawing, "StartDrawing", "Share", app, "TESTScreenshot" });
	}

	static void ToolbarButtons(RectTransform toolbar, object[] buttons)
	{
		// Entries after the last full triplet are ignored.
		for (int i = 0; i < buttons.Length / 3; i++) {
			string name = (string)buttons[i * 3];
			Object target = (Object)buttons[i * 3 + 1];
			string method = (string)buttons[i * 3 + 2];
			// Only ShowMenu and ShowViewMenu receive the pressed button as their argument; every
			// other method gets none.
			bool withButton = method == "ShowMenu" || method == "ShowViewMenu";
			// Buttons are 44 square at the left middle, 46 apart from 25 in, so button i is
			// centred at 25 + 46 i.
			Button b = Button(name, toolbar, V(0, 0.5f), V(25 + i * 46, 0), V(44, 44), null, null);
			b.onClick.AddPersistentListener(target, method, withButton ? b : null);
		}
	}

	static void Toggle(string name, Transform parent, Vector2 position, bool isOn)
	{
		// A 180 by 36 Image and Toggle whose caption child is named Label, not Text, so
		// Player.Show lists the caption as a separate child.
		RectTransform rt = UI(name, parent, Center, Center, Center, position, V(180, 36));
		rt.gameObject.AddComponent<Image>();
		rt.gameObject.AddComponent<Toggle>().isOn = isOn;
		// The caption is the text between the first ( and the closing ), so Toggle Type (bone)
		// shows bone and Toggle (digestive) shows digestive.
		Label("Label", rt, name.Substring(name.IndexOf('(') + 1).TrimEnd(')'), Center, Zero, V(180, 30));
	}

	static QuizPanel QuizPanel(string name, Transform canvas, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector2 size)
	{
		RectTransform rt = UI(name, canvas, anchorMin, anchorMax, pivot, Zero, size);
		rt.gameObject.AddComponent<Image>();
		QuizPanel quiz = rt.gameObject.AddComponent<QuizPanel>();
		quiz.questionText = Label("Question", rt, string.Empty, V(0.5f, 1), V(0, -20), V(280, 40));
		quiz.resultText = Label("Result", rt, string.Empty, V(0.5f, 1), V(0, -55), V(280, 30));
		quiz.answerButtons = new Button[4];
		// The four answers form a two-by-two grid. Even indices sit at x -72 and odd ones at x 72;
		// the first two sit at y -95 and the rest at -140.
		for (int i = 0; i < 4; i++) quiz.answerButtons[i] = Button("Answer " + (i + 1), rt, V(0.5f, 1), V(i % 2 == 0 ? -72 : 72, -95 - (i / 2) * 45), V(140, 40), null, null);
		quiz.nextQuestionButton = Button("Next", rt, V(0.5f, 1), V(0, -185), V(200, 30), quiz, "NextQuestion");
		return quiz;
	}

	static ContentPanel InfoPanel(string name, Transform canvas, bool phone, Dictionary<string, GameObject> prefabs)
	{
		// The phone panel is a full-width strip 300 high along the bottom. The tablet panel hangs
		// on the right edge, 300 wide and 60 shorter than the canvas.
		RectTransform rt = phone
			? UI(name, canvas, Zero, V(1, 0), V(0.5f, 0), Zero, V(0, 300))
			: UI(name, canvas, V(1, 0), One, V(1, 0.5f), Zero, V(300, -60));
		rt.gameObject.AddComponent<Image>();
		ContentPanel panel = rt.gameObject.AddComponent<ContentPanel>();
		panel.titleLabel = Label("Title", rt, string.Empty, V(0.5f, 1), V(0, -15), V(280, 30));
		// The tab strip lies 35 below the panel's top, across its width and 30 high, with a 3-high
		// highlight at its bottom-left.
		RectTransform tabs = UI("Tab Panel", rt, V(0, 1), One, V(0, 1), V(0, -35), V(0, 30));
		panel.tabPanel = tabs.gameObject.AddComponent<TabPanel>();
		panel.tabPanel.tabButtonPrefab = prefabs["Tab"];
		panel.tabPanel.highlight = UI("Highlight", tabs, Zero, Zero, Zero, Zero, V(0, 3));
		panel.tabPanel.highlight.gameObject.AddComponent<Image>();

		RectTransform textPanel = UI("Text Panel", rt, Zero, One, Center, Zero, Zero);
		// An offsetMax of (0,-70) pulls the text panel's top 70 below the panel's top, under the
		// title and the tabs.
		textPanel.offsetMax = V(0, -70);
		panel.textPanel = textPanel.gameObject;
		panel.textScrollView = Stretch("Scroll View", textPanel).gameObject.AddComponent<ScrollRect>();
		panel.textScrollView.content = UI("Content", panel.textScrollView.transform, V(0, 1), One, V(0.5f, 1), Zero, V(0, 2000));
		// The text is 20 narrower than the scroll content and 10 in from its left, with 2000 of
		// height to scroll through.
		Text text = UI("Text", panel.textScrollView.content, V(0, 1), One, V(0, 1), V(10, 0), V(-20, 2000)).gameObject.AddComponent<Text>();
		panel.textArea = text.gameObject.AddComponent<TextController>();

		RectTransform buttonPanel = UI("Button Panel", rt, Zero, One, Center, Zero, Zero);
		// On the phone the buttons also stay below the title and the tabs; on the tablet they fill
		// the whole panel.
		if (phone) buttonPanel.offsetMax = V(0, -70);
		panel.buttonPanel = buttonPanel.gameObject;
		string[] names = { "Hide", "Isolate", "Landmarks", "Connected" };
		string[] methods = { "HideObject", "IsolateObject", "ShowLandmarks", "ShowConnectedObjects" };
		panel.buttons = new RectTransform[names.Length];
		for (int i = 0; i < names.Length; i++) {
			Vector2 anchor = phone ? V(0.5f, 1) : V(0.5f, 0);
			// Each button's pivot is set to its anchor, top middle on the phone and bottom middle
			// on the tablet. A zero anchored position then puts that edge of the button on the
			// same edge of the panel. Only Hide passes itself to its method.
			Button b = Button(names[i], buttonPanel, anchor, Zero, V(260, 35), panel, methods[i], i == 0);
			((RectTransform)b.transform).pivot = anchor;
			panel.buttons[i] = (RectTransform)b.transform;
		}
		return panel;
	}
}
