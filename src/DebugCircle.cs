/*
 * Sizes and places a UI element through its RectTransform. Each setter fetches the RectTransform
 * itself if Start has not run yet.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugCircle : MonoBehaviour
{
    RectTransform rectTransform;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    public void SetRadius(float radius)
    {
        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }
        // sizeDelta sets full width and height, so the element spans radius units across.
        rectTransform.sizeDelta = Vector2.one * radius;
    }

    public void SetPosition(Vector2 pos)
    {
        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }
        rectTransform.anchoredPosition = pos;
    }
}
