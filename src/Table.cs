/*
 * Builds a vertical scrolling list of UI rows from prefabs loaded out of Resources, placing each
 * row below the previous one under the ScrollRect content and growing the content height to fit.
 * Rows are either filled in one pass by SetItems, which reports the clicked row index through
 * tableCellSelectedCallback, or appended one at a time as headers, buttons and checkboxes, which
 * track a running height and keep parallel tag and component lists. Awake must run before any
 * other method, since it loads the prefabs and creates the lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Table : MonoBehaviour
{
    public ScrollRect scrollRect;

    public System.Action<int> tableCellSelectedCallback;

    private RectTransform scrollContentTransform;
    private GameObject tableCellPrefab;
    private GameObject tableCheckboxCellPrefab;
    private GameObject tableHeaderPrefab;
    /// <summary>
    /// Running bottom edge of the appended rows, in content units; each Add method places its row
    /// at minus this value and then advances it.
    /// </summary>
    private float totalItemHeight;

    /// <summary>
    /// Parallel lists filled by AddButtonItem and AddCheckboxItem in the same order, so index i in
    /// both refers to the same row; headers add to neither.
    /// </summary>
    private List<string> itemTags;
    private List<Object> itemObjects;


	void Awake()
    {
        tableCellPrefab = Resources.Load("Prefabs/TableCell") as GameObject;
        tableCheckboxCellPrefab = Resources.Load("Prefabs/TableCellCheckbox") as GameObject;
        tableHeaderPrefab = Resources.Load("Prefabs/TableCellHeader") as GameObject;

        totalItemHeight = 0.0f;

        itemTags = new List<string>();
        itemObjects = new List<Object>();

        scrollContentTransform = scrollRect.content.GetComponent<RectTransform>();
    }

	public void SetItems(List<string> items)
    {
        ClearItems();

        float y = 0.0f;
        int count = 0;

        foreach (string item in items)
        {
            // Copying the counter into a fresh local gives each listener its own captured value;
            // capturing count itself would make every row report the final count.
            int index = count++;
            GameObject cell = Object.Instantiate(tableCellPrefab);
            RectTransform cellTransform = cell.GetComponent<RectTransform>();
            cellTransform.SetParent(scrollRect.content, false);
            cellTransform.anchoredPosition = new Vector2(0.0f, -y);

            Text cellText = cell.GetComponentInChildren<Text>();
            cellText.text = item;

            Button cellButton = cell.GetComponent<Button>();
            cellButton.onClick.AddListener(() =>
            {
                // Each row reports its own position, also when an item string appears twice.
                tableCellSelectedCallback(index);
            });

            // Rows stack by each cell's own height, so prefabs of differing heights still line up
            // without gaps.
            y += cellTransform.rect.height;
        }

        scrollContentTransform.sizeDelta = new Vector2(scrollContentTransform.sizeDelta.x, y);
    }

    public void ClearItems()
    {
        foreach (Transform child in scrollRect.content)
        {
            // Object.Destroy defers removal to the end of the frame, so the old children are still
            // present for the rest of the current frame.
            Object.Destroy(child.gameObject);
        }

        totalItemHeight = 0.0f;
        scrollContentTransform.sizeDelta = new Vector2(scrollContentTransform.sizeDelta.x, 0.0f);

        itemTags.Clear();
        itemObjects.Clear();
    }

    public int ItemCount()
    {
        return itemTags.Count;
    }

    public string ItemTag(int index)
    {
        return itemTags[index];
    }

    /// <summary>
    /// The as-cast yields null for a row added by AddButtonItem, since the component stored for it
    /// is a Button.
    /// </summary>
    public Toggle CheckboxAtIndex(int index)
    {
        return itemObjects[index] as Toggle;
    }

    public void AddHeaderItem(string title)
    {
        GameObject header = Object.Instantiate(tableHeaderPrefab);
        RectTransform headerTransform = header.GetComponent<RectTransform>();
        headerTransform.SetParent(scrollRect.content, false);
        headerTransform.anchoredPosition = new Vector2(0.0f, -totalItemHeight);

        Text headerTitle = header.GetComponentInChildren<Text>();
        headerTitle.text = title;

        totalItemHeight += headerTransform.rect.height;

        SetScrollContentHeight();
    }

    public void AddButtonItem(string title, string tag, System.Action<string> action)
    {
        GameObject cell = Object.Instantiate(tableCellPrefab);
        RectTransform cellTransform = cell.GetComponent<RectTransform>();
        cellTransform.SetParent(scrollRect.content, false);
        cellTransform.anchoredPosition = new Vector2(0.0f, -totalItemHeight);

        Text cellText = cell.GetComponentInChildren<Text>();
        cellText.text = title;

        Button cellButton = cell.GetComponent<Button>();
        cellButton.onClick.AddListener(() =>
        {
            action(tag);
        });

        // Subtracting one makes neighbouring rows overlap by a single unit; for example, 44-high
        // cells sit at 0, -43 and -86.
        totalItemHeight += cellTransform.rect.height - 1;

        itemTags.Add(tag);
        itemObjects.Add(cellButton);

        SetScrollContentHeight();
    }

    public void AddCheckboxItem(string title, string tag, System.Action<Toggle, string> action)
    {
        GameObject cell = Object.Instantiate(tableCheckboxCellPrefab);
        RectTransform cellTransform = cell.GetComponent<RectTransform>();
        cellTransform.SetParent(scrollRect.content, false);
        cellTransform.anchoredPosition = new Vector2(0.0f, -totalItemHeight);

        Text cellText = cell.GetComponentInChildren<Text>();
        cellText.text = title;

        Toggle cellButton = cell.GetComponent<Toggle>();
        cellButton.onValueChanged.AddListener((bool value) =>
        {
            action(cellButton, tag);
        });

        totalItemHeight += cellTransform.rect.height - 1;

        itemTags.Add(tag);
        itemObjects.Add(cellButton);

        SetScrollContentHeight();
    }

    private void SetScrollContentHeight()
    {
        // Adds 20 units of padding below the last row; with rows totalling 129 the content becomes
        // 149 high.
        scrollContentTransform.sizeDelta = new Vector2(scrollContentTransform.sizeDelta.x, totalItemHeight + 20.0f);
    }
}
