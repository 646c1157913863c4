/*
 * Checks MeshCombine, which merges the meshes of a parent's children into one mesh on the parent
 * and disables the child renderers. Two debug controls are also checked. MeshCombineTests calls
 * Combine by hand and checks vertex counts and bounds. ComponentTests builds cube groups through
 * Cubes with each option of the component set, then checks what happens on start, after a frame
 * delay, or when combining is driven from an outer object. The remaining tests step through the
 * structure list with the debug buttons and drive an AnatomyLabel_old built by hand.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MeshCombineTests : PlayerTest
{
	[Fact]
	public void CombineMergesChildMeshesWhereTheyStand()
	{
		Start(false, false);
		GameObject parent = new GameObject("Combined");
		parent.transform.position = new Vector3(1, 0, 0);
		Material material = new Material(Shader.Find("Custom/NormalShader"));
		MeshRenderer[] renderers = new MeshRenderer[2];
		for (int i = 0; i < 2; i++) {
			GameObject child = new GameObject("Cube " + i);
			child.transform.SetParent(parent.transform, false);
			// Cube 0 sits at local (0, 2, 0) at scale 1 and cube 1 at (3, 2, 0) at scale 2.
			child.transform.localPosition = new Vector3(i * 3, 2, 0);
			child.transform.localScale = Vector3.one * (i + 1);
			child.AddComponent<MeshFilter>().sharedMesh = AssetBundle.LoadFromFile("cubes").LoadAsset("cube") as Mesh;
			renderers[i] = child.AddComponent<MeshRenderer>();
			renderers[i].sharedMaterial = material;
		}

		GameObject emptySlot = new GameObject("Empty slot");
		emptySlot.transform.SetParent(parent.transform, false);
		emptySlot.AddComponent<MeshFilter>().sharedMesh = renderers[0].GetComponent<MeshFilter>().sharedMesh;
		// This child has a mesh but a null material, and the counts below show it adds nothing.
		emptySlot.AddComponent<MeshRenderer>().sharedMaterial = null;

		MeshCombine combine = parent.AddComponent<MeshCombine>();
		combine.castShadow = true;
		combine.Combine();

		Mesh mesh = parent.GetComponent<MeshFilter>().sharedMesh;
		// Two cubes give 48 vertices and 72 triangle indices, 24 and 36 each, so the empty slot is
		// left out.
		Assert.Equal(48, mesh.vertices.Length);
		Assert.Equal(72, mesh.triangles.Length);
		// Bounds are in the parent's local space, since its x offset of 1 does not appear. Cube 0
		// spans x -0.5 to 0.5 and y 1.5 to 2.5; cube 1 spans x 2 to 4, y 1 to 3 and z -1 to 1.
		// Together they give min (-0.5, 1, -1) and max (4, 3, 1).
		Assert.Equal(new Vector3(-0.5f, 1, -1), mesh.bounds.min);
		Assert.Equal(new Vector3(4, 3, 1), mesh.bounds.max);
		// The child renderers are turned off and the parent renderer takes over, casting shadows
		// as castShadow asks.
		Assert.False(renderers[0].enabled || renderers[1].enabled);
		Assert.True(parent.GetComponent<MeshRenderer>().enabled);
		Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.On, parent.GetComponent<MeshRenderer>().shadowCastingMode);
	}
}

public class ComponentTests : PlayerTest
{
	/// <summary>
	/// Builds three cubes under an inactive parent and adds MeshCombine with the given options. The
	/// parent is activated only after that, so the component starts with the options already set.
	/// </summary>
	static GameObject Cubes(bool combineOnStart, int frameToWait, bool destroy, bool collider)
	{
		GameObject parent = new GameObject("Cubes");
		parent.SetActive(false);
		Material[] materials = { new Material(Shader.Find("A")), new Material(Shader.Find("B")) };
		for (int i = 0; i < 3; i++) {
			GameObject child = new GameObject("Cube " + i);
			child.transform.SetParent(parent.transform, false);
			child.AddComponent<MeshFilter>().sharedMesh = AssetBundle.LoadFromFile("cubes").LoadAsset("cube") as Mesh;
			// i % 2 gives materials A, B, A, so the combined mesh has two sub meshes, and sub mesh
			// 1 holds one cube.
			child.AddComponent<MeshRenderer>().sharedMaterial = materials[i % 2];
		}
		MeshCombine combine = parent.AddComponent<MeshCombine>();
		combine.combineOnStart = combineOnStart;
		combine.frameToWait = frameToWait;
		combine.destroyAfterOptimized = destroy;
		combine.addMeshCollider = collider;
		parent.SetActive(true);
		return parent;
	}

	[Fact]
	public void MeshCombineOnStartMakesOneSubMeshPerMaterial()
	{
		Start(false, false);
		GameObject now = Cubes(true, 0, true, true), later = Cubes(true, 2, false, false), idle = Cubes(false, 0, false, false);
		player.Frame();
		// With no wait the group combines within the first frame, giving two sub meshes and a
		// collider, and its children are destroyed.
		Assert.Equal(2, now.GetComponent<MeshFilter>().sharedMesh.subMeshCount);
		Assert.Equal(2, now.GetComponent<MeshRenderer>().sharedMaterials.Length);
		Assert.NotNull(now.GetComponent<MeshCollider>());
		Assert.Equal(0, now.transform.childCount);
		// frameToWait 2 delays the merge: after one frame there is still no filter, and after two
		// more the second sub mesh holds one cube's 36 indices.
		Assert.Null(later.GetComponent<MeshFilter>());
		player.Frame();
		player.Frame();
		Assert.Equal(36, later.GetComponent<MeshFilter>().sharedMesh.GetTriangles(1).Length);
		// Only the parent's renderer stays enabled; every child renderer is disabled.
		Assert.All(later.GetComponentsInChildren<MeshRenderer>(), r => Assert.Equal(r.gameObject == later, r.enabled));
		// combineOnStart false leaves the group uncombined.
		Assert.Null(idle.GetComponent<MeshFilter>());

		GameObject outer = new GameObject("Outer");
		MeshCombine all = outer.AddComponent<MeshCombine>();
		GameObject inner = Cubes(false, 0, false, false);
		inner.transform.SetParent(outer.transform, false);
		// Combining from the outer object reaches the nested group even though that group does not
		// combine on start, and then disables the outer component.
		all.CallCombineOnAllChilds();
		Assert.NotNull(inner.GetComponent<MeshFilter>());
		Assert.False(all.enabled);
	}

	[Fact]
	public void DebugSteppersWalkTheStructuresWithWrapAround()
	{
		Start(false);
		Vector3 pose = Camera.main.transform.position;
		// Next from the start selects index 0, and the camera then moves to it.
		Run("click Canvas/Debug/TEST_NextObject");
		Assert.Equal("0: skull", TextAt("Canvas/Debug/TEST_Label"));
		Assert.Equal("skull", AnatomyController.controller.selectedObject.objectID);
		player.Wait(3);
		Assert.NotEqual(pose, Camera.main.transform.position);
		Run("click Canvas/Debug/TEST_NextObject");
		Assert.Equal("1: sternum", TextAt("Canvas/Debug/TEST_Label"));
		Run("click Canvas/Debug/TEST_PreviousObject");
		// Previous from 1 goes to 0 and then wraps to 43, the last of 44 entries.
		Run("click Canvas/Debug/TEST_PreviousObject");
		Assert.Equal("43: lung right", TextAt("Canvas/Debug/TEST_Label"));

		player.Wait(3);
		// Next connected from index 43 wraps to 0, selects the skull, opens its info and shows it
		// with two other structures.
		Run("click Canvas/Debug/TEST_NextConnectedObjects");
		Assert.Equal("0: skull", TextAt("Canvas/Debug/TEST_Label"));
		player.Wait(3);
		Assert.Equal("Skull", TextAt("Canvas/Tablet Info Panel/Title"));
		Assert.Equal(new System.Collections.Generic.List<string> { "skull", "trapezius upper", "trapezius lower" }, Shown());
	}

	[Fact]
	public void OldLabelFollowsItsPointAndActsThroughItsButtons()
	{
		Start(false);
		RectTransform root = new GameObject("Old Label").AddComponent<RectTransform>();
		// The label root is built inactive with a Line child and a Label body, and activated only
		// after its target and button are set.
		root.gameObject.SetActive(false);
		root.SetParent(GameObject.Find("Canvas").transform, false);
		root.anchorMin = root.anchorMax = Vector2.zero;
		new GameObject("Line").AddComponent<RectTransform>().SetParent(root, false);
		RectTransform body = new GameObject("Label").AddComponent<RectTransform>();
		body.SetParent(root, false);
		AnatomyLabel_old label = root.gameObject.AddComponent<AnatomyLabel_old>();
		label.targetObject = Object("heart");
		label.targetPoint = Object("heart").meshCollider.bounds.center;
		label.controlButton = new GameObject("Control").AddComponent<Button>();
		root.gameObject.SetActive(true);
		player.Frame();

		// The expected position is half the target's screen point, raised 100 units while the
		// label points Top.
		Vector3 screen = Camera.main.WorldToScreenPoint(label.targetPoint) / 2;
		Assert.Equal(AnatomyLabel_old.Direction.Top, label.direction);
		Assert.Equal(new Vector2(screen.x, screen.y + 100), root.anchoredPosition);
		// Moving the target near the left edge turns the label Right, and near the top turns it
		// Bottom.
		label.targetPoint = Camera.main.ScreenToWorldPoint(new Vector3(20, 700, 3));
		player.Frame();
		Assert.Equal(AnatomyLabel_old.Direction.Right, label.direction);
		label.targetPoint = Camera.main.ScreenToWorldPoint(new Vector3(1000, 1500, 3));
		player.Frame();
		Assert.Equal(AnatomyLabel_old.Direction.Bottom, label.direction);

		// Each toggle animates the body height: 30 after the first and back to 60 after the
		// second, each checked after half a second.
		label.ToggleControlsVisible();
		player.Wait(0.5f);
		Assert.Equal(30, body.sizeDelta.y, 1);
		label.ToggleControlsVisible();
		player.Wait(0.5f);
		Assert.Equal(60, body.sizeDelta.y, 1);

		// Isolating through the label leaves only the heart shown and opens its info.
		label.IsolateObject();
		player.Wait(4);
		Assert.Equal(new System.Collections.Generic.List<string> { "heart" }, Shown());
		Assert.Equal("Heart", TextAt("Canvas/Tablet Info Panel/Title"));
	}
}
