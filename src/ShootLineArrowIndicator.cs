/*
 * Rotates the arrow to the aim angle and moves it out along that angle. A fuller shot moves it
 * farther, and zooming in pulls it closer.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShootLineArrowIndicator : MonoBehaviour
{
    readonly int maxDots = 11;
    readonly float singleLenght = 24;

    [SerializeField] Image arrowImage;

    public void SetArrow(float fillPerc, float angle, float zoomFactor)
    {
        // With a fill of 0.5 and a zoom of 2, the distance is 0.5 × 11 × 24 / 2 = 66.
        var lenght = Mathf.Clamp(fillPerc, 0, 1) * maxDots * singleLenght / zoomFactor;
        arrowImage.rectTransform.localEulerAngles = new Vector3(0, 0, angle);
        arrowImage.rectTransform.anchoredPosition = Quaternion.Euler(0, 0, angle) * new Vector3(lenght, 0, 0);
    }
}
