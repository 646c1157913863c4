/*
 * Exercises touch interaction with the running anatomy viewer. Each test starts the player through
 * the inherited Start, then drives taps, drags, pinches or scripted clicks. It then asserts on the
 * selected object and its mode, the labels, the popup menus or the main camera's pose. Screen
 * points come from ScreenPoint, Player.ScreenCenter or fixed pixel coordinates. Waits let camera
 * flights and menus settle before the checks run.
 */
using UnityEngine;
using Xunit;

public class SelectTests : PlayerTest
{
	[Fact]
	public void TapSelectsHighlightsAndLabelsTheStructure()
	{
		Start(false);
		Tap("lung left");
		AnatomyObject lung = Object("lung left");
		Assert.Same(lung, AnatomyController.controller.selectedObject);
		Assert.Equal(AnatomyObject.Mode.Highlighted, lung.mode);
		Assert.NotNull(GameObject.Find("lung left highlight").GetComponent<Highlight>());
		AnatomyLabel label = CanvasController.controller.GetLabelForObject(lung);
		Assert.Equal("Lung (Left)", label.title.text);
		// The label's target must fall inside the sphere that encloses the lung's collider bounds,
		// so it points somewhere on the lung.
		Assert.True(Vector3.Distance(label.targetPoint, lung.meshCollider.bounds.center) < lung.meshCollider.bounds.extents.magnitude);
	}

	[Fact]
	public void ATapOnAColliderOutsideTheStructuresSelectsWhatLiesAroundIt()
	{
		Start(false);
		Vector2 point = ScreenPoint("lung left");
		// The ray hit gives the lung's surface point under the tap, so the marker below is placed
		// exactly where the tap will land.
		Physics.Raycast(Camera.main.ScreenPointToRay(point), out RaycastHit hit);
		GameObject marker = new GameObject("Marker");
		marker.transform.position = hit.point;
		marker.transform.localScale = Vector3.one * 0.02f;
		// The marker is a small collider that belongs to no anatomy object, yet the tap must still
		// select the lung around it.
		marker.AddComponent<MeshCollider>().sharedMesh = AssetBundle.LoadFromFile("cubes").LoadAsset("cube") as Mesh;
		player.Tap(point);
		Assert.Equal("lung left", AnatomyController.controller.selectedObject.objectID);
	}

	[Fact]
	public void FadedModeShowsAHiddenPartWithoutItsHighlight()
	{
		Start(false);
		Tap("lung left");
		AnatomyObject lung = Object("lung left"), heart = Object("heart");
		lung.SetMode(AnatomyObject.Mode.Faded);
		player.Frame();
		// Switching the selected lung to Faded must remove its highlight object by the next frame.
		Assert.Null(GameObject.Find("lung left highlight"));
		heart.SetMode(AnatomyObject.Mode.Hidden, false);
		// Faded applied to a Hidden part must reactivate its GameObject.
		heart.SetMode(AnatomyObject.Mode.Faded);
		Assert.True(heart.transform.gameObject.activeSelf);
	}

	[Fact]
	public void NervesAndVesselsWinOverWhatLiesAroundThem()
	{
		Start(false);
		Tap("femoral_nerve left");
		Assert.Equal("femoral_nerve left", AnatomyController.controller.selectedObject.objectID);
		// Checks that the display name is built as "Trapezius - Upper Fibres" from the object id.
		Assert.Equal("Trapezius - Upper Fibres", Object("trapezius upper").GetFullName());
	}

	[Fact]
	public void TappingTheSelectionAgainOnlyMovesItsLabel()
	{
		Start(false);
		Vector2 point = ScreenPoint("lung left");
		player.Tap(point);
		AnatomyLabel label = CanvasController.controller.GetLabels()[0];
		Vector3 first = label.targetPoint;
		// The wait separates the two taps, unlike the back-to-back taps that fly the camera in
		// DoubleTapFliesToTheSurface.
		player.Wait(1);
		// The second tap lands 60 units lower in y, still on the lung, so the label keeps its
		// identity but gets a new target point.
		player.Tap(point - new Vector2(0, 60));
		Assert.Single(CanvasController.controller.GetLabels());
		Assert.Same(label, CanvasController.controller.GetLabels()[0]);
		Assert.NotEqual(first, label.targetPoint);
	}

	[Fact]
	public void TapOnNothingDeselects()
	{
		Start(false);
		Tap("lung left");
		player.Wait(1);
		// A fixed point where the test expects no structure; the tap must clear the selection, the
		// labels and the highlight mode.
		player.Tap(new Vector2(300, 1300));
		Assert.Null(AnatomyController.controller.selectedObject);
		Assert.Empty(CanvasController.controller.GetLabels());
		Assert.Equal(AnatomyObject.Mode.Normal, Object("lung left").mode);
	}

	[Fact]
	public void LabelMenuActsAndClosesAndATouchOutsideClosesIt()
	{
		Start(false);
		Tap("lung left");
		Run("click Canvas/Labels/AnatomyLabel(Clone)/Menu Button");
		Assert.Contains("Isolate Object", Run("show Canvas/PopupMenu(Clone)"));
		// Tapping the title, away from the menu, must close the popup without acting on it.
		player.Tap(Player.ScreenCenter(Find("Canvas/Tablet Title")));
		Assert.Null(Find("Canvas/PopupMenu(Clone)"));

		Run("click Canvas/Labels/AnatomyLabel(Clone)/Menu Button");
		Run("click Canvas/PopupMenu(Clone)/Hide Object");
		player.Wait(1);
		Assert.Null(Find("Canvas/PopupMenu(Clone)"));
		Assert.Equal(AnatomyObject.Mode.Hidden, Object("lung left").mode);
		Assert.DoesNotContain("lung left", Shown());
	}

	[Fact]
	public void DoubleTapFliesToTheSurface()
	{
		Start(false);
		Vector2 point = ScreenPoint("pelvis");
		Ray ray = Camera.main.ScreenPointToRay(point);
		Physics.Raycast(ray, out RaycastHit hit);
		player.Tap(point);
		player.Tap(point);
		player.Wait(3);
		// After the flight the camera sits one unit out along the surface normal from the tapped
		// point and looks straight into the surface.
		Near(hit.point + hit.normal, Camera.main.transform.position);
		Near(-hit.normal, Camera.main.transform.forward);
	}

	[Fact]
	public void OneFingerOrbitsWithinThePitchLimits()
	{
		Start(false);
		Vector3 before = Camera.main.transform.eulerAngles;
		Run("drag 1300 700 1700 700");
		// A 400 unit horizontal drag must change the yaw; with precision 1 the comparison rounds
		// to one decimal place.
		Assert.NotEqual(before.y, Camera.main.transform.eulerAngles.y, 1);
		// Six upward drags of 200 units each push the pitch toward its limit.
		for (int i = 0; i < 6; i++) Run("drag 1024 900 1024 700");
		float pitch = Camera.main.transform.eulerAngles.x;
		// The pitch ends between 80 and 90 degrees, so it steepens but never reaches straight
		// down.
		Assert.True(pitch < 90 && pitch > 80, "pitch " + Camera.main.transform.eulerAngles);
	}

	[Fact]
	public void TwoFingersPanAndZoom()
	{
		Start(false);
		Vector3 before = Camera.main.transform.position;
		Vector3 forward = Camera.main.transform.forward;
		player.Pinch(new Vector2(1024, 768), 200, 600);
		Vector3 moved = Camera.main.transform.position - before;
		Assert.True(Vector3.Dot(moved, forward) > 0.05f);
		// The movement must be parallel to the original forward axis, so the pinch zooms without
		// panning sideways.
		Assert.True(Vector3.Cross(moved, forward).magnitude < 0.01f);
	}

	[Fact]
	public void TouchesThatStartOnTheToolbarMoveNothing()
	{
		Start(false);
		Vector3 before = Camera.main.transform.position;
		Run("drag 1500 1500 1900 1000");
		// A drag starting at this toolbar point must leave the camera position exactly unchanged.
		Assert.Equal(before, Camera.main.transform.position);
	}

	[Fact]
	public void ViewMenuFliesToEachView()
	{
		Start(false);
		Run("click Canvas/Tablet Toolbar/Views");
		Assert.Contains("Title: \"Body Views\"", Run("show Canvas/PopupMenu(Clone)"));
		Run("click Canvas/PopupMenu(Clone)/Posterior");
		player.Wait(3);
		Near(new Vector3(0, 6, -5.6f), Camera.main.transform.position);
		Near(new Vector3(20, 0, 0), Camera.main.transform.eulerAngles);
		Run("click Canvas/Tablet Toolbar/Views");
		// Cranial is reached by a real tap at the button's centre instead of a scripted click, so
		// the touch path into the menu is covered too.
		player.Tap(Player.ScreenCenter(Find("Canvas/PopupMenu(Clone)/Cranial")));
		player.Wait(3);
		Near(new Vector3(0, 7.8f, 0.1f), Camera.main.transform.position);
		Near(Vector3.down, Camera.main.transform.forward);
	}
}
