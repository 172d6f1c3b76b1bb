/*
 * Settings page scroller that always snaps full screen. SetButtons hands its serialized rects to
 * the base class, and the getters expose content and viewport geometry.
 */
using UnityEngine;

public class SettingsHorizontalScroll : SwipeScrollHorizontal
{
    [SerializeField] private RectTransform[] allButtons; 
    public void SetButtons()
    {
        buttonRects = allButtons;
    }

    protected override bool IsFullscreenAndSnap()
    {
        return true;
    }

    public Vector2 GetContentPos()
    {
        return content.anchoredPosition;
    }

    public Vector2 GetContentSize()
    {
        return content.sizeDelta;
    }

    public Vector2 GetRectSize()
    {
        return rectTransform.sizeDelta;
    }
}
