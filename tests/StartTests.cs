/*
 * Checks app startup on tablet and phone: loading-bar growth, launch log lines, how many objects
 * are shown and the starting camera pose. It also checks first, repeat and updated launches, the
 * latter two driven through PlayerPrefs.json in dataPath. The remaining tests cover detail levels
 * that follow the view, the viewport after rotating with the info panel open, and the frame-rate
 * label.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : PlayerTest
{
	[Fact]
	public void TabletLoadsHeadToFeetThenFliesToItsStartPose()
	{
		Start(false, false);
		RectTransform bar = Find("Loading Canvas/Frame/Bar").GetComponent<RectTransform>();
		List<float> widths = new List<float>();
		// Samples the loading bar width once per frame over twelve frames.
		for (int i = 0; i < 12; i++) {
			player.Frame();
			widths.Add(bar.sizeDelta.x);
		}
		// The third sample must be positive and smaller than the ninth, so the bar grows, and it
		// is still under 400 at the ninth frame.
		Assert.True(widths[2] > 0 && widths[2] < widths[8]);
		Assert.True(widths[8] < 400);
		player.Wait(6);

		Assert.Contains("Log: First launch of v1.0", log);
		Assert.Contains("Log: Load finished", log);
		Assert.Contains("Log: LOAD BUNDLE: body-groups-object (lung right)", log);
		// No log line may report an unidentified object or a disabled group.
		Assert.DoesNotContain(log, line => line.Contains("Unidentified object:") || line.Contains("Group not enabled"));
		Assert.Equal(44, Shown().Count);
		Assert.All(AnatomyController.controller.groupList, g => Assert.Equal(AnatomyObjectGroup.Mode.Combined, g.mode));
		Assert.Null(GameObject.Find("Loading Canvas"));
		Near(new Vector3(0.75f, 6.4f, 2), Camera.main.transform.position);
		Near(new Vector3(15, 200, 0), Camera.main.transform.eulerAngles);
		Assert.True(AnatomyController.controller.objectSelectionEnabled);
		Assert.True(AppController.tablet);
		Assert.Equal(new Vector2(1024, 768), GameObject.Find("Canvas").GetComponent<CanvasScaler>().referenceResolution);
	}

	[Fact]
	public void PhoneGetsItsLayoutAndStartPose()
	{
		Start(true);
		Assert.True(AppController.phone);
		Assert.False(Screen.autorotateToLandscapeLeft);
		Assert.Equal(new Vector2(400, 600), GameObject.Find("Canvas").GetComponent<CanvasScaler>().referenceResolution);
		Assert.NotNull(GameObject.Find("Phone Bottom Toolbar"));
		Assert.Null(GameObject.Find("Tablet Toolbar"));
		Near(new Vector3(0, 6.4f, 3.2f), Camera.main.transform.position);
		Assert.Equal(44, Shown().Count);
	}

	[Fact]
	public void LaterStartsAreNormalLaunchesOrUpdates()
	{
		Start(false, false);
		// A second start reuses the saved data, so it must log a normal launch rather than a first
		// one.
		Start(false, false);
		Assert.Contains("Log: App launched: v1.0", log);
		// Overwriting the stored prefs with an older version string makes the next start log an
		// update.
		File.WriteAllText(Path.Combine(dataPath, "PlayerPrefs.json"), "{\"version\":\"0.9\"}");
		Start(false, false);
		Assert.Contains("Log: App updated to v1.0", log);
	}

	[Fact]
	public void LowerGroupsStartInLowDetailAndDetailFollowsTheView()
	{
		Start(false);
		AnatomyObjectGroup head = Object("skull").group, legs = Object("tibia left").group;
		Assert.Contains("[lod]", legs.meshRenderer.name);
		Assert.DoesNotContain("[lod]", head.meshRenderer.name);

		// Moves the camera low and turned around toward the legs before the pinch, so the legs
		// gain full detail and the head drops to the "[lod]" mesh.
		CameraController.controller.SetPosition(new Vector3(0, 1.2f, 3), new Vector3(0, 180, 0));
		player.Pinch(new Vector2(1024, 768), 300, 300);
		Assert.DoesNotContain("[lod]", legs.meshRenderer.name);
		Assert.Contains("[lod]", head.meshRenderer.name);
	}

	[Fact]
	public void TurningTheTabletWithTheInfoPanelOpenNarrowsTheView()
	{
		Start(false);
		Run("click Canvas/Tablet Toolbar/Info");
		player.Wait(1);
		Run("turn Portrait");
		Assert.Equal(1536, Screen.width);
		// In portrait the width is 1536, and the info panel leaves (1024 - 352) / 1024 = 0.65625
		// of the camera rect, checked to 3 decimal places.
		Assert.Equal((1024 - 352f) / 1024, Camera.main.rect.width, 3);
	}

	[Fact]
	public void FpsCounterDrawsTheFrameRate()
	{
		Start(false);
		// The show output must contain a GUI label reading 30 on its own line.
		Assert.Contains("GUI label: 30\n", Run("show"));
	}
}
