/*
 * Types into the search panel and checks the results list, the timing of the search, and what
 * choosing a result does. Search opens the panel from a given toolbar and types into its field.
 * Results appear after a pause in typing, or at once on the keyboard's done.
 */
using UnityEngine;
using Xunit;

public class SearchTests : PlayerTest
{
	const string Panel = "Canvas/Search Panel";
	const string Results = Panel + "/Table/Scroll View/Content";

	/// <summary>Opens the search panel from a toolbar and types into its field.</summary>
	void Search(string toolbar, string words)
	{
		Run("click Canvas/" + toolbar + "/Search");
		player.Wait(0.5f);
		Run("type " + Panel + "/InputField " + words);
	}

	[Fact]
	public void TypedWordsMatchInAnyOrderAndCaseAfterAPause()
	{
		Start(false);
		Run("click Canvas/Tablet Toolbar/Search");
		player.Wait(0.5f);
		Assert.True(TouchScreenKeyboard.visible);
		// Words in upper case and reverse order still match, but nothing is listed until about a
		// second has passed.
		Run("type " + Panel + "/InputField LEFT femur");
		Assert.True(Find(Panel + "/Cancel").activeInHierarchy);
		Assert.Equal(0, Find(Results).transform.childCount);
		player.Wait(1);
		string results = Run("show " + Results);
		Assert.Contains("\"Femur (Left)\"", results);
		Assert.Contains("\"Femur - Greater Trochanter (Left)\"", results);
		// The femur and its landmark match, and nothing else.
		Assert.Equal(2, Find(Results).transform.childCount);
	}

	[Fact]
	public void KeyboardDoneSearchesAtOnce()
	{
		Start(false);
		Search("Tablet Toolbar", "heart");
		Run("done");
		Assert.Contains("\"Heart\"", Run("show " + Results));
	}

	[Fact]
	public void ChoosingAResultSelectsFliesAndOpensItsInfo()
	{
		Start(true);
		Search("Phone Top Toolbar", "biceps right");
		player.Wait(1);
		Vector3 before = Camera.main.transform.position;
		// Choosing a result selects the structure, closes the panel, moves the camera and opens
		// its info on the phone panel.
		Run("click " + Results + "/Biceps Brachii (Right)");
		player.Wait(0.5f);
		Assert.Equal("biceps_brachii right", AnatomyController.controller.selectedObject.objectID);
		player.Wait(3);
		Assert.False(Find(Panel).activeInHierarchy);
		Assert.NotEqual(before, Camera.main.transform.position);
		Assert.True(CanvasController.controller.contentPanel.IsVisible());
		Assert.Equal("Biceps Brachii (Right)", TextAt("Canvas/Phone Info Panel/Title"));
	}

	[Fact]
	public void ALandmarkResultIsSelectedWithoutHighlight()
	{
		Start(false);
		Search("Tablet Toolbar", "trochanter right");
		player.Wait(1);
		Run("click " + Results + "/Femur - Greater Trochanter (Right)");
		player.Wait(4);
		AnatomyObject landmark = AnatomyController.controller.selectedObject;
		Assert.Equal("greater_trochanter right", landmark.objectID);
		// A landmark result is selected while its bone stays in Normal mode.
		Assert.Equal(AnatomyObject.Mode.Normal, Object("femur right").mode);
		Assert.Equal("Femur - Greater Trochanter (Right)", TextAt("Canvas/Tablet Info Panel/Title"));
		// A tap at (300, 1300) leaves no labels.
		player.Tap(new Vector2(300, 1300));
		Assert.Empty(CanvasController.controller.GetLabels());
	}

	[Fact]
	public void CancelClearsTheFieldAndTheResults()
	{
		Start(false);
		Search("Tablet Toolbar", "lung");
		player.Wait(1);
		Run("click " + Panel + "/Cancel");
		// Cancel empties the field and the results and then hides itself.
		Assert.Equal(string.Empty, Find(Panel + "/InputField").GetComponent<UnityEngine.UI.InputField>().text);
		Assert.Equal(0, Find(Results).transform.childCount);
		Assert.False(Find(Panel + "/Cancel").activeInHierarchy);
	}
}
