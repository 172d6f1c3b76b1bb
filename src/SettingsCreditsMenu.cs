/*
 * Credits page of the settings scroller. It loads the localized credits text on start, on enable
 * and on each language change, and reformats it with rich-text headings. Start places the text
 * element first and the extra buffer elements after it in the vertical scroll. Touches routed to
 * this page go to that scroll.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsCreditsMenu : SettingsHorizontalScrollElement
{
    [SerializeField] private Text scrollText;
    [SerializeField] private List<CreditsVecticalListelement> bufferElementList;
    [SerializeField] private VerticalScroll verticalScroll;

    private void Start()
    {
        LocalizationManager.instance.onLanguageChange += ReloadText;
        ReloadText();

        List<ScrollListElement> tempList = new List<ScrollListElement>();
        tempList.Add(scrollText.GetComponent<ScrollListElement>());
        bufferElementList.ForEach(b => tempList.Add(b));
        verticalScroll.SetElements(tempList);
    }

    private void OnDestroy()
    {
        LocalizationManager.instance.onLanguageChange -= ReloadText;
    }

    private void ReloadText()
    {
        // A coroutine cannot be started on an inactive object, so the reload is skipped then.
        // OnEnable loads the text again once the object becomes active.
        if(this.gameObject.activeInHierarchy)
        StartCoroutine(LocalizationManager.instance.GetLocalizedValueAsync("endGameCredits", value =>
        {
            scrollText.text = ParseCreditsString(value);
            // Marks the layout dirty because the new text can change the element's height.
            UnityEngine.UI.LayoutRebuilder.MarkLayoutForRebuild(scrollText.rectTransform);
        }));
        
    }

    private void OnEnable()
    {
        ReloadText();
    }

    public override void PassTouchToVertical(Touch touch)
    {
        verticalScroll.HandleTouch(touch);
    }


    /// <summary>
    /// Needs a non-empty string, because index 0 is read before the loop. A '/' closes the current
    /// colored heading and switches to plain text. A '/' met in plain text is dropped. The next
    /// newline after a '/' is replaced by a blank line and opens a new heading. A character equal
    /// to the one before it is copied without this processing. Example: "Team/Alice\nArt/Bob"
    /// becomes
    /// "&lt;size=24&gt;&lt;color=#6BB1C6&gt;Team&lt;/color&gt;&lt;/size&gt;\nAlice\n\n&lt;size=24&gt;&lt;color=#6BB1C6&gt;Art&lt;/color&gt;&lt;/size&gt;\nBob".
    /// </summary>
    private string ParseCreditsString(string rawString)
    {
        string fmtString = "" + rawString[0];
        char last = rawString[0];
        bool inRichText = true;
        for (int i = 1; i < rawString.Length; i++)
        {
            char c = rawString[i];
            if (c == last)
            {
                fmtString += c;
            }
            else
            {
                switch (c)
                {
                    case '\n':
                        {
                            if(!inRichText)
                            {
                                fmtString += "\n\n<size=24><color=#6BB1C6>";
                                inRichText = true;
                            }
                            
                            else
                            {
                                fmtString += c;
                            }
                        }

                        break;

                    case '/':
                        {
                            if(inRichText)
                            {
                                fmtString += "</color></size>\n";
                                inRichText = false;
                            }
                        }
                        break;

                    default:
                        fmtString += c;
                        break;
                }
            }
            last = c;
        }
        // The first heading's opening tags are added here, since the loop only opens tags after a
        // newline.
        fmtString = "<size=24><color=#6BB1C6>" + fmtString;
        // Closes the last heading if the text ended without a '/'.
        if (inRichText)
        {
            fmtString += "</color></size>\n";
        }
        return fmtString;
    }
}
