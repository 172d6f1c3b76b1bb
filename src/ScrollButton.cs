/*
 * A hold-to-scroll button. A press snaps once to the next item. Holding for 0.7 seconds of real
 * time then calls scrollToNext every frame until release. A release after a long press calls
 * stopScrollToNext.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Action snapToNext, scrollToNext,stopScrollToNext;
    private const float PRESS_TIME = 0.7f;

    private float lastTimePressed;
    public Coroutine accelerate;
    private bool accelerating;
    [SerializeField] UnityEngine.UI.Button button;

    public void OnPointerDown(PointerEventData eventData)
    {
        // Unscaled time keeps the hold timing working while the game is paused.
        lastTimePressed = Time.unscaledTime;
        snapToNext?.Invoke();
        accelerate = StartCoroutine(ScrollToNext());
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        StopCoroutine(accelerate);
        accelerating = false;
        // A tap of 0.5 s only did the snap, since the coroutine was still waiting, so no stop is
        // sent.
        if (Time.unscaledTime - lastTimePressed >= PRESS_TIME)
            stopScrollToNext?.Invoke();
    }
    public UnityEngine.UI.Button GetButton() {
        return button;
    }

    private IEnumerator ScrollToNext()
    {
        yield return new WaitForSecondsRealtime(PRESS_TIME);
        accelerating = true;
        while (accelerating)
        {
            scrollToNext?.Invoke();
            yield return null;
        }

    }

}
