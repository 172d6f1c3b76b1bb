/*
 * Sizes a fill image to a whole number of dots along the shot direction and mirrors it for
 * left-facing shots.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShootArrowDottedLine : MonoBehaviour
{
    readonly int maxDots = 11;
    readonly float singleLenght = 24;

    [SerializeField] Image fillImage;

    public void SetDottedLenght(float fillPerc, float zoomFactor)
    {
        // Example: fill 0.5 at zoom 1 gives 5.5 dots, truncated to 5, so a width of 120.
        var noOfdots = (int)(Mathf.Clamp(fillPerc, 0 , 1) * maxDots / zoomFactor);
        fillImage.rectTransform.sizeDelta = new Vector2(noOfdots * singleLenght, fillImage.rectTransform.sizeDelta.y);
    }

    public void SetToRight()
    {
        fillImage.rectTransform.eulerAngles = new Vector3(0, 0, 0);
    }

    public void SetToLeft()
    {
        fillImage.rectTransform.eulerAngles = new Vector3(0, 180, 0);

    }
}
