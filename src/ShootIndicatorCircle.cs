/*
 * Draws the radial part of the shot indicator: its scale follows the clamped fill over the zoom
 * factor, and its filled arc follows the shot angle.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShootIndicatorCircle : MonoBehaviour
{
    [SerializeField] Image circleMask;
    float angle;

    float fillPercentage;
    private Orentation orentation;

    public void SetUp(float fillPercentage, float fillAngle, float zoomFactor)
    {

        angle = fillAngle;
        this.fillPercentage = Mathf.Clamp(fillPercentage, 0, .98f);
        // The orientation must be set before SetUp, which reads it. On the left the angle is
        // mirrored, e.g. 120 becomes 60, giving a fillAmount of 60/360, about 0.17.
        if (orentation == Orentation.LEFT)
        {
            angle = 180 - angle;
            circleMask.fillOrigin = 3;
            circleMask.fillClockwise = true;
        }
        else
        {
            circleMask.fillOrigin = 1;
            circleMask.fillClockwise = false;
        }
        transform.localScale = Vector3.one * this.fillPercentage / zoomFactor;
        circleMask.fillAmount = angle / 360;
        
    }


    public enum Orentation { LEFT, RIGHT }
    public void SetToLeft()
    {
        orentation = Orentation.LEFT;
    }

    public void SetToRight()
    {
        orentation = Orentation.RIGHT;
    }
}
