/*
 * Collects the titled text sections, connections and parts for one anatomy entry. AddText appends
 * to two parallel lists, so Title(i) and Text(i) pair by index.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
public class AnatomyContent {
	public AnatomyContent() {
		TitleList = new List<string>();
		TextList = new List<string>();
		Connections = new List<AnatomyConnection>();
		Parts = new List<AnatomyObject>();
	}

	public List<string> TitleList { get; private set; }
	public List<string> TextList { get; private set; }
	public List<AnatomyConnection> Connections { get; private set; }
	public List<AnatomyObject> Parts { get; private set; }

	/// <summary>
	/// Titles and texts must be added only together here, or the two lists stop pairing by index.
	/// </summary>
	public void AddText(string title, string text) {
		TitleList.Add(title);
		TextList.Add(text);
	}

	public string Title(int index) {
		return TitleList[index];
	}

	public string Text(int index) {
		return TextList[index];
	}

	public int TextCount() {
		return TextList.Count;
	}
}
