/*
 * Sets the rect to 1600 wide with a height matching the screen's aspect, for example 900 on a
 * 1920x1080 screen.
 */
using UnityEngine;

public class ResizePanel : MonoBehaviour
{
    private void Start()
    {
        GetComponent<RectTransform>().sizeDelta = new Vector2(1600f, (float)Screen.height / (float)Screen.width * 1600f);
    }
}
