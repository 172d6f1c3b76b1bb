/*
 * Each frame, eight UI lines are placed at screen-fraction borders taken from CameraController:
 * the first four use its border ratios, the second four its first-area ratios. Horizontal lines
 * are stretched to the full screen width and vertical ones to the full height, keeping their own
 * thickness. Most ratios are constants, but the bottom inner line reads the instance field
 * firstBottomRatio. Because of that field, Update needs the CameraController found in Start, so
 * one must exist in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugCameraLines : MonoBehaviour
{
    [SerializeField]
    private Image topLine;
    [SerializeField]
    private Image botLine;
    [SerializeField]
    private Image leftLine;
    [SerializeField]
    private Image rightLine;

    [SerializeField]
    private Image topLine2;
    [SerializeField]
    private Image botLine2;
    [SerializeField]
    private Image leftLine2;
    [SerializeField]
    private Image rightLine2;

    private CameraController cameraController;


    private void Start()
    {
        cameraController = FindObjectOfType<CameraController>();
    }

    private void Update()
    {
        // Screen.width / 2 is integer division, so an odd width such as 1081 centres the line at x
        // 540.
        topLine.rectTransform.anchoredPosition = new Vector2(Screen.width / 2, Screen.height * CameraController.TOP_BORDER_RATIO);
        botLine.rectTransform.anchoredPosition = new Vector2(Screen.width / 2, Screen.height * CameraController.BOTTOM_BORDER_RATIO);
        leftLine.rectTransform.anchoredPosition = new Vector2(Screen.width * CameraController.LEFT_BORDER_RATIO, Screen.height / 2);
        rightLine.rectTransform.anchoredPosition = new Vector2(Screen.width * CameraController.RIGHT_BORDER_RATIO, Screen.height / 2);

        // One assignment sizes both lines. Only the long side follows the screen, and the
        // thickness stays as set on the line itself.
        botLine.rectTransform.sizeDelta = topLine.rectTransform.sizeDelta = new Vector2(Screen.width, topLine.rectTransform.sizeDelta.y);
        rightLine.rectTransform.sizeDelta = leftLine.rectTransform.sizeDelta = new Vector2(leftLine.rectTransform.sizeDelta.x, Screen.height);


        topLine2.rectTransform.anchoredPosition = new Vector2(Screen.width / 2, Screen.height * CameraController.FIRST_TOP_RATIO);
        botLine2.rectTransform.anchoredPosition = new Vector2(Screen.width / 2, Screen.height * cameraController.firstBottomRatio);
        leftLine2.rectTransform.anchoredPosition = new Vector2(Screen.width * CameraController.FIRST_LEFT_RATIO, Screen.height / 2);
        rightLine2.rectTransform.anchoredPosition = new Vector2(Screen.width * CameraController.FIRST_RIGHT_RATIO, Screen.height / 2);

        botLine2.rectTransform.sizeDelta = topLine2.rectTransform.sizeDelta = new Vector2(Screen.width, topLine2.rectTransform.sizeDelta.y);
        rightLine2.rectTransform.sizeDelta = leftLine2.rectTransform.sizeDelta = new Vector2(leftLine2.rectTransform.sizeDelta.x, Screen.height);
    }
}
