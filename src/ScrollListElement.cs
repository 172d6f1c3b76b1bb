/*
 * A scroll list item built around its RectTransform: it gets and sets the anchored position and
 * size and tests screen points against the item. Clicked does nothing here.
 */
using UnityEngine;

public class ScrollListElement : MonoBehaviour
{
    public GameObject firstToFocus;

    private RectTransform rectTransform;

    /// <summary>
    /// Cached lazily on first use, so the methods work even before Awake.
    /// </summary>
    private RectTransform RectTransform
    {
        get
        {
            if (rectTransform == null)
                rectTransform = GetComponent<RectTransform>();
            return rectTransform;
        }
    }

    public virtual void Clicked()
    {
    }

    public Vector2 GetPosition()
    {
        return RectTransform.anchoredPosition;
    }

    public void SetPosition(Vector2 position)
    {
        RectTransform.anchoredPosition = position;
    }

    public Vector2 GetSize()
    {
        return RectTransform.sizeDelta;
    }

    /// <summary>
    /// Takes a Vector3; z is dropped when it is assigned to the Vector2 sizeDelta.
    /// </summary>
    public void SetSize(Vector3 size)
    {
        RectTransform.sizeDelta = size;
    }

    public bool IsInButton(Vector2 position)
    {
        // No camera is passed, which fits screen-space overlay canvases.
        return RectTransformUtility.RectangleContainsScreenPoint(RectTransform, position);
    }
}
