/*
 * Loops a shooting hint while the object is active. For the mouse, a pressed and an unpressed
 * image are stacked and dragged together from start to end. The pressed image then fades before
 * the unpressed one. For the controller, the stick circle is pulled from the centre to
 * endPositionController, controllerPressX fades in and is held, then all three images fade out.
 * Timing uses real time, so the hint runs with Time.timeScale at zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialAnimationsShoot : TutorialAnimations
{
    [SerializeField] private float fadeTime = 0.4f;
    [SerializeField] private float moveTime = 1.5f;
    [SerializeField] private float delayBetweenPress = 0.4f;
    [SerializeField] private float delayTime = 1f;
    /// <summary>
    /// How long the controller hint holds before fading. With the defaults the controller cycle is
    /// 0.4 + 1.5 + 0.4 + 1.6 + 0.4 + 1 = 5.3 s.
    /// </summary>
    [SerializeField] private float delayHoldController = 1.6f;
    [SerializeField] private Image mouseNoPress = null;
    [SerializeField] private Image mousePressedLeft = null;
    /// <summary>
    /// Both mouse images move together between these anchored positions.
    /// </summary>
    [SerializeField] private Vector2 mouseStartPosition = Vector2.zero;
    [SerializeField] private Vector2 mouseEndPosition = Vector2.zero;

    [SerializeField] private Image controllerPressX = null;
    [SerializeField] private Image controllerL1Circle = null;
    [SerializeField] private Image controllerL1Background = null;
    [SerializeField] private Vector2 endPositionController = Vector2.zero;

    protected override IEnumerator AnimateMouse()
    {
        mouseAnimation.gameObject.SetActive(true);

        while (gameObject.activeInHierarchy)
        {
            // Both mouse images share one position throughout the cycle, so they always overlap.
            mouseNoPress.rectTransform.anchoredPosition = mousePressedLeft.rectTransform.anchoredPosition = mouseStartPosition;
            mouseNoPress.color = mousePressedLeft.color = noColor;

            float animtTime = fadeTime;
            float startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                // Only the pressed image fades in. The unpressed one stays transparent until the
                // drag starts.
                mousePressedLeft.color =
                    Color.Lerp(noColor, fullColor, (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }

            mousePressedLeft.color = fullColor;

            animtTime = moveTime;
            // The unpressed image turns opaque as the drag starts, so it is still showing once the
            // pressed image fades.
            mouseNoPress.color = fullColor;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                mousePressedLeft.rectTransform.anchoredPosition = mouseNoPress.rectTransform.anchoredPosition = Vector2.Lerp(mouseStartPosition, mouseEndPosition, (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }

            // Snaps to the end, because the lerp's last frame falls short of t = 1.
            mousePressedLeft.rectTransform.anchoredPosition = mouseNoPress.rectTransform.anchoredPosition = mouseEndPosition;

            animtTime = fadeTime;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                mousePressedLeft.color =
                    Color.Lerp(fullColor, noColor, (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }
            mousePressedLeft.color = noColor;

            // With the defaults the mouse cycle is 0.4 + 1.5 + 0.4 + 0.4 + 0.4 + 1 = 4.1 s.
            yield return new WaitForSecondsRealtime(delayBetweenPress);

            animtTime = fadeTime;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                mouseNoPress.color =
                    Color.Lerp(fullColor, noColor, (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }
            mouseNoPress.color = noColor;

            yield return new WaitForSecondsRealtime(delayTime);
            mouseNoPress.rectTransform.anchoredPosition = mousePressedLeft.rectTransform.anchoredPosition = mouseStartPosition;
        }
    }

    protected override IEnumerator AnimateController()
    {
        controllerAnimation.gameObject.SetActive(true);

        while (gameObject.activeInHierarchy)
        {
            // The circle and background fade in together. controllerPressX stays hidden until the
            // circle reaches its end position.
            controllerL1Background.color = controllerL1Circle.color = noColor;
            controllerPressX.color = noColor;
            controllerL1Circle.rectTransform.anchoredPosition = Vector2.zero;

            float animtTime = fadeTime;
            float startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                controllerL1Circle.color = controllerL1Background.color =
                    Color.Lerp(noColor, fullColor, (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }

            controllerL1Circle.color = controllerL1Background.color = fullColor;
            mouseNoPress.color = fullColor;

            animtTime = moveTime;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                // With moveTime 1.5, at 0.75 s the circle is halfway between the centre and
                // endPositionController.
                controllerL1Circle.rectTransform.anchoredPosition = Vector2.Lerp(Vector2.zero, endPositionController,
                    (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }
            controllerL1Circle.rectTransform.anchoredPosition = endPositionController;

            animtTime = fadeTime;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                controllerPressX.color =
                    Color.Lerp(noColor, fullColor, (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }

            // The pulled circle and controllerPressX stay fully shown for delayHoldController
            // seconds.
            yield return new WaitForSecondsRealtime(delayHoldController);

            animtTime = fadeTime;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                // The chained assignment fades all three controller images with one colour.
                controllerL1Circle.color = controllerL1Background.color = controllerPressX.color =
                    Color.Lerp(fullColor, noColor, (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }
            controllerL1Circle.color = controllerL1Background.color = controllerPressX.color =noColor;

            yield return new WaitForSecondsRealtime(delayTime);
        }
    }
}
