/*
 * Keeps notes and scenes in static lists and saves or loads them as one JSON file in the
 * persistent data folder. Start must run before SaveContent or LoadContent, since it sets the file
 * path; it then starts from empty lists, which a successful load replaces.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class UserContentController : MonoBehaviour
{
    static string userContentPath;

    public static List<Note> Notes { get; private set; }
    public static List<Scene> Scenes { get; private set; }


    void Start()
    {
        userContentPath = Application.persistentDataPath + "/user_content.dat";

        Notes = new List<Note>();
        Scenes = new List<Scene>();

        LoadContent();
    }


    public static void SaveContent()
    {
        UserContent content = new UserContent();
        content.notes = Notes;
        content.scenes = Scenes;

        // The whole file is rewritten with both lists on each save.
        File.WriteAllText(userContentPath, JsonUtility.ToJson(content));
    }

    public static void LoadContent()
    {
        if (File.Exists(userContentPath))
        {
            Debug.Log("Load user content from " + userContentPath);

            UserContent content = JsonUtility.FromJson<UserContent>(File.ReadAllText(userContentPath));

            if (content != null)
            {
                Notes = content.notes;
                Scenes = content.scenes;
            }
        }
    }


    [System.Serializable]
    class UserContent
    {
        public List<Note> notes;
        public List<Scene> scenes;
    }
}
