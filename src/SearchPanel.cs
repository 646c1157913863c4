/*
 * Searches anatomy objects and their landmarks by name as the user types, running half a second
 * after the last key. Matches fill the results table. Choosing one selects the object and moves
 * the camera to it, with a callback that shows its info; tablets do this at once, phones after the
 * panel closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class SearchPanel : Panel
{
    public InputField inputField;
    public Table resultsTable;
    public GameObject cancelButton;
    
    private bool waitingToProcessSearch;
    private float lastKeyPressTime;

    private List<AnatomyObject> resultsList;

    private AnatomyObject selectedObject;
    
    protected override void Start()
    {
        base.Start();

        resultsList = new List<AnatomyObject>();

        resultsTable.tableCellSelectedCallback = SearchResultSelected;
    }

    void Update()
    {
        // Debounce: keys at 3.0 s and 3.3 s trigger one search, on the first frame after 3.8 s.
        if (waitingToProcessSearch && Time.time > lastKeyPressTime + 0.5f)
        {
            SearchSubmit();
            waitingToProcessSearch = false;
        }
    }

    public void SearchUpdated()
    {
        waitingToProcessSearch = true;
        lastKeyPressTime = Time.time;
        
        cancelButton.SetActive(inputField.text.Length > 0);
    }

    public void SearchSubmit()
    {
        // An empty field leaves the previous results in place.
        if (inputField.text.Length == 0) return;
        
        // Every space-separated word must appear somewhere in the lowercase full name, in any
        // order; a double space yields an empty word, which matches every name.
        string[] searchStrings = inputField.text.ToLower().Split(new string[] { " " }, StringSplitOptions.None);

        resultsList.Clear();
        List<string> resultsNames = new List<string>();

        foreach (AnatomyObject anatomyObject in AnatomyController.controller.objectList)
        {
            // Seach for object name.
            if (CheckObject(anatomyObject, searchStrings))
            {
                // resultsList and resultsNames stay in step, so a table row index maps straight to
                // its object.
                resultsList.Add(anatomyObject);
                resultsNames.Add(anatomyObject.GetFullName());
            }

            // Search for landmark name.
            foreach (AnatomyObject landmark in anatomyObject.landmarks) 
            {
                // A landmark is listed right after its parent and can match even when the parent
                // does not.
                if (CheckObject(landmark, searchStrings)) {
                    resultsList.Add(landmark);
                    resultsNames.Add(landmark.GetFullName());
                }
            }
        }

        resultsTable.SetItems(resultsNames);
    }

    bool CheckObject(AnatomyObject anatomyObject, string[] searchStrings)
    {
        bool match = true;
        foreach (string searchString in searchStrings)
        {
            if (!anatomyObject.GetFullName().ToLower().Contains(searchString)) {
                match = false;
            }
        }
        return match;
    }

    void SearchResultSelected(int index)
    {
        // Tablets select at once; on phones selectedObject waits for PanelClosed, and SelectResult
        // clears it so the selection runs once.
        selectedObject = resultsList[index];

        if (AppController.tablet)
            SelectResult(selectedObject);

        ClosePanel();
    }

    private void SelectResult(AnatomyObject anatomyObject)
    {
        CanvasController.controller.RemoveAllLandmarks();

        AnatomyController.controller.SelectObject(anatomyObject);

        CameraController.controller.MoveToObject(anatomyObject.transform, delegate() {
            CanvasController.controller.contentPanel.ShowInfoForObject(anatomyObject);
        });

        selectedObject = null;
    }

    protected override void PanelOpened()
    {
        inputField.ActivateInputField();
    }

    protected override void PanelClosed()
    {
        if (selectedObject != null)
        {
            SelectResult(selectedObject);
        }
    }

    public void CancelSearch()
    {
        inputField.text = string.Empty;
        inputField.ActivateInputField();

        resultsTable.ClearItems();

        cancelButton.SetActive(false);
    }
}
