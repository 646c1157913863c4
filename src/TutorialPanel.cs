/*
 * Loads the tutorial sprite from Resources when shown and, on close, clears it and unloads unused
 * assets to free its memory.
 */
using UnityEngine;
using UnityEngine.UI;
 
public class TutorialPanel : Panel {
	public Image image;

	public void ShowPanel ()
	{
		base.ShowPanel();

		image.sprite = Resources.Load("Tutorial play button", typeof(Sprite)) as Sprite;
	}

	protected override void PanelClosed ()
	{
		image.sprite = null;
		Resources.UnloadUnusedAssets();
	}

	public void ButtonAction ()
	{
		Application.OpenURL("https://vimeo.com/247131521");
	}
}
