using UnityEngine;

public class ShootLineArrowIndicator : MonoBehaviour
{
    public void SetArrow(float fillPerc, float angle, float zoomFactor)
    {
    }
}
