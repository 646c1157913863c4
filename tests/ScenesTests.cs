/*
 * Opens the Scenes panel, applies preset and saved scenes, and checks which structures are shown,
 * where the camera faces, and what is written to user_content.dat. SaveScene drives the name
 * dialog. Saved scenes are checked again after a fresh Start to prove they persist. Clear, and an
 * empty or cancelled save, must leave the list and the file without the scene.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ScenesTests : PlayerTest
{
	const string Panel = "Canvas/Scenes Panel";
	const string List = Panel + "/Table/Scroll View/Content";

	void OpenScenes()
	{
		Run("click Canvas/Tablet Toolbar/Scenes");
		player.Wait(0.5f);
	}

	[Fact]
	public void PresetScenesAreListedByTypeAndShowOnlyTheirStructures()
	{
		Start(false);
		OpenScenes();
		string list = Run("show " + List);
		Assert.Contains("\"Joints\"", list);
		// Splitting on the name and subtracting one counts its appearances in the dump, expected
		// twice.
		Assert.Equal(2, list.Split("Knee Joint Ligaments").Length - 1);

		Run("click " + List + "/Knee Joint Ligaments");
		player.Wait(4);
		List<string> shown = Shown();
		shown.Sort();
		Assert.Equal(new List<string> { "collateral_ligament left", "collateral_ligament right", "femur left", "femur right",
			"patellar_ligament left", "patellar_ligament right", "tibia left", "tibia right" }, shown);
		Assert.Equal("Knee Joint Ligaments", TextAt("Canvas/Subtitle"));
		Assert.Equal("Knee Joint Ligaments", TextAt("Canvas/Tablet Info Panel/Title"));
		// The camera ends on negative z looking along +z; the next scene turns it to face -z.
		Assert.True(Camera.main.transform.position.z < 0);
		Near(Vector3.forward, Camera.main.transform.forward);

		OpenScenes();
		Run("click " + List + "/Upper Limb Bones");
		player.Wait(4);
		Assert.Equal(6, Shown().Count);
		Near(Vector3.back, Camera.main.transform.forward);
		// Undo returns to the knee scene's eight structures.
		Run("click Canvas/Tablet Toolbar/Undo");
		player.Wait(4);
		Assert.Equal(8, Shown().Count);
	}

	[Fact]
	public void PhoneAppliesTheSceneAfterThePanelCloses()
	{
		Start(true);
		Run("click Canvas/Phone Top Toolbar/Scenes");
		player.Wait(0.5f);
		Run("click " + List + "/Back Muscles");
		// On the phone the scene is not applied at the click: all 44 structures stay shown until
		// the panel closes.
		Assert.Equal(44, Shown().Count);
		player.Wait(4);
		Assert.Equal(7, Shown().Count);
		Assert.False(Find(Panel).activeInHierarchy);
	}

	void SaveScene(string name)
	{
		Run("click " + Panel + "/Save");
		Assert.Equal("Scene Name", TextAt("Canvas/InputDialog(Clone)/Panel/Title"));
		Run("type Canvas/InputDialog(Clone)/Panel/InputField " + name);
		// The dialog is raised to y 200 while typing.
		Assert.Equal(200, ((RectTransform)Find("Canvas/InputDialog(Clone)/Panel").transform).anchoredPosition.y);
		Run("done");
		Run("click Canvas/InputDialog(Clone)/Panel/OK");
	}

	[Fact]
	public void SavedScenesAreListedKeptAcrossStartsAndCleared()
	{
		Start(false);
		// Hiding the muscular system leaves 36 structures, which the saved scene records along
		// with the camera position.
		Run("click Canvas/Debug/hide muscular");
		player.Wait(3);
		Vector3 pose = Camera.main.transform.position;
		OpenScenes();
		SaveScene("My bone view");
		Assert.Null(Find("Canvas/InputDialog(Clone)"));
		Assert.Contains("\"My bone view\"", Run("show " + List));
		Assert.Contains("\"My bone view\"", File.ReadAllText(Path.Combine(dataPath, "user_content.dat")));

		// Starting again reloads the saved content, so the scene checked below comes from the
		// file.
		Start(false);
		global::Scene saved = Assert.Single(UserContentController.Scenes);
		Assert.Equal(36, saved.objects.Count);
		Near(pose, saved.cameraPosition);
		OpenScenes();
		Run("click " + List + "/My bone view");
		player.Wait(4);
		Assert.Equal(36, Shown().Count);

		OpenScenes();
		Run("click " + Panel + "/Clear");
		Assert.DoesNotContain("My bone view", Run("show " + List));
		Assert.Empty(UserContentController.Scenes);
		Assert.DoesNotContain("My bone view", File.ReadAllText(Path.Combine(dataPath, "user_content.dat")));
	}

	[Fact]
	public void AnEmptyNameOrCancelStoresNothing()
	{
		Start(false);
		OpenScenes();
		Run("click " + Panel + "/Save");
		Run("click Canvas/InputDialog(Clone)/Panel/OK");
		Run("click " + Panel + "/Save");
		Run("type Canvas/InputDialog(Clone)/Panel/InputField Muscle view");
		Run("click Canvas/InputDialog(Clone)/Panel/Cancel");
		Assert.Null(Find("Canvas/InputDialog(Clone)"));
		Assert.Empty(UserContentController.Scenes);
		// Neither attempt wrote the file at all.
		Assert.False(File.Exists(Path.Combine(dataPath, "user_content.dat")));
	}
}
