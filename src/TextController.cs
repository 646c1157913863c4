/*
 * Turns anchor tags in a UI Text into coloured link text and lays invisible, clickable boxes over
 * each linked word. SetText rewrites the markup through ProcessText, which records each word's
 * character span in links, and after a delay AddHyperlinkButtons reads the laid-out character
 * positions to build one child object per link target, holding one box per word. On pointer down
 * the group under the press is found and tinted; on pointer up, if the press was not a drag, the
 * target is opened as a URL or passed to hyperlinkSelected, and the tint is cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TextController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public delegate void HyperlinkSelected(string target);

    public HyperlinkSelected hyperlinkSelected;

    private Text textComponent;
    private RectTransform textRectTransform;

    /// <summary>
    /// Character spans of linked words in the processed text, one entry per word; rebuilt on every
    /// SetText.
    /// </summary>
    List<Link> links;
    static Color HyperlinkDownColor = new Color(0.8f, 0.8f, 0.8f, 0.5f);
    /// <summary>
    /// Link group under the current press, kept from pointer down to pointer up so that the release
    /// acts on the group that was tinted.
    /// </summary>
    Transform selectedHyperlink;


    void Awake()
    {
        links = new List<Link>();

        textComponent = GetComponent<Text>();
        textRectTransform = GetComponent<RectTransform>();

        // Text already present on the component gets the same link processing as text passed to
        // SetText.
        if(textComponent.text != null && textComponent.text.Length > 0)
        {
            SetText(textComponent.text);
        }
    }

    public string GetText()
    {
        return textComponent.text;
    }

    public void SetText(string text)
    {
        links.Clear();

        // Every child of this object is treated as a hit-area group from the previous text and
        // destroyed.
        foreach (Transform child in transform)
        {
            Object.Destroy(child.gameObject);
        }

        if (text.Length > 0)
        {
            textComponent.text = ProcessText(text);
            // Hit areas need the laid-out character positions, so they are built after a delay
            // rather than right away; a pending build for earlier text is dropped.
            CancelInvoke("AddHyperlinkButtons");
            Invoke("AddHyperlinkButtons", 0.5f);
        }
        else
        {
            textComponent.text = text;
        }
    }

    string ProcessText(string text)
    {
        // The leading newline also means a tag can never start at index 0, which the search below
        // would pass over because it begins at linkIndex + 1.
        if(!text.StartsWith("\n"))
        {
            text = "\n" + text;
        }
        if (!text.EndsWith("\n"))
        {
            text = text + "\n";
        }

        int linkIndex = 0;

        string hyperlinkStandardBegin = "<color=#56a1feFF>";
        string hyperlinkStandardEnd = "</color>";

        // Each pass rewrites text, so later searches run on the updated string; the inserted
        // colour tag begins with <color and is not matched again.
        while((linkIndex = text.IndexOf("<a", linkIndex + 1)) != -1)
        {
            int hrefEnd = text.IndexOf(">", linkIndex) + 1;
            string hrefString = text.Substring(linkIndex, hrefEnd - linkIndex);
            // Expects the form <a href="target">: the first nine characters and the closing quote
            // and bracket are cut, so <a href="page2"> yields page2.
            string target = hrefString.Substring(9, hrefString.Length - 11);

            int linkEnd = text.IndexOf("</a>", linkIndex) + 4;
            string linkString = text.Substring(linkIndex, linkEnd - linkIndex);
            string linkContent = linkString.Substring(hrefString.Length, linkString.Length - 4 - hrefString.Length);

            string begin = text.Substring(0, linkIndex);
            string end = text.Substring(linkEnd, text.Length - linkEnd);

            text = begin + hyperlinkStandardBegin + linkContent + hyperlinkStandardEnd + end;

            int linkContentIndex = linkIndex + hyperlinkStandardBegin.Length;
            string[] linkComponents = linkContent.Split(new string[] { " " }, System.StringSplitOptions.None);
            foreach (string linkComponent in linkComponents)
            {
                Link link = new Link();
                link.target = target;
                link.startIndex = linkContentIndex;
                // endIndex is the position just after the word, which is either the following
                // space or the start of the closing colour tag, and AddHyperlinkButtons treats it
                // as inclusive; a 4-letter word starting at 30 spans 30 to 34.
                link.endIndex = linkContentIndex + linkComponent.Length;
                links.Add(link);

                // Skips the word and the single space used for splitting; a run of spaces gives
                // empty words with zero-length spans.
                linkContentIndex += linkComponent.Length + 1;
            }
        }

        return text;
    }

    void AddHyperlinkButtons()
    {
        TextGenerator textGen = textComponent.cachedTextGenerator;
        Rect characterRect = Rect.zero;
        Link currentLink = null;
        RectTransform hyperlinkRectTransform = null;

        for (int index = 0; index < textComponent.text.Length; index++)
        {
            Link hyperlink = null;

            foreach (Link link in links)
            {
                if (index >= link.startIndex && index <= link.endIndex)
                {
                    hyperlink = link;
                }
            }

            if (hyperlink != null)
            {
                // Consecutive words with the same target share one parent group named after the
                // target; a different target or any unlinked character starts a new group.
                if (currentLink == null || !currentLink.target.Equals(hyperlink.target))
                {
                    currentLink = hyperlink;

                    GameObject gameObject = new GameObject();
                    hyperlinkRectTransform = gameObject.AddComponent<RectTransform>();
                    hyperlinkRectTransform.name = currentLink.target;
                    hyperlinkRectTransform.SetParent(transform, false);
                    hyperlinkRectTransform.pivot = new Vector2(textRectTransform.pivot.x, 1.0f);
                    hyperlinkRectTransform.anchorMin = hyperlinkRectTransform.pivot;
                    hyperlinkRectTransform.anchorMax = hyperlinkRectTransform.pivot;
                }

                UICharInfo charInfo = textGen.characters[index];
                Rect rect = new Rect();
                // Positions and widths are divided by the canvas scale factor to turn the
                // generator's values into the text's layout units; the height is the font size
                // plus two.
                rect.x = charInfo.cursorPos.x / CanvasController.controller.GetScaleFactor();
                rect.y = charInfo.cursorPos.y / CanvasController.controller.GetScaleFactor();
                rect.width = charInfo.charWidth / CanvasController.controller.GetScaleFactor();
                rect.height = textComponent.fontSize + 2;

                if (characterRect.width == 0.0f)
                {
                    characterRect = rect;
                }
                else
                {
                    // The box grows from the word's first character to the current one; a first x
                    // of 10 and a current x of 34 with width 8 give a width of 32.
                    float width = Mathf.Abs(rect.x - characterRect.x);
                    characterRect.width = width + rect.width;
                }

                // At the span's last index the accumulated box becomes a child with a transparent
                // Image, which lets it receive raycasts and be tinted, and the accumulator resets
                // for the next word.
                if (index == hyperlink.endIndex)
                {
                    GameObject gameObject = new GameObject();
                    RectTransform hyperlinkContentRectTransform = gameObject.AddComponent<RectTransform>();
                    hyperlinkContentRectTransform.anchoredPosition = new Vector2(characterRect.x, characterRect.y);
                    hyperlinkContentRectTransform.sizeDelta = new Vector2(characterRect.width, characterRect.height);
                    hyperlinkContentRectTransform.pivot = new Vector2(0.0f, 1.0f);
                    hyperlinkContentRectTransform.anchorMin = new Vector2(textRectTransform.pivot.x, 1.0f);
                    hyperlinkContentRectTransform.anchorMax = new Vector2(textRectTransform.pivot.x, 1.0f);
                    hyperlinkContentRectTransform.SetParent(hyperlinkRectTransform, false);

                    Image hyperlinkContentImage = gameObject.AddComponent<Image>();
                    hyperlinkContentImage.color = Color.clear;
                    characterRect = Rect.zero;
                }
            }
            else
            {
                currentLink = null;
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        selectedHyperlink = null;

        foreach (Transform hyperlinkRectTransform in transform)
        {
            foreach (Transform hyperlinkContentRectTransform in hyperlinkRectTransform)
            {
                RectTransform rectTransform = hyperlinkContentRectTransform.GetComponent<RectTransform>();
                // Only the inner loop breaks, so if boxes of several groups contain the point, the
                // last group checked is chosen.
                if (RectTransformUtility.RectangleContainsScreenPoint(rectTransform, eventData.position, eventData.pressEventCamera))
                {
                    selectedHyperlink = hyperlinkRectTransform;
                    break;
                }
            }
        }

        if(selectedHyperlink != null)
        {
            foreach (Transform child in selectedHyperlink)
            {
                Image image = child.GetComponent<Image>();
                image.color = HyperlinkDownColor;
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (selectedHyperlink != null)
        {
            if(eventData.dragging == false)
            {
                // Targets beginning with http are opened through Application.OpenURL; any other
                // target goes to hyperlinkSelected.
                if(selectedHyperlink.name.StartsWith("http"))
                {
                    Application.OpenURL(selectedHyperlink.name);
                }
                else
                {
                    hyperlinkSelected(selectedHyperlink.name);
                }
            }

            // The tint is cleared even when the release ended a drag and no link was followed.
            foreach (Transform child in selectedHyperlink)
            {
                Image image = child.GetComponent<Image>();
                image.color = Color.clear;
            }
        }
        
        selectedHyperlink = null;
    }


    private class Link
    {
        public string target;
        public int startIndex;
        public int endIndex;
    }
}
