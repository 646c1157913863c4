/*
 * Holds one connection record; GetObjectID returns ID up to its first space, or all of ID when it
 * has no space.
 */
using System.Xml.Serialization;

public class AnatomyConnection {
	public string ID;
	public string description;
	public string type;

	public AnatomyConnection() { }

	public string GetObjectID() {
		if (!ID.Contains(" ")) {
			return ID;
		}

		return ID.Split(new string[] {" "}, System.StringSplitOptions.None)[0];
	}
}
