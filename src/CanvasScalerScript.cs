/*
 * Keeps the CanvasScaler on this object matched to the screen, and keeps the same factor in a
 * static field that other scripts read. Below an aspect ratio of 2:1 the factor is screen width /
 * 1600. At 2:1 or wider it is 2 × height / 1600, so extra width adds no scale. Update recomputes
 * the factor whenever the screen size changes.
 */
using UnityEngine; 
using UnityEngine.UI; 

public class CanvasScalerScript : MonoBehaviour
{
    public const int DEFAULT_RESOLUTION = 1600;
    public const int DEFAULT_HEIGHT = 900;

    private const float MAX_ASPECT_RATIO = 2.0f;

    public static float scaleFactor = 1f;

    private float width;
    private float height;
    void Awake()
    {
        UpdateScaleFactor();
    }
    public void UpdateScaleFactor()
    {
        // Example: 1920×1080 (ratio 1.78) gives 1920 / 1600 = 1.2, while 2400×1000 (ratio 2.4)
        // gives 2 × 1000 / 1600 = 1.25.
        if (((float)Screen.width / Screen.height) < MAX_ASPECT_RATIO)
        {
            scaleFactor = Screen.width / (float)DEFAULT_RESOLUTION;
        }
        else
        {
            scaleFactor = MAX_ASPECT_RATIO * Screen.height / (float)DEFAULT_RESOLUTION;
        }

        GetComponent<CanvasScaler>().scaleFactor = scaleFactor;}
    
    void Update()
    {
        if (width != Screen.width || height != Screen.height)
        {
            width = Screen.width;
            height = Screen.height;
            UpdateScaleFactor();
        }
    }
}
