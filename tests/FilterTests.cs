/*
 * Checks how structures are shown, hidden and isolated from the anatomy panel, the system menus,
 * Reset, Undo and the Escape key, mostly on the tablet layout and once on the phone. Each test
 * starts a fresh player, waits out the fades and counts what Shown() reports out of the 44
 * structures shown at start. These counts put 13 bones and 4 ligaments in the skeletal system and
 * 8 structures in the muscular one.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FilterTests : PlayerTest
{
	const string Anatomy = "Canvas/Anatomy Panel";

	[Fact]
	public void AnatomyPanelShowsTheChosenTypesInTheChosenRegions()
	{
		Start(false);
		Run("click Canvas/Tablet Toolbar/Anatomy");
		player.Wait(0.5f);
		// These clicks switch off every type but bone, and the head, trunk and upper-limb regions,
		// so only bones elsewhere remain: the four leg bones asserted below.
		foreach (string type in new[] { "muscle", "ligament", "organ", "nerve", "artery", "vein" }) Run("click " + Anatomy + "/Toggle Type (" + type + ")");
		foreach (string region in new[] { "head", "trunk", "upper limb" }) Run("click " + Anatomy + "/Toggle Region (" + region + ")");
		Run("click " + Anatomy + "/Update");
		player.Wait(4);
		List<string> shown = Shown();
		shown.Sort();
		Assert.Equal(new List<string> { "femur left", "femur right", "tibia left", "tibia right" }, shown);
		Assert.False(Find(Anatomy).activeInHierarchy);
		// Undo reverses the panel's change and brings back all 44 structures.
		Run("click Canvas/Tablet Toolbar/Undo");
		player.Wait(4);
		Assert.Equal(44, Shown().Count);
	}

	[Fact]
	public void AnatomyPanelWithoutATypeAlertsAndChangesNothing()
	{
		Start(false);
		Run("click Canvas/Tablet Toolbar/Anatomy");
		player.Wait(0.5f);
		foreach (string type in new[] { "bone", "muscle", "ligament", "organ", "nerve", "artery", "vein" }) Run("click " + Anatomy + "/Toggle Type (" + type + ")");
		Run("click " + Anatomy + "/Update");
		player.Wait(1);
		// With every type switched off, Update raises an alert over a modal background instead of
		// changing what is shown.
		Assert.Equal("\nSelect at least one system and region.\n", TextAt("Canvas/Alert(Clone)/Text"));
		Assert.True(Find("Canvas/Modal Background").activeInHierarchy);
		Run("click Canvas/Alert(Clone)/OK");
		Assert.Null(Find("Canvas/Alert(Clone)"));
		Assert.False(Find("Canvas/Modal Background").activeInHierarchy);
		Assert.Equal(44, Shown().Count);
	}

	[Fact]
	public void SystemMenuShowsHidesAndIsolatesBySystemAndType()
	{
		Start(false);
		Run("click Canvas/Tablet System Toolbar/circulatory");
		string menu = Run("show Canvas/System Menu (circulatory)");
		foreach (string row in new[] { "Circulatory System", "Arteries", "Veins", "Heart" }) Assert.Contains("\"" + row + "\"", menu);

		Run("click Canvas/System Menu (circulatory)/Row (artery)/Isolate");
		player.Wait(4);
		// Isolating arteries leaves 4 structures and names the system in the subtitle.
		Assert.Equal(4, Shown().Count);
		Assert.Equal("Circulatory System", TextAt("Canvas/Subtitle"));

		Run("click Canvas/Tablet System Toolbar/skeletal");
		Run("click Canvas/System Menu (skeletal)/Row (bone)/Show");
		player.Wait(4);
		// Show adds to what is already shown: the 4 arteries plus 13 bones give 17, and the
		// subtitle goes away.
		Assert.Equal(17, Shown().Count);
		Assert.False(Find("Canvas/Subtitle").activeInHierarchy);

		Run("click Canvas/Tablet System Toolbar/skeletal");
		Run("click Canvas/System Menu (skeletal)/Row (bone)/Hide");
		player.Wait(4);
		Assert.Equal(4, Shown().Count);

		Run("click Canvas/Tablet System Toolbar/nervous");
		Assert.Contains("\"Brain\"", Run("show Canvas/System Menu (nervous)"));
		// A tap away from the open menu closes it.
		player.Tap(new Vector2(1500, 300));
		Assert.Null(Find("Canvas/System Menu (nervous)"));
	}

	[Fact]
	public void SystemMenuRowsAreStackedWhereATapReachesEach()
	{
		Start(false);
		Run("click Canvas/Tablet System Toolbar/skeletal");
		const string Menu = "Canvas/System Menu (skeletal)";
		// Real taps at each button's screen centre, rather than clicks, prove that each row sits
		// where a tap can reach it.
		player.Tap(Player.ScreenCenter(Find(Menu + "/Row (bone)/Isolate")));
		player.Wait(4);
		player.Tap(Player.ScreenCenter(Find(Menu + "/Row (ligament)/Show")));
		player.Wait(4);
		// 13 isolated bones plus 4 ligaments shown give 17.
		Assert.Equal(17, Shown().Count);
		Assert.True(Player.Shown(Object("patellar_ligament left")));
	}

	[Fact]
	public void ResetBringsEverythingBack()
	{
		Start(false);
		Run("click Canvas/Tablet System Toolbar/muscular");
		Run("click Canvas/System Menu (muscular)/Row (all)/Isolate");
		player.Wait(4);
		Assert.Equal(8, Shown().Count);
		Run("click Canvas/Tablet Toolbar/Reset");
		player.Wait(4);
		Assert.Equal(44, Shown().Count);
		Assert.False(Find("Canvas/Subtitle").activeInHierarchy);
		// Reset also returns the camera to its start pose.
		Near(new Vector3(0, 6, 5.6f), Camera.main.transform.position);
	}

	[Fact]
	public void UndoByButtonAndBackKeyRestoresTheStructuresAndThePose()
	{
		Start(false);
		Vector3 start = Camera.main.transform.position;
		Run("click Canvas/Debug/hide muscular");
		player.Wait(3);
		Run("click Canvas/Tablet System Toolbar/skeletal");
		Run("click Canvas/System Menu (skeletal)/Row (bone)/Isolate");
		player.Wait(4);
		// Muscular was hidden first, leaving 44 minus 8 = 36 shown; isolating bones leaves 13, and
		// the Undo below returns to 36, not 44.
		Assert.Equal(13, Shown().Count);
		Run("click Canvas/Tablet Toolbar/Undo");
		player.Wait(4);
		Assert.Equal(36, Shown().Count);
		Run("click Canvas/Debug/show muscular");
		player.Wait(3);
		Assert.Equal(44, Shown().Count);

		AnatomyController.controller.IsolateObject(Object("heart"));
		player.Wait(4);
		Assert.Single(Shown());
		// Escape acts as Undo, restoring the structures and the camera pose.
		Run("key Escape");
		player.Wait(4);
		Assert.Equal(44, Shown().Count);
		Near(start, Camera.main.transform.position);
	}

	[Fact]
	public void RequestsDuringAFadeAreDropped()
	{
		Start(false);
		Run("click Canvas/Debug/hide skeletal");
		Run("click Canvas/Debug/hide muscular");
		player.Wait(4);
		// The muscular hide came while the skeletal fade was running and was dropped: 44 minus 13
		// bones and 4 ligaments leaves 27, with the 8 muscles still shown.
		Assert.Equal(27, Shown().Count);
		Assert.Contains("skull", AnatomyController.controller.objectList.FindAll(o => o.mode == AnatomyObject.Mode.Hidden).ConvertAll(o => o.objectID));
	}

	[Fact]
	public void HidingFadesWholeGroupsMusclesFirstAndBonesLast()
	{
		Start(false);
		AnatomyController.controller.SetObjectsVisible(new List<AnatomyObject>());
		player.Wait(0.2f);
		Assert.NotNull(Object("biceps_brachii left").group.meshRenderer.GetComponent<FadeAnimation>());
		// After 0.2 s the muscle group is fading, while the skull's group has not started and is
		// still combined.
		Assert.Null(Object("skull").group.meshRenderer.GetComponent<FadeAnimation>());
		Assert.Equal(AnatomyObjectGroup.Mode.Combined, Object("skull").group.mode);
		player.Wait(5);
		Assert.Empty(Shown());
		Assert.All(AnatomyController.controller.groupList, g => Assert.Equal(AnatomyObjectGroup.Mode.Hidden, g.mode));
	}

	[Fact]
	public void PhoneSystemToolbarSlidesInAndOut()
	{
		Start(true);
		RectTransform bottom = (RectTransform)Find("Canvas/Phone Bottom Toolbar").transform;
		Run("click Canvas/Phone Bottom Toolbar/Systems");
		player.Wait(1);
		// The bottom toolbar slides down to -50 while the system toolbar slides in to 0.
		Assert.Equal(-50, bottom.anchoredPosition.y);
		RectTransform systems = (RectTransform)Find("Canvas/Phone System Toolbar").transform;
		Assert.True(systems.gameObject.activeInHierarchy);
		Assert.Equal(0, systems.anchoredPosition.y);
		Run("click Canvas/Phone System Toolbar/skeletal");
		// The menu exists straight after the click, before any wait.
		Assert.NotNull(Find("Canvas/System Menu (skeletal)"));
		player.Wait(0.5f);
		Run("click Canvas/Phone System Toolbar/Close");
		player.Wait(1);
		Assert.False(systems.gameObject.activeInHierarchy);
		Assert.Equal(0, bottom.anchoredPosition.y);
	}
}
