/*
 * Wraps one part of the anatomy scene and switches how it is shown. The Transform constructor
 * reads the part's mesh components and remembers its shared material. SetMode then moves between
 * Normal, Hidden, Faded and Highlighted: it turns the GameObject on or off, swaps in a transparent
 * per-object material, or builds a separate highlight object whose mesh is loaded from the group's
 * asset bundle. The Normal, Hidden and Highlighted branches read the previous mode to decide
 * whether to animate through FadeAnimation. GetName builds a display name from the parent chain
 * and the content's parts.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnatomyObject {

	/// <summary>
	/// Shaders are looked up by name once, when the class is first used; Faded uses
	/// TransparentShader and the highlight overlay uses HighlightShader.
	/// </summary>
	public static Shader BasicShader = Shader.Find("Custom/BasicShader");
	public static Shader NormalShader = Shader.Find("Custom/NormalShader");
	public static Shader TransparentShader = Shader.Find("Custom/TransparentShader");
	public static Shader HighlightShader = Shader.Find("Custom/HighlightShader");
	public static Shader ColorShader = Shader.Find("Custom/ColorShader");
	
	public string anatomyID;
	public string objectID;
	public string name;
	public Type type;
	public string system;
	public string region;
	public Position position;
	public Mode mode;
	public Vector3 boundsCenter;
	public Vector3 boundsExtents;
	public AnatomyObjectGroup group;
	public AnatomyObject parent;
	public AnatomyContent content;
	public Transform transform;
	public List<AnatomyObject> landmarks;
	public MeshFilter meshFilter;
	public MeshRenderer meshRenderer;
	public MeshCollider meshCollider;
	GameObject highlightObject;
	Material originalMaterial;

	public enum Mode {
		Normal, Hidden, Faded, Highlighted
	}

	public enum Position {
		Center, Left, Right
	}

	public enum Type {
		Muscle, Bone, Landmark, Ligament, Organ, Nerve, Artery, Vein
	}

	public AnatomyObject() { }

	/// <summary>
	/// objectID comes from the transform's name and is also the asset name used to load this part's
	/// mesh from the group bundle. meshCollider, group and content are not set here; SetMode,
	/// highlighting and GetName need them assigned first.
	/// </summary>
	public AnatomyObject(Transform t) {
		transform = t;
		objectID = t.name;
		landmarks = new List<AnatomyObject>();
		meshFilter = transform.GetComponent<MeshFilter>();
		meshRenderer = transform.GetComponent<MeshRenderer>();
		if (meshRenderer != null) {
			originalMaterial = meshRenderer.sharedMaterial;
		}
	}

	public void SetMode(Mode mode) {
		SetMode(mode, true);
	}

	/// <summary>
	/// animated only matters when going from Hidden to Normal, or from Normal or Highlighted to
	/// Hidden; in every other case the switch is immediate.
	/// </summary>
	public void SetMode(Mode mode, bool animated) {
		Mode previousMode = this.mode;
		this.mode = mode;
		
		if (mode == Mode.Normal) {
			RemoveHighlight();
			transform.gameObject.SetActive(true);
			// The instance Faded mode made is not used again.
			if (previousMode == Mode.Faded && meshRenderer.sharedMaterial != originalMaterial) GameObject.Destroy(meshRenderer.sharedMaterial);
			meshRenderer.sharedMaterial = originalMaterial;
			meshCollider.enabled = true;
			if (previousMode == Mode.Hidden && animated) FadeIn();

		} else if (mode == Mode.Hidden) {
			RemoveHighlight();
			// From a visible mode the part fades out through FadeAnimation instead of switching
			// off at once; from Faded or Hidden, or when not animated, it is turned off directly.
			if ((previousMode == Mode.Normal || previousMode == Mode.Highlighted) && animated) {
				FadeOut();
			} else {
				transform.gameObject.SetActive(false);
			}
			
		} else if (mode == Mode.Faded) {
			RemoveHighlight();
			transform.gameObject.SetActive(true);
			// Reading .material creates a per-object instance, so only this part turns
			// transparent. Normal mode destroys it when it restores the shared material.
			Material mat = meshRenderer.material;
			// Alpha is set to 0.5 on the instance colour, so a fully opaque colour becomes half
			// transparent; only the alpha changes, not the RGB.
			mat.shader = TransparentShader;
			Color c = mat.color;
			c.a = 0.5f;
			mat.color = c;
			// With the collider off, a faded part no longer takes physics raycast hits.
			meshCollider.enabled = false;

		} else if (mode == Mode.Highlighted) {
			// Highlighted leaves the part's material and collider as they are and adds a separate
			// overlay object on top.
			transform.gameObject.SetActive(true);
			// A fade-out still running would turn the part off again, so a fade-in replaces it.
			if (previousMode == Mode.Hidden && transform.GetComponent<FadeAnimation>() != null) FadeAnimation.FadeObject(transform, false);
			ShowHighlight();
		}
	}

	/// <summary>
	/// Joins names from the outermost parent inward: parent "A" and own name "B" give "A - B". It
	/// then appends the name of each content part whose anatomyID equals a space-separated token of
	/// objectID. For example, objectID "X Y" and a part with anatomyID "Y" named "Z" give "A - B -
	/// Z".
	/// </summary>
	public string GetName() {
		string name = this.name;
		AnatomyObject parent = this.parent;
		
		while (parent != null) {
			name = parent.name + " - " + name;
			parent = parent.parent;
		}

		string[] parts = objectID.Split(new string[] {" "}, System.StringSplitOptions.None);
		foreach (string subpart in parts) {
			foreach (AnatomyObject part in content.Parts) {
				if (part.anatomyID == subpart) {
					name += " - " + part.name;
				}
			}
		}

		return name;
	}

	public string GetFullName() {
		string name = GetName();
		// Only Left and Right add a suffix; Center leaves the name as GetName built it.
		if (position == Position.Left) {
			name += " (Left)";
		} else if (position == Position.Right) {
			name += " (Right)";
		}
		return name;
	}
	
	public bool IsVisible() {
		// Faded counts as not visible, just like Hidden.
		return mode == Mode.Normal || mode == Mode.Highlighted;
	}
	
	public void FadeOut() {
		// FadeOut and FadeIn set mode themselves, so calling them directly keeps mode in step with
		// what is on screen.
		mode = Mode.Hidden;
		FadeAnimation.FadeObject(transform, true, true, false);
	}

	public void FadeIn() {
		transform.gameObject.SetActive(true);
		mode = Mode.Normal;
		FadeAnimation.FadeObject(transform, false);
	}

	void ShowHighlight() {
		// Only one overlay exists at a time; calling this again while it is highlighted does
		// nothing.
		if (highlightObject != null) return;

		//Load the object's mesh
		string bundleName = group.transform.name;
		// The bundle file name is the group's name with "[group]" replaced by "body" and spaces by
		// hyphens. For example, "Upper [group]" becomes "Upper body", then "Upper-body".
		// AnatomyObjectGroup.SetMode uses the same rule.
		bundleName = bundleName.Replace("[group]", "body");
		bundleName = bundleName.Replace(" ", "-");
		var bundle = AssetBundle.LoadFromFile(AppController.assetBundlePath + bundleName);
		Mesh mesh = bundle.LoadAsset(objectID) as Mesh;
		// Unload(false) frees the bundle but keeps the mesh already loaded from it.
		bundle.Unload(false);

		// The overlay is not parented to the part; its position, rotation and scale are copied
		// once, so it does not follow later moves of the part.
		highlightObject = new GameObject();
		highlightObject.layer = 9;
		highlightObject.name = objectID + " highlight";
		highlightObject.transform.position = transform.position;
		highlightObject.transform.rotation = transform.rotation;
		highlightObject.transform.localScale = transform.localScale;

		MeshFilter meshFilter = highlightObject.AddComponent<MeshFilter>();
		meshFilter.sharedMesh = mesh;
		
		MeshRenderer renderer = highlightObject.AddComponent<MeshRenderer>();
		// Reading renderer.material creates a material instance, which RemoveHighlight destroys
		// before destroying the overlay.
		renderer.material.shader = HighlightShader;
		renderer.material.SetFloat("_HighlightPower", 0.6f);
		renderer.material.SetColor("_HighlightColor", GetColorForType(type));
		renderer.material.SetColor("_OutlineColor", GetColorForType(type));
		Highlight script = highlightObject.AddComponent<Highlight>();
		// Arteries, veins and nerves get half the outline multiplier.
		if (type == Type.Artery || type == Type.Vein || type == Type.Nerve) {
			script.outlineMultiplier = 0.5f;
		}
	}

	void RemoveHighlight() {
		if (highlightObject == null) return;

		MeshRenderer renderer = highlightObject.GetComponent<MeshRenderer>();
		// The instance material is destroyed separately because destroying the GameObject does not
		// free it.
		GameObject.Destroy(renderer.material);

		GameObject.Destroy(highlightObject);
		highlightObject = null;
	}

	/// <summary>
	/// Matches exact lower-case type names only; any other text, including capitalised names, falls
	/// back to Muscle.
	/// </summary>
	public static Type GetType(string name) {
		if (name == "muscle") return Type.Muscle;
		if (name == "bone") return Type.Bone;
		if (name == "landmark") return Type.Landmark;
		if (name == "ligament") return Type.Ligament;
		if (name == "organ") return Type.Organ;
		if (name == "nerve") return Type.Nerve;
		if (name == "artery") return Type.Artery;
		if (name == "vein") return Type.Vein;
		return Type.Muscle;
	}

	/// <summary>
	/// Bone, Muscle, Nerve, Artery and Vein each have a colour; Landmark, Ligament and Organ fall
	/// through to white.
	/// </summary>
	public static Color GetColorForType(Type type) {
		if (type == Type.Bone) {
			return new Color(0.1f, 0.5f, 1f, 1f);
		} else if (type == Type.Muscle) {
			return new Color(1f, 0.5f, 0.1f, 1f);
		} else if (type == Type.Nerve) {
			return Color.yellow;
		} else if (type == Type.Artery) {
			return Color.red;
		} else if (type == Type.Vein) {
			return new Color(0.023529412f, 0.99215686f, 0.99215686f, 1);
		}
		return Color.white;
	}
}
