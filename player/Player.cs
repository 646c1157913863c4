/*
 * Runs the app's scene from text commands. Main builds one Player, whose constructor sets paths,
 * screen and orientation for a phone or tablet before building and loading the scene. Main then
 * passes each trimmed input line to Run. Run dispatches on the first word: input verbs become
 * short runs of Frame calls, each handing the frame's touches and keys to Input and stepping the
 * runtime once, while query verbs return text. Click, Type and Show address objects by
 * slash-separated paths that Find resolves from the scene roots, and time in commands is counted
 * in frames at FramesPerSecond a second.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: the engine's host part for the app built for an Android phone or tablet. It builds the
/// main scene, steps frames (30 a simulated second) and turns commands into touches, presses and
/// typing. Usage: Player [--phone|--tablet] [--data DIR], then one command a line on standard input.
/// </summary>
public class Player
{
	/// <summary>
	/// Frames stepped per simulated second; Wait multiplies seconds by it, so wait 2 runs 60
	/// frames.
	/// </summary>
	public const int FramesPerSecond = 30;

	/// <summary>
	/// Runtime.Reset comes first. The data folder, screen size, dpi and orientation are all set
	/// before MainScene.Build and Runtime.LoadScene, so anything those read already holds the
	/// device values. The data path is stored as an absolute path; a phone is 1080 by 1920
	/// portrait, anything else a 2048 by 1536 landscape-left tablet.
	/// </summary>
	public Player(bool phone, string dataPath)
	{
		Runtime.Reset();
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = Path.GetFullPath(dataPath);
		Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		Application.version = "1.0";
		Screen.width = phone ? 1080 : 2048;
		Screen.height = phone ? 1920 : 1536;
		Screen.dpi = phone ? 420 : 264;
		Input.deviceOrientation = phone ? DeviceOrientation.Portrait : DeviceOrientation.LandscapeLeft;
		MainScene.Build();
		Runtime.LoadScene();
	}

	public static void Main(string[] args)
	{
		// --data takes the following argument as the folder; without it the folder is userdata,
		// relative to the working directory. Only --phone selects the phone; every other argument
		// list gives a tablet.
		int data = Array.IndexOf(args, "--data");
		Player player = new Player(Array.IndexOf(args, "--phone") >= 0, data >= 0 ? args[data + 1] : "userdata");
		string line;
		// Input ends at end of stream or at a line that trims to quit. Blank lines are skipped,
		// and each command is trimmed before Run, whose text is written out as it is.
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
			if (line.Trim().Length > 0) Console.Write(player.Run(line.Trim()));
		}
	}

	/// <summary>Runs one command and returns what it prints.</summary>
	public string Run(string command)
	{
		// The verb is the first space-separated word, and rest is everything after it, trimmed,
		// which click and show use as a path. A command with fewer words than its verb needs
		// throws instead of returning text.
		string[] w = command.Split(' ');
		string rest = command.Substring(w[0].Length).Trim();
		switch (w[0]) {
			case "wait":
				Wait(F(w[1]));
				return string.Empty;
			case "tap":
				Tap(new Vector2(F(w[1]), F(w[2])));
				return string.Empty;
			case "drag":
				Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4])));
				return string.Empty;
			case "pinch":
				Pinch(new Vector2(F(w[1]), F(w[2])), F(w[3]), F(w[4]));
				return string.Empty;
			case "click":
				return Click(rest);
			case "type":
				// The path is the longest run of words that names an input field; the rest is typed.
				for (int k = w.Length - 1; k >= 2; k--) {
					// For type Search Panel/InputField heart attack, k starts at 4 and tries the
					// path Search Panel/InputField heart, which fails. Then k 3 gives the path
					// Search Panel/InputField and the text heart attack. Because k stops at 2, at
					// least one word is always left to type.
					string path = string.Join(" ", w, 1, k - 1);
					if (Find(path) != null && Find(path).GetComponent<InputField>() != null) return Type(path, string.Join(" ", w, k, w.Length - k));
				}
				return "not found: " + rest + "\n";
			case "done":
				// Marks the open keyboard done, if there is one, hides the keyboard and steps one
				// frame with it closed.
				if (TouchScreenKeyboard.current != null) TouchScreenKeyboard.current.done = true;
				TouchScreenKeyboard.visible = false;
				Frame();
				return string.Empty;
			case "key":
				// Parses a KeyCode name such as Escape, holds that key for one frame with no
				// touches, then steps a frame without it.
				Frame(new Touch[0], (KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
				Frame();
				return string.Empty;
			case "turn":
				// Takes a DeviceOrientation name such as Portrait or LandscapeRight.
				Turn((DeviceOrientation)Enum.Parse(typeof(DeviceOrientation), w[1]));
				return string.Empty;
			case "show":
				return Show(rest);
			case "objects":
				return Objects();
			case "camera":
				// Prints the main camera's world position and its Euler angles in degrees.
				Transform camera = Camera.main.transform;
				return "position " + camera.position + " rotation " + camera.eulerAngles + "\n";
		}
		return "unknown command: " + command + "\n";
	}

	/// <summary>
	/// Parses with the invariant culture, so the decimal point is a dot whatever the machine's
	/// locale.
	/// </summary>
	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	/// <summary>
	/// The only place a frame is made: this frame's touches and keys go to Input, then the runtime
	/// steps once. Every gesture below is a sequence of these calls.
	/// </summary>
	public void Frame(Touch[] touches, params KeyCode[] keys)
	{
		Input.Set(touches, keys);
		Runtime.Step();
	}

	public void Frame() => Frame(new Touch[0]);

	public void Wait(float seconds)
	{
		// Rounds to whole frames, so wait 0.5 gives 15 frames and wait 0.01 gives none.
		for (int i = 0; i < Math.Round(seconds * FramesPerSecond); i++) Frame();
	}

	static Touch T(int finger, Vector2 position, Vector2 delta, TouchPhase phase) =>
		new Touch { fingerId = finger, position = position, deltaPosition = delta, phase = phase };

	/// <summary>
	/// Finger 0 goes down, then up, at the same point on two frames. A third frame with no touches
	/// follows, so the next command starts with no finger down.
	/// </summary>
	public void Tap(Vector2 point)
	{
		Frame(new[] { T(0, point, Vector2.zero, TouchPhase.Began) });
		Frame(new[] { T(0, point, Vector2.zero, TouchPhase.Ended) });
		Frame();
	}

	/// <summary>One finger from a to b over ten frames.</summary>
	public void Drag(Vector2 a, Vector2 b)
	{
		// Each of the ten Moved frames advances a tenth of the way, with a tenth of the move as
		// delta. From (0,0) to (100,0) the finger sits at 10, 20 and so on up to 100, each frame
		// with delta 10, so the Ended frame is at b.
		Frame(new[] { T(0, a, Vector2.zero, TouchPhase.Began) });
		for (int i = 1; i <= 10; i++) {
			Frame(new[] { T(0, Vector2.Lerp(a, b, i / 10f), (b - a) / 10, TouchPhase.Moved) });
		}
		Frame(new[] { T(0, b, Vector2.zero, TouchPhase.Ended) });
		Frame();
	}

	/// <summary>Two fingers about a point, from one distance apart to another, over ten frames.</summary>
	public void Pinch(Vector2 center, float from, float to)
	{
		// The fingers sit half the gap either side of center on the x axis. Each step changes the
		// gap by a tenth of (to - from), half of that per finger, so finger 0 gets the negative
		// delta. From 100 to 300 the gap goes 120, 140 and so on up to 300, and each finger moves
		// 10 a frame.
		Vector2 half = new Vector2(from / 2, 0);
		Frame(new[] { T(0, center - half, Vector2.zero, TouchPhase.Began), T(1, center + half, Vector2.zero, TouchPhase.Began) });
		for (int i = 1; i <= 10; i++) {
			Vector2 step = new Vector2((to - from) / 20, 0);
			half = new Vector2((from + (to - from) * i / 10f) / 2, 0);
			Frame(new[] { T(0, center - half, -step, TouchPhase.Moved), T(1, center + half, step, TouchPhase.Moved) });
		}
		Frame(new[] { T(0, center - half, Vector2.zero, TouchPhase.Ended), T(1, center + half, Vector2.zero, TouchPhase.Ended) });
		Frame();
	}

	/// <summary>Presses the Button or Toggle at a hierarchy path as a tap on it would.</summary>
	public string Click(string path)
	{
		GameObject target = Find(path);
		// Find can return an inactive object when no active one matches, so activity is checked
		// here as well.
		if (target == null || !target.activeInHierarchy) return "not found: " + path + "\n";
		// Sets EventSystem.current.forcedTarget to the object before the tap at its screen centre.
		EventSystem.current.forcedTarget = target;
		Tap(ScreenCenter(target));
		return string.Empty;
	}

	public static Vector2 ScreenCenter(GameObject go)
	{
		// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so the midpoint of
		// the first and third is the centre; z is dropped. The cast needs a RectTransform.
		Vector3[] corners = new Vector3[4];
		((RectTransform)go.transform).GetWorldCorners(corners);
		return (Vector2)(corners[0] + corners[2]) / 2;
	}

	/// <summary>Types into an input field on the on-screen keyboard.</summary>
	public string Type(string path, string text)
	{
		GameObject target = Find(path);
		InputField field = target == null ? null : target.GetComponent<InputField>();
		if (field == null) return "not found: " + path + "\n";
		// A field with no keyboard is activated first. The keyboard's text is replaced whole
		// rather than appended, and one frame is stepped so the change is seen before Type
		// returns.
		if (field.keyboard == null) field.ActivateInputField();
		field.keyboard.text = text;
		Frame();
		return string.Empty;
	}

	/// <summary>The device turns; the screen follows where autorotation allows.</summary>
	public void Turn(DeviceOrientation orientation)
	{
		Input.deviceOrientation = orientation;
		// The device orientation is always set, but the screen swaps only when the matching
		// autorotate flag is on. FaceUp, FaceDown and Unknown never swap. A 2048 by 1536 tablet
		// turned to Portrait with autorotateToPortrait on becomes 1536 by 2048.
		bool portrait = orientation == DeviceOrientation.Portrait || orientation == DeviceOrientation.PortraitUpsideDown;
		bool allowed = orientation == DeviceOrientation.Portrait ? Screen.autorotateToPortrait
			: orientation == DeviceOrientation.PortraitUpsideDown ? Screen.autorotateToPortraitUpsideDown
			: orientation == DeviceOrientation.LandscapeLeft ? Screen.autorotateToLandscapeLeft
			: orientation == DeviceOrientation.LandscapeRight && Screen.autorotateToLandscapeRight;
		if (allowed) {
			int longSide = Math.Max(Screen.width, Screen.height), shortSide = Math.Min(Screen.width, Screen.height);
			Screen.width = portrait ? shortSide : longSide;
			Screen.height = portrait ? longSide : shortSide;
		}
		Frame();
	}

	/// <summary>A scene object by its path of names; a step may also name a child by the text it shows.</summary>
	public static GameObject Find(string path)
	{
		GameObject found = null;
		// The first step searches the scene roots and each later step the children of the previous
		// match, so a name that contains a slash cannot be reached.
		foreach (string step in path.Split('/')) {
			List<GameObject> candidates = new List<GameObject>();
			if (found == null) {
				foreach (GameObject root in Runtime.SceneRoots) candidates.Add(root);
			} else {
				foreach (Transform child in found.transform) candidates.Add(child.gameObject);
			}
			// A name match wins over a text match even when it is inactive. A text match looks at
			// the first Text in the candidate or its descendants, such as a button's caption.
			found = Pick(candidates, go => go.name == step) ?? Pick(candidates, go => go.GetComponentInChildren<Text>() != null && go.GetComponentInChildren<Text>().text == step);
			if (found == null) return null;
		}
		return found;
	}

	static GameObject Pick(List<GameObject> candidates, Predicate<GameObject> match)
	{
		// Returns the first active match, otherwise the first inactive one, otherwise null.
		GameObject inactive = null;
		foreach (GameObject go in candidates) {
			if (!match(go)) continue;
			if (go.activeInHierarchy) return go;
			inactive = inactive ?? go;
		}
		return inactive;
	}

	/// <summary>The active UI under a path (every canvas without one): names, texts, toggles, inputs, lines, screen centres.</summary>
	public string Show(string path)
	{
		StringBuilder output = new StringBuilder();
		// With a path, only that subtree is listed. Without one, every root that has a Canvas is
		// listed, followed by each drawn GUI label, by its text only.
		if (path.Length > 0) {
			GameObject target = Find(path);
			if (target == null) return "not found: " + path + "\n";
			Dump(target, 0, output);
		} else {
			foreach (GameObject root in Runtime.SceneRoots) {
				if (root.GetComponent<Canvas>() != null) Dump(root, 0, output);
			}
			foreach ((Rect rect, string text) in GUI.drawn) output.Append("GUI label: ").Append(text).Append('\n');
		}
		return output.ToString();
	}

	static void Dump(GameObject go, int depth, StringBuilder output)
	{
		// An inactive object is skipped with its whole subtree; each level indents two spaces.
		if (!go.activeInHierarchy) return;
		output.Append(' ', depth * 2).Append(go.name);
		Text text = go.GetComponent<Text>();
		// A Selectable without its own Text, whose first child is named Text, shows that child's
		// text inline, and the child is not listed again. Otherwise caption is cleared and every
		// child is listed.
		Transform caption = go.GetComponent<Selectable>() != null && go.transform.childCount > 0 ? go.transform.GetChild(0) : null;
		if (text == null && caption != null && caption.name == "Text") text = caption.GetComponent<Text>();
		else caption = null;
		// Newlines become a backslash and n so each object stays on one line; empty text prints
		// nothing.
		if (text != null && text.text.Length > 0) output.Append(": \"").Append(text.text.Replace("\n", "\\n")).Append('"');
		Toggle toggle = go.GetComponent<Toggle>();
		if (toggle != null) output.Append(toggle.isOn ? " [on]" : " [off]");
		InputField field = go.GetComponent<InputField>();
		if (field != null) output.Append(" input=\"").Append(field.text).Append('"');
		Selectable selectable = go.GetComponent<Selectable>();
		if (selectable != null && !selectable.interactable) output.Append(" (disabled)");
		LineRenderer line = go.GetComponent<LineRenderer>();
		// Line renderers on objects that have a Label component are left out; others show their
		// point count and material colour.
		if (line != null && go.GetComponent<Label>() == null) output.Append(" line ").Append(line.positionCount).Append(" points ").Append(line.sharedMaterial.color);
		if (go.transform is RectTransform) {
			Vector2 center = ScreenCenter(go);
			output.Append(" @").Append(Math.Round(center.x)).Append(',').Append(Math.Round(center.y));
		}
		output.Append('\n');
		foreach (Transform child in go.transform) {
			if (child != caption) Dump(child.gameObject, depth + 1, output);
		}
	}

	/// <summary>Every anatomy object: objectID, mode, its group's mode, shown or not.</summary>
	public string Objects()
	{
		StringBuilder output = new StringBuilder();
		foreach (AnatomyObject o in AnatomyController.controller.objectList) {
			output.Append(o.objectID).Append(": ").Append(o.mode).Append(", group ").Append(o.group.mode)
				.Append(Shown(o) ? ", shown" : ", hidden").Append('\n');
		}
		return output.ToString();
	}

	public static bool Shown(AnatomyObject o)
	{
		// Needs the object active in the hierarchy and its mode not Hidden. It also needs either
		// its own renderer enabled, or its group in Combined mode with the group's renderer
		// enabled.
		return o.transform.gameObject.activeInHierarchy && o.mode != AnatomyObject.Mode.Hidden &&
			(o.meshRenderer.enabled || (o.group.mode == AnatomyObjectGroup.Mode.Combined && o.group.meshRenderer.enabled));
	}
}
