/*
 * Drives the tablet layout through one drawing session: tap a lung, open the draw tool, drag
 * strokes in two colours, then undo, clear and finish. It checks that the toolbars slide, that the
 * camera holds still while strokes are drawn and turns again afterwards, and that each stroke's
 * points, colour and depth follow the drag.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DrawingTests : PlayerTest
{
	const string Toolbar = "Canvas/Drawing Toolbar";

	[Fact]
	public void StrokesInTwoColoursWithUndoClearAndFinish()
	{
		Start(false);
		Tap("lung left");
		Run("click Canvas/Tablet Toolbar/Draw");
		player.Wait(1.5f);
		Transform drawing = Find("Drawing").transform;
		// Opening the draw tool leaves nothing selected, even though the lung tap came just
		// before.
		Assert.Null(AnatomyController.controller.selectedObject);
		Assert.Equal(Camera.main.transform.position, drawing.position);
		Assert.Equal(0, ((RectTransform)Find(Toolbar).transform).anchoredPosition.x);
		Assert.Equal(560, ((RectTransform)Find("Canvas/Tablet Toolbar").transform).anchoredPosition.x);
		Assert.False(Find(Toolbar + "/Undo").GetComponent<Button>().interactable);
		Assert.True(Find(Toolbar + "/Color 5/Check").activeSelf);

		Vector3 pose = Camera.main.transform.position;
		Run("drag 600 700 900 800");
		// While drawing, a drag makes a stroke instead of turning the camera.
		Assert.Equal(pose, Camera.main.transform.position);
		Run("click " + Toolbar + "/Color 2");
		Assert.True(Find(Toolbar + "/Color 2/Check").activeSelf);
		Assert.False(Find(Toolbar + "/Color 5/Check").activeSelf);
		Run("drag 600 500 900 400");

		LineRenderer line1 = Find("Drawing/Line 1").GetComponent<LineRenderer>(), line2 = Find("Drawing/Line 2").GetComponent<LineRenderer>();
		Assert.Equal(10, Find("Drawing/Line 1").layer);
		Assert.Equal(new Color(0.1f, 0.38f, 0.85f), line1.sharedMaterial.color);
		Assert.Equal(new Color(1, 1, 0), line2.sharedMaterial.color);
		Assert.Equal(10, line1.positionCount);
		// The stroke's tenth and last point lies under the drag's end at (900, 800), at a distance
		// of 0.999 from the camera.
		Near(Camera.main.ScreenToWorldPoint(new Vector3(900, 800, 0.999f)), line1.GetPosition(9), 0.001f);
		// The later stroke sits nearer the camera than the first.
		Assert.True(Camera.main.WorldToScreenPoint(line2.GetPosition(0)).z < Camera.main.WorldToScreenPoint(line1.GetPosition(0)).z);
		Assert.True(Find(Toolbar + "/Clear").GetComponent<Button>().interactable);

		Run("click " + Toolbar + "/Undo");
		Assert.Null(Find("Drawing/Line 2"));
		Assert.NotNull(Find("Drawing/Line 1"));
		Run("click " + Toolbar + "/Clear");
		Assert.Equal(0, drawing.childCount);
		Assert.False(Find(Toolbar + "/Undo").GetComponent<Button>().interactable);

		Run("drag 600 700 900 800");
		Run("click " + Toolbar + "/Done");
		player.Wait(1.5f);
		Assert.Equal(0, drawing.childCount);
		Assert.False(drawing.gameObject.activeSelf);
		Assert.False(Find(Toolbar).activeSelf);
		Assert.Equal(0, ((RectTransform)Find("Canvas/Tablet Toolbar").transform).anchoredPosition.x);
		Assert.True(AnatomyController.controller.objectSelectionEnabled);
		Run("drag 600 700 900 700");
		// After Done, the same kind of drag turns the camera again.
		Assert.NotEqual(pose, Camera.main.transform.position);
	}
}
