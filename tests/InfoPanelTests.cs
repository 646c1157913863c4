/*
 * Drives the info panel through the test player. Each test starts the viewer, often selects a
 * structure, and toggles the panel with the toolbar Info button. It then reads titles, tabs,
 * buttons, shown structures and the camera. Select and OpenInfo wrap the two common steps, and
 * each waits a fixed span of player time before the next check. Tests use the tablet panel path,
 * except the phone test, which starts with Start(true) and builds its own path.
 * CanvasController.controller.contentPanel is the same panel the Info button toggles, so tests can
 * also drive it in code.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InfoPanelTests : PlayerTest
{
	/// <summary>
	/// Path of the tablet panel; the phone test builds its own path because the phone layout uses a
	/// different object.
	/// </summary>
	const string Panel = "Canvas/Tablet Info Panel";

	/// <summary>
	/// Selects in code rather than by tapping, so the test does not depend on where the structure
	/// lies on screen; the half second wait comes before the panel is read.
	/// </summary>
	void Select(string objectID)
	{
		AnatomyController.controller.SelectObject(Object(objectID));
		player.Wait(0.5f);
	}

	/// <summary>
	/// The same Info button opens and closes the panel, so a second call toggles it shut, as the
	/// first test does.
	/// </summary>
	void OpenInfo(bool phone = false)
	{
		Run(phone ? "click Canvas/Phone Top Toolbar/Info" : "click Canvas/Tablet Toolbar/Info");
		player.Wait(1);
	}

	[Fact]
	public void OpensWithTheWelcomeTextAndClosesAgain()
	{
		Start(false);
		OpenInfo();
		ContentPanel panel = CanvasController.controller.contentPanel;
		Assert.True(panel.IsVisible());
		Assert.Equal("Welcome", TextAt(Panel + "/Title"));
		// Passes only when the Hide button is inactive; no structure has been selected in this
		// test.
		Assert.Null(Find(Panel + "/Button Panel/Hide").activeInHierarchy ? Find(Panel + "/Button Panel/Hide") : null);
		// With the panel open the camera viewport keeps (1024 - 352) / 1024, about 0.656, of the
		// screen width, compared to three decimals; it returns to 1 once the panel closes.
		Assert.Equal((1024 - 352f) / 1024, Camera.main.rect.width, 3);
		// Alpha is scaled to 0–255, so 255 means the tablet toolbar is fully opaque.
		Assert.Equal(255, Find("Canvas/Tablet Toolbar").GetComponent<Image>().color.a * 255, 1);
		OpenInfo();
		Assert.False(panel.IsVisible());
		// Closing deactivates the panel object itself, not only its visible state.
		Assert.False(panel.gameObject.activeSelf);
		Assert.Equal(1, Camera.main.rect.width);
	}

	[Fact]
	public void TabletShowsTheSelectionWithATabPerSection()
	{
		Start(false);
		Select("biceps_brachii left");
		OpenInfo();
		Assert.Equal("Biceps Brachii (Left)", TextAt(Panel + "/Title"));
		// The show command returns a text dump of the tab panel in which tab labels appear quoted.
		string tabs = Run("show " + Panel + "/Tab Panel");
		Assert.Contains("\"Overview\"", tabs);
		Assert.Contains("\"Nerve Supply\"", tabs);
		Assert.Equal("Hide", TextAt(Panel + "/Button Panel/Hide/Text"));
		Assert.True(Find(Panel + "/Button Panel/Connected").activeInHierarchy);
		// Landmarks is offered for the femur in a later test but not for this muscle, so the
		// button set depends on the selected structure.
		Assert.False(Find(Panel + "/Button Panel/Landmarks").activeInHierarchy);

		Run("click " + Panel + "/Tab Panel/Nerve Supply");
		// The nerve supply text begins with a newline, so the expected prefix includes it.
		Assert.StartsWith("\nSupplied by the", TextAt(Panel + "/Text Panel/Scroll View/Content/Text"));
	}

	[Fact]
	public void PhoneShowsTextAndOptionsTabs()
	{
		Start(true);
		Select("femur left");
		OpenInfo(true);
		const string phonePanel = "Canvas/Phone Info Panel";
		Assert.Equal("Femur (Left)", TextAt(phonePanel + "/Title"));
		Assert.Contains("<b>Clinical</b>", TextAt(phonePanel + "/Text Panel/Scroll View/Content/Text"));
		// On the phone the buttons stay hidden until the Options tab replaces the text panel with
		// them.
		Assert.False(Find(phonePanel + "/Button Panel").activeInHierarchy);
		Run("click " + phonePanel + "/Tab Panel/Options");
		Assert.False(Find(phonePanel + "/Text Panel").activeInHierarchy);
		Assert.True(Find(phonePanel + "/Button Panel/Landmarks").activeInHierarchy);
		Assert.True(Find(phonePanel + "/Button Panel/Connected").activeInHierarchy);
	}

	[Fact]
	public void HideButtonTogglesBetweenHideAndShow()
	{
		Start(false);
		Select("biceps_brachii left");
		OpenInfo();
		Run("click " + Panel + "/Button Panel/Hide");
		player.Wait(1);
		Assert.Equal("Show", TextAt(Panel + "/Button Panel/Hide/Text"));
		// Hiding takes the structure out of the shown list and leaves its group in Split mode.
		Assert.DoesNotContain("biceps_brachii left", Shown());
		Assert.Equal(AnatomyObjectGroup.Mode.Split, Object("biceps_brachii left").group.mode);
		Run("click " + Panel + "/Button Panel/Hide");
		player.Wait(1);
		Assert.Equal("Hide", TextAt(Panel + "/Button Panel/Hide/Text"));
		Assert.Contains("biceps_brachii left", Shown());

		// Shown again while it still fades out, it stays shown with its own material.
		Run("click " + Panel + "/Button Panel/Hide");
		// The second click lands before the one second fade ends; the material check then proves
		// the left biceps ends up with the same shared material as the untouched right one.
		Run("click " + Panel + "/Button Panel/Hide");
		player.Wait(1);
		Assert.Contains("biceps_brachii left", Shown());
		Assert.Same(Object("biceps_brachii right").meshRenderer.sharedMaterial, Object("biceps_brachii left").meshRenderer.sharedMaterial);
	}

	[Fact]
	public void IsolateLeavesOnlyTheStructureAndFliesToIt()
	{
		Start(false);
		Select("biceps_brachii left");
		OpenInfo();
		// Kept to prove that Isolate moves the camera.
		Vector3 before = Camera.main.transform.position;
		Run("click " + Panel + "/Button Panel/Isolate");
		player.Wait(4);
		// After four seconds only the selected structure remains shown, and the panel still
		// describes it.
		Assert.Equal(new List<string> { "biceps_brachii left" }, Shown());
		Assert.NotEqual(before, Camera.main.transform.position);
		Assert.Equal("Biceps Brachii (Left)", TextAt(Panel + "/Title"));
	}

	[Fact]
	public void LandmarksIsolateTheBoneAndLabelItsLandmarks()
	{
		Start(false);
		Select("femur left");
		OpenInfo();
		Run("click " + Panel + "/Button Panel/Landmarks");
		player.Wait(4);
		Assert.Equal(new List<string> { "femur left" }, Shown());
		// Landmark labels are created under Canvas/Landmarks and named by the landmark's object
		// id.
		GameObject label = Find("Canvas/Landmarks/greater_trochanter left");
		Assert.Equal("Greater Trochanter", label.GetComponent<Text>().text);
		LineRenderer line = label.GetComponent<LineRenderer>();
		// The label's line runs 0.1 units between its two ends, compared to three decimals.
		Assert.Equal(0.1f, Vector3.Distance(line.GetPosition(0), line.GetPosition(1)), 3);
	}

	[Fact]
	public void LandmarkLabelsSortByDistanceAndHideBehindStructures()
	{
		Start(false);
		// Landmarks are shown directly, without selecting a bone first.
		CanvasController.controller.ShowLandmark(Object("greater_trochanter right"));
		CanvasController.controller.ShowLandmark(Object("tibial_tuberosity left"));
		player.Frame();
		Transform landmarks = Find("Canvas/Landmarks").transform;
		// The drag changes which label sits at child index 1, so the child order follows the view.
		Assert.Equal("tibial_tuberosity left", landmarks.GetChild(1).name);
		Run("drag 1300 700 1400 700");
		Assert.Equal("greater_trochanter right", landmarks.GetChild(1).name);

		Text tuberosity = Find("Canvas/Landmarks/tibial_tuberosity left").GetComponent<Text>();
		// The camera is placed at z 4 facing back along z and then at z -4 facing forward; the
		// label is enabled from the first spot and disabled from the second.
		CameraController.controller.SetPosition(new Vector3(-0.35f, 2, 4), new Vector3(0, 180, 0));
		player.Frame();
		Assert.True(tuberosity.enabled);
		CameraController.controller.SetPosition(new Vector3(-0.35f, 2, -4), Vector3.zero);
		player.Frame();
		Assert.False(tuberosity.enabled);
	}

	[Fact]
	public void ConnectedShowsTheStructuresItIsJoinedToOnItsSide()
	{
		Start(false);
		Select("biceps_brachii left");
		OpenInfo();
		Run("click " + Panel + "/Button Panel/Connected");
		player.Wait(3);
		List<string> shown = Shown();
		shown.Sort();
		// Sorted because the order of the shown list is not part of the check.
		Assert.Equal(new List<string> { "biceps_brachii left", "brachial_artery left", "cephalic_vein left", "musculocutaneous_nerve left", "radius left", "scapula left" }, shown);

		Select("femur left");
		// The panel is told to show the femur directly, so the Connected button acts on it and not
		// on the biceps.
		CanvasController.controller.contentPanel.ShowInfoForObject(Object("femur left"));
		Run("click " + Panel + "/Button Panel/Connected");
		player.Wait(3);
		shown = Shown();
		shown.Sort();
		// Only left side structures appear, matching the side of the selected bone.
		Assert.Equal(new List<string> { "femur left", "gluteus_medius left", "quadriceps left" }, shown);
		Run("click Canvas/Tablet Toolbar/Undo");
		player.Wait(3);
		// Selecting the hidden femur showed it highlighted, so the state before its Connected held seven.
		Assert.Equal(7, Shown().Count);
	}

	[Fact]
	public void HyperlinksOpenAPopupOrAnAddress()
	{
		Start(false);
		Select("quadriceps left");
		OpenInfo();
		const string text = Panel + "/Text Panel/Scroll View/Content/Text";
		// Each hyperlink is an object inside the text named by its link target; one of its
		// children is tapped to hit the link on screen.
		player.Tap(Player.ScreenCenter(Find(text + "/tibial_tuberosity").transform.GetChild(1).gameObject));
		Assert.Contains("Title: \"Tibia - Tibial Tuberosity (Left)\"", Run("show Canvas/PopupMenu(Clone)"));
		Vector3[] corners = new Vector3[4];
		((RectTransform)Find("Canvas/PopupMenu(Clone)").transform).GetWorldCorners(corners);
		// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 1 is the
		// popup's top edge, which must stay on screen.
		Assert.InRange(corners[1].y, 0, Screen.height);
		Run("click Canvas/PopupMenu(Clone)/See Landmark");
		Assert.Equal(AnatomyObject.Mode.Highlighted, Object("tibia left").mode);
		Assert.Equal("Tibia - Tibial Tuberosity (Left)", CanvasController.controller.GetLabels()[0].title.text);

		player.Tap(Player.ScreenCenter(Find(text + "/patellar_ligament").transform.GetChild(0).gameObject));
		Assert.Contains("See Object", Run("show Canvas/PopupMenu(Clone)"));
		Run("click Canvas/PopupMenu(Clone)/Show Info");
		player.Wait(1);
		Assert.Equal("Patellar Ligament (Left)", TextAt(Panel + "/Title"));

		CanvasController.controller.contentPanel.ShowInfoForObject(Object("skull"));
		Run("click " + Panel + "/Tab Panel/Clinical");
		player.Wait(1);
		GameObject web = null;
		// The web link is found by its child name, which equals the link target.
		foreach (Transform link in Find(text).transform) if (link.name == "http://example.org/skull") web = link.GetChild(0).gameObject;
		Assert.Contains("OpenURL: http://example.org/skull", Output(() => player.Tap(Player.ScreenCenter(web))));

		// Calling the handler directly with this id opens no popup.
		CanvasController.controller.contentPanel.textArea.hyperlinkSelected("appendix");
		Assert.Null(Find("Canvas/PopupMenu(Clone)"));
	}

	[Fact]
	public void RightwardSwipeInTheTabletPanelClosesIt()
	{
		Start(false);
		OpenInfo();
		Vector2 inPanel = Player.ScreenCenter(Find(Panel));
		// Drags 400 units right and 20 along y, starting at the panel centre.
		player.Drag(inPanel, inPanel + new Vector2(400, 20));
		player.Wait(1);
		Assert.False(CanvasController.controller.contentPanel.IsVisible());
	}
}
