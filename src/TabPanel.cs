/*
 * Builds a row of equal-width tab buttons from a list of titles and slides a highlight bar under
 * the tapped tab before passing its index to tabSelectedCallback. SetTabs can run again; it
 * destroys the previous buttons first.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class TabPanel : MonoBehaviour
{
    public Action<int> tabSelectedCallback;

    public GameObject tabButtonPrefab;
    public RectTransform highlight;

    public bool interactable;

    private List<GameObject> buttons;
    
    private float buttonWidth;

    void Awake()
    {
        buttons = new List<GameObject>();
    }

    public void SetTabs(string[] titles)
    {
        foreach (GameObject buttonObject in buttons)
        {
            Button button = buttonObject.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            Destroy(buttonObject);
        }
        buttons.Clear();

        RectTransform rectTransform = GetComponent<RectTransform>();

        // Example: a 300-wide panel with 3 titles gives 100-wide tabs at x 0, 100 and 200.
        buttonWidth = rectTransform.rect.width / titles.Length;
       
        for (int index = 0; index < titles.Length; index++)
        {
            GameObject buttonObject = GameObject.Instantiate(tabButtonPrefab);
            RectTransform buttonRect = buttonObject.GetComponent<RectTransform>();

            buttonRect.SetParent(transform, false);
            buttonRect.anchoredPosition = new Vector2(index * buttonWidth, 0);
            buttonRect.sizeDelta = new Vector2(buttonWidth, buttonRect.sizeDelta.y);

            Text text = buttonObject.GetComponentInChildren<Text>();
            text.text = titles[index];

            Button button = buttonObject.GetComponent<Button>();
            // The index is looked up in the buttons list when the tab is clicked.
            button.onClick.AddListener(delegate { TabSelected(buttons.IndexOf(buttonObject)); });

            buttons.Add(buttonObject);
        }

        // The highlight covers 80% of a tab with a 10% inset: 80 wide at x 10 under the first
        // 100-wide tab.
        highlight.sizeDelta = new Vector2(buttonWidth * 0.8f, highlight.sizeDelta.y);
        highlight.anchoredPosition = new Vector2(buttonWidth * 0.1f, highlight.anchoredPosition.y);
    }

    private void TabSelected(int index)
    {
        // Taps are ignored unless interactable is true; tabSelectedCallback must be set, since it
        // is called without a null check.
        if (!interactable) return;

        // Selecting tab 2 of 100-wide tabs moves the highlight to x 210.
        highlight.anchoredPosition = new Vector2(index * buttonWidth + buttonWidth * 0.1f, highlight.anchoredPosition.y);
        tabSelectedCallback(index);
    }
}
