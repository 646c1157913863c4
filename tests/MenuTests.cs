/*
 * Covers the popup menu, the About and Tutorial panels, tap-outside closing, sharing a screenshot
 * and the text editor dialog. Each is driven by clicking named objects and reading the logged
 * output. Platform calls such as opening an address or starting a share intent are checked through
 * the text captured by Output. The About test clicks close and then reopen without waiting, to
 * check that a panel opened during its closing stays open.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : PlayerTest
{
	[Fact]
	public void MainMenuOffersItsItemsByDeviceAndClosesOnATouchOutside()
	{
		Start(false);
		Run("click Canvas/Tablet Toolbar/Menu");
		GameObject menu = Find("Canvas/PopupMenu(Clone)");
		// The tablet menu offers two buttons, and its first child is inactive; the phone menu
		// checked below offers Start Quiz.
		Assert.Equal(2, menu.GetComponentsInChildren<Button>().Length);
		Assert.False(menu.transform.GetChild(0).gameObject.activeSelf);
		RectTransform rt = (RectTransform)menu.transform;
		// Pivot and both anchors sit at top centre, so the menu hangs down from that point.
		Assert.Equal(new Vector2(0.5f, 1), rt.pivot);
		Assert.Equal(rt.pivot, rt.anchorMin);
		// A tap at (1024, 300) lands outside the menu and removes the clone.
		player.Tap(new Vector2(1024, 300));
		Assert.Null(Find("Canvas/PopupMenu(Clone)"));

		// Start is called again to switch to the phone layout within the same test.
		Start(true);
		Run("click Canvas/Phone Top Toolbar/Menu");
		Assert.Contains("\"Start Quiz\"", Run("show Canvas/PopupMenu(Clone)"));
	}

	[Fact]
	public void AboutShowsTheVersionSwitchesTabsAndOpensAddresses()
	{
		Start(false);
		Run("click Canvas/Tablet Toolbar/Menu");
		Run("click Canvas/PopupMenu(Clone)/About this app");
		player.Wait(0.5f);
		Assert.Null(Find("Canvas/PopupMenu(Clone)"));
		Assert.Equal("Version 1.0", TextAt("Canvas/About Panel/Version"));
		Assert.True(Find("Canvas/Modal Background").activeSelf);
		Run("click Canvas/About Panel/Tab Bar/Credits");
		Assert.Equal("Credits", TextAt("Canvas/About Panel/Title"));
		Assert.True(Find("Canvas/About Panel/Credits Page").activeSelf);
		Assert.False(Find("Canvas/About Panel/About Page").activeSelf);
		Assert.True(Find("Canvas/About Panel/Tab Bar/Credits/Highlight").activeSelf);
		Assert.False(Find("Canvas/About Panel/Tab Bar/About/Highlight").activeSelf);
		// Only the address scheme of each logged OpenURL line is checked.
		Assert.Contains("OpenURL: market://", Output(() => Run("click Canvas/About Panel/Rate")));
		Assert.Contains("OpenURL: mailto:", Output(() => Run("click Canvas/About Panel/Contact")));
		Run("click Canvas/About Panel/Close");
		player.Wait(0.5f);
		Assert.False(Find("Canvas/About Panel").activeSelf);
		Assert.False(Find("Canvas/Modal Background").activeSelf);

		// Opened again while it still closes, it stays open.
		Run("click Canvas/Tablet Toolbar/Menu");
		Run("click Canvas/PopupMenu(Clone)/About this app");
		// Close is clicked and the panel reopened without waiting, so the reopen comes during the
		// close; a second later the panel must still be active.
		Run("click Canvas/About Panel/Close");
		Run("click Canvas/Tablet Toolbar/Menu");
		Run("click Canvas/PopupMenu(Clone)/About this app");
		player.Wait(1);
		Assert.True(Find("Canvas/About Panel").activeSelf);
	}

	[Fact]
	public void TutorialLoadsItsSpriteWhileShownAndOpensTheVideo()
	{
		Start(false);
		Run("click Canvas/Tablet Toolbar/Menu");
		Run("click Canvas/PopupMenu(Clone)/How to use this app");
		Image image = Find("Canvas/Tutorial Panel/Image").GetComponent<Image>();
		// The sprite is present while the panel is shown and null after it closes, so it is held
		// only while the panel is open.
		Assert.Equal("Tutorial play button", image.sprite.name);
		Assert.Contains("OpenURL: https://vimeo.com/", Output(() => Run("click Canvas/Tutorial Panel/Image")));
		Run("click Canvas/Tutorial Panel/Close");
		player.Wait(0.5f);
		Assert.Null(image.sprite);
	}

	[Fact]
	public void TabletPanelsThatAllowItCloseOnATapOutside()
	{
		Start(false);
		Run("click Canvas/Tablet Toolbar/Scenes");
		player.Wait(0.5f);
		// The Scenes panel opens without the modal background, and a tap outside it closes the
		// panel.
		Assert.False(Find("Canvas/Modal Background").activeSelf);
		player.Tap(new Vector2(100, 100));
		player.Wait(0.5f);
		Assert.False(Find("Canvas/Scenes Panel").activeSelf);
	}

	[Fact]
	public void ShareWritesTheScreenshotAndSendsItThroughTheShareIntent()
	{
		Start(false);
		string path = Path.Combine(dataPath, "Screenshot.png");
		// Writing a placeholder first checks that sharing replaces an existing file and logs
		// deleting it.
		File.WriteAllText(path, "old");
		string output = Output(() => Run("click Canvas/Tablet Toolbar/Share"));
		byte[] png = File.ReadAllBytes(path);
		// 0x89 is the first byte of the PNG signature; bytes 16 to 19 hold the image width in
		// big-endian order in the IHDR chunk, here 2048.
		Assert.Equal(0x89, png[0]);
		Assert.Equal(2048, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
		Assert.Contains("Delete previous screenshot", output);
		Assert.Contains("startActivity: android.content.Intent {action=android.intent.action.SEND, type=image/*, android.intent.extra.SUBJECT=LordeVel Screenshot, android.intent.extra.TITLE=LordeVel Screenshot, android.intent.extra.TEXT=, android.intent.extra.STREAM=file://" + path + "}", output);
		// The tibia's group renderer name must contain an [lod] marker after the screenshot.
		Assert.Contains("[lod]", Object("tibia left").group.meshRenderer.name);

		// Setting the platform field makes Share show the iOS alert.
		AppController.platform = "iOS";
		Run("click Canvas/Tablet Toolbar/Share");
		Assert.Equal("\nDisabled for iOS\n", TextAt("Canvas/Alert(Clone)/Text"));
	}

	[Fact]
	public void TextEditorDialogSavesTheTextOnceOrCancels()
	{
		Start(false);
		string saved = null;
		int calls = 0;
		TextEditorDialog.ShowDialog("Note", text => { saved = text; calls++; });
		Assert.True(Find("Canvas/Modal Background").activeSelf);
		Assert.Equal("Note", TextAt("Canvas/TextEditorDialog(Clone)/Title"));
		Run("type Canvas/TextEditorDialog(Clone)/TextField Deltoid is sore");
		player.Frame();
		// While typing, the dialog is raised to y 200.
		Assert.Equal(200, ((RectTransform)Find("Canvas/TextEditorDialog(Clone)").transform).anchoredPosition.y);
		Run("click Canvas/TextEditorDialog(Clone)/Save");
		Assert.Equal("Deltoid is sore", saved);
		// The callback runs once with the typed text, and the dialog and modal background both go
		// away.
		Assert.Equal(1, calls);
		Assert.Null(Find("Canvas/TextEditorDialog(Clone)"));
		Assert.False(Find("Canvas/Modal Background").activeSelf);

		TextEditorDialog.ShowDialog("Note", text => calls++);
		// Cancel closes without calling back, so the count stays 1.
		Run("click Canvas/TextEditorDialog(Clone)/Cancel");
		Assert.Equal(1, calls);
	}
}
