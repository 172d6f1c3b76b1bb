/*
 * Holds one zone's camera ratio, which the inspector keeps between 0 and 1 and defaults to one
 * third. The setter applies no such limit.
 */
using System;
using UnityEngine;

[Serializable]
public class WalkingZone : MonoBehaviour
{
    public static readonly float DEFAULT_VERTICAL_CAMERA_RATIO = 0.33333f;
    
    [Range(0, 1)]
    [SerializeField]
    private float verticalCameraRatio = DEFAULT_VERTICAL_CAMERA_RATIO;

    public float GetVerticalCameraRatio()
    {
        return verticalCameraRatio;
    }

    public void SetVerticalCameraRatio(float newRatio)
    {
        verticalCameraRatio = newRatio;
    }
}
