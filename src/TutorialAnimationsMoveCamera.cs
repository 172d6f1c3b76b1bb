/*
 * Loops a camera-move hint while the object is active. A mouse image, or a controller stick
 * circle, fades in, slides right, slides left, returns to its rest position and fades out. Each
 * phase computes t as elapsed time over the phase length and lerps a colour or position with it.
 * All timing uses realtimeSinceStartup and WaitForSecondsRealtime, so the hint keeps running when
 * Time.timeScale is zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialAnimationsMoveCamera : TutorialAnimations
{
    /// <summary>
    /// With the defaults, one cycle lasts about 6 s: 0.4 fade in, 0.75 right, 0.4 pause, 1.5 left,
    /// 0.4 pause, 0.75 back, 0.4 pause, 0.4 fade out and 1 wait.
    /// </summary>
    [SerializeField] private float fadeTime = 0.4f;
    [SerializeField] private float moveTime = 1.5f;
    [SerializeField] private float delayBetweenPress = 0.4f;
    [SerializeField] private float delayTime = 1f;

    [SerializeField] private Image mousePressRight = null;
    /// <summary>
    /// Anchored positions of the mouse image: rest, right end and left end.
    /// </summary>
    [SerializeField] private Vector2 mouseStartPosition = Vector2.zero;
    [SerializeField] private Vector2 mouseRightPosition = Vector2.zero;
    [SerializeField] private Vector2 mouseLeftPositon = Vector2.zero;

    [SerializeField] private Image controllerR1Circle = null;
    [SerializeField] private Image controllerR1Background = null;
    /// <summary>
    /// The controller circle rests at Vector2.zero and sweeps between these two ends.
    /// </summary>
    [SerializeField] private Vector2 leftEndPositionController = Vector2.zero;
    [SerializeField] private Vector2 rightEndPositionController = Vector2.zero;

    protected override IEnumerator AnimateMouse()
    {
        mouseAnimation.gameObject.SetActive(true);

        // Checked only once per cycle, but disabling the object ends the coroutine anyway.
        while (gameObject.activeInHierarchy)
        {
            // Every cycle starts at rest and fully transparent, whatever state the previous one
            // ended in.
            mousePressRight.rectTransform.anchoredPosition = mouseStartPosition;
            mousePressRight.color = noColor;

            float animtTime = fadeTime;
            float startTime = Time.realtimeSinceStartup;
            // With fadeTime 0.4, at 0.1 s t is 0.25 and the image is a quarter opaque.
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                mousePressRight.color =
                    Color.Lerp(noColor, fullColor, (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }

            mousePressRight.color = fullColor;

            // The outward and return legs each take half of moveTime, and the right-to-left sweep
            // takes the full moveTime.
            animtTime = moveTime / 2;
            mousePressRight.color = fullColor;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                mousePressRight.rectTransform.anchoredPosition = Vector2.Lerp(mouseStartPosition, mouseRightPosition,
                    (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }

            // A pause of delayBetweenPress follows each leg.
            yield return new WaitForSecondsRealtime(delayBetweenPress);

            animtTime = moveTime;
            mousePressRight.color = fullColor;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                mousePressRight.rectTransform.anchoredPosition = Vector2.Lerp(mouseRightPosition, mouseLeftPositon,
                    (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }

            yield return new WaitForSecondsRealtime(delayBetweenPress);

            animtTime = moveTime / 2;
            mousePressRight.color = fullColor;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                mousePressRight.rectTransform.anchoredPosition = Vector2.Lerp(mouseLeftPositon, mouseStartPosition,
                    (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }

            yield return new WaitForSecondsRealtime(delayBetweenPress);

            animtTime = fadeTime;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                mousePressRight.color =
                    Color.Lerp(fullColor, noColor, (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }
            mousePressRight.color = noColor;

            // The hint stays hidden for delayTime before the next cycle starts.
            yield return new WaitForSecondsRealtime(delayTime);
        }
    }

    protected override IEnumerator AnimateController()
    {
        controllerAnimation.gameObject.SetActive(true);

        while (gameObject.activeInHierarchy)
        {
            // The circle resets to the centre of its background.
            controllerR1Circle.rectTransform.anchoredPosition = Vector2.zero;
            // The background and circle share one colour, so they fade together, but only the
            // circle moves.
            controllerR1Background.color = controllerR1Circle.color = noColor;

            float animtTime = fadeTime;
            float startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                controllerR1Background.color = controllerR1Circle.color =
                    Color.Lerp(noColor, fullColor, (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }

            controllerR1Background.color = controllerR1Circle.color = fullColor;

            // Same leg timing as the mouse routine: half, full, then half of moveTime.
            animtTime = moveTime / 2;
            controllerR1Circle.color = fullColor;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                controllerR1Circle.rectTransform.anchoredPosition = Vector2.Lerp(Vector2.zero, rightEndPositionController,
                    (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }

            yield return new WaitForSecondsRealtime(delayBetweenPress);

            animtTime = moveTime;
            controllerR1Circle.color = fullColor;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                controllerR1Circle.rectTransform.anchoredPosition = Vector2.Lerp(rightEndPositionController, leftEndPositionController,
                    (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }

            yield return new WaitForSecondsRealtime(delayBetweenPress);

            animtTime = moveTime / 2;
            controllerR1Circle.color = fullColor;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                controllerR1Circle.rectTransform.anchoredPosition = Vector2.Lerp(leftEndPositionController, Vector2.zero,
                    (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }

            yield return new WaitForSecondsRealtime(delayBetweenPress);

            animtTime = fadeTime;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                controllerR1Background.color = controllerR1Circle.color =
                    Color.Lerp(fullColor, noColor, (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }
            // Forces full transparency, since the last lerp frame stops just below t = 1.
            controllerR1Background.color = controllerR1Circle.color = noColor;

            yield return new WaitForSecondsRealtime(delayTime);
        }
    }
}
