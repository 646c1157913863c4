/*
 * Lists built-in and user-saved scenes under bone, joint, muscle and ligament headers, and applies
 * a chosen scene by showing only its objects, setting the info text and subtitle, and moving the
 * camera. Phones apply the choice after the panel closes, tablets at once. Users can also save the
 * current camera pose and visible objects as a new scene, or clear all saved scenes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ScenesPanel : Panel
{
    public Table table;
    public Button closeButton;

    private List<Scene> scenes;
    private Scene selectedScene;

    protected override void Awake()
    {
        base.Awake();

        scenes = new List<Scene>();

        if (AppController.phone)
            closeButton.gameObject.SetActive(true);
    }

    public void UpdateList()
    {
        scenes.Clear();
        // Built-in scenes come first, then user scenes; each row's tag is its index in this
        // combined list, which TableSelectedSceneTag parses back.
        foreach (Scene scene in AnatomyController.controller.scenes)
        {
            scenes.Add(scene);
        }
        scenes.AddRange(UserContentController.Scenes);

        string[] sceneTypes = { "bone", "joint", "muscle", "ligament" };

        table.ClearItems();

        foreach (string type in sceneTypes)
        {
            // Compute title by capitalizing the first character of the type.
            string title = type.Substring(0, 1).ToUpper() + type.Substring(1) + "s";

            // For example "joint" becomes "Joints"; a scene appears under every type its lowercase
            // name contains and nowhere if it contains none, so a saved scene is listed only when
            // its name includes one of these words.
            table.AddHeaderItem(title);
            foreach (Scene scene in scenes)
            {
                if (scene.name.ToLower().Contains(type))
                {
                    table.AddButtonItem(scene.name, ""+scenes.IndexOf(scene), TableSelectedSceneTag);
                }
            }
        }
    }

    void TableSelectedSceneTag(string tag)
    {
        int selectedIndex = int.Parse(tag);
        selectedScene = scenes[selectedIndex];
        
        // On phones the scene waits in selectedScene until PanelClosed; SelectScene clears it, so
        // a later close applies nothing.
        if (AppController.phone) {
            ClosePanel();
        } else if (AppController.tablet) {
            ClosePanel();
            SelectScene(selectedScene);
        }
    }

    protected override void PanelClosed()
    {
        if (AppController.phone && (selectedScene != null)) {
            SelectScene(selectedScene);
        }
    }

    private void SelectScene(Scene scene)
    {
        List<AnatomyObject> objectList = new List<AnatomyObject>();

        foreach (AnatomyObject anatomyObject in AnatomyController.controller.objectList)
        {
            // A scene entry can match either an object's objectID or its anatomyID.
            if (scene.objects.Contains(anatomyObject.objectID) || scene.objects.Contains(anatomyObject.anatomyID))
            {
                objectList.Add(anatomyObject);
            }
        }

        CanvasController.controller.RemoveAllLabels();
        CanvasController.controller.RemoveAllLandmarks();

        // A scene without text gets an empty string as its information.
        CanvasController.controller.contentPanel.SetContent(scene.name, "Information", scene.text ?? string.Empty);

        CanvasController.controller.SetSubtitle(scene.name);
        
        AnatomyController.controller.UpdateStateList();
        AnatomyController.controller.SetObjectsVisible(objectList);

        CameraController.controller.MoveCameraToObjects(objectList, scene.viewpoint);

        selectedScene = null;
    }

    public void SaveScene()
    {
        Debug.Log("Save scene...");
        InputDialog.ShowInputDialog("Scene Name", SaveSceneOK, SaveSceneCancel);
    }

    void SaveSceneOK(string text)
    {
        Debug.Log("Save scene OK: " + text);
        // A null or empty name saves nothing.
        if (text != null && text.Length > 0)
        {
            Scene scene = new Scene();
            scene.name = text;

            scene.cameraPosition = Camera.main.transform.position;
            scene.cameraRotation = Camera.main.transform.rotation.eulerAngles;

            foreach (AnatomyObject obj in AnatomyController.controller.objectList)
            {
                if (obj.IsVisible())
                {
                    // Only the objectIDs of visible objects are stored, along with the camera
                    // position and rotation.
                    scene.objects.Add(obj.objectID);
                }
            }

            UserContentController.Scenes.Add(scene);

            UserContentController.SaveContent();
            UpdateList();
        }
    }

    void SaveSceneCancel()
    {
        Debug.Log("Save scene cancel");
    }

    public void ClearScenes()
    {
        // Only user scenes are removed; built-in scenes stay in the list.
        UserContentController.Scenes.Clear();

        UserContentController.SaveContent();
        UpdateList();
    }
}
