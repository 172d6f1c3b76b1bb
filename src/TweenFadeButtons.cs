/*
 * A button that slides and fades at the same time. Showing it activates the object, tweens it from
 * activePos + posOffset to activePos and fades its CanvasGroup from 0 to 1. Hiding runs the same
 * steps in reverse and deactivates the object when the fade ends. Both the tween and the fade last
 * 0.6 s; the fade uses unscaled time, and each call stops the previous fade. AnimateToActive and
 * AnimateToInactive do nothing here.
 */
using System;
using VeldeFen.GolfClubWasteland;
using UnityEngine; 
using UnityEngine.UI; 

public class TweenFadeButtons : AnimatedButtons
{
    [SerializeField]
    public TweenPos tween;
    [SerializeField]
    public Vector2 activePos;
    [SerializeField]
    public Vector2 posOffset;
    [SerializeField] private CanvasGroup canvasGroup;

    private Coroutine fadeCoroutine;
    [SerializeField] private Button button;

    readonly float animateTime = 0.6f;

    public override Button GetButton()
    {
        return button;
    }

    public override void AnimateToActive(Action callback = null)
    {
    }

    public override void AnimateShow(Action callback = null)
    {
        // Activated first, because Unity cannot start a coroutine on an inactive object.
        gameObject.SetActive(true);
        tween.from = new Vector2((activePos + posOffset).x, (activePos + posOffset).y);
        tween.to = activePos;
        tween.time = animateTime;
        // The callback is passed to the tween only; the fade runs separately and has no callback.
        tween.Play(callback);

        if (fadeCoroutine != null)
            StopCoroutine(fadeCoroutine);
        fadeCoroutine = StartCoroutine(fadeInOut(true));
    }

    public override void AnimateHide(Action callback = null)
    {
        // Returns early when the object is already hidden, and in that case the callback is never
        // called.
        if (!gameObject.activeInHierarchy)
            return;
        tween.from = activePos;
        tween.to = new Vector2((activePos + posOffset).x, (activePos + posOffset).y);
        tween.time = animateTime;
        tween.Play(callback);
        if (fadeCoroutine != null)
            StopCoroutine(fadeCoroutine);
        fadeCoroutine = StartCoroutine(fadeInOut(false));
    }

    public override void AnimateToInactive(Action callback = null)
    {
    }

    /// <summary>
    /// Moves alpha linearly between the two ends over animateTime, then sets the exact end value.
    /// Example: 0.3 s into a fade-in, alpha is 0.5.
    /// </summary>
    private System.Collections.IEnumerator fadeInOut(bool fadeIn)
    {

        float startTime = Time.unscaledTime;
        float rate = 0f;

        float startfade, endfade;
        if (fadeIn)
        {
            startfade = 0;
            endfade = 1;
        }
        else
        {
            startfade = 1;
            endfade = 0;
        }

        while (rate <= 1)
        {
            canvasGroup.alpha = Mathf.Lerp(startfade, endfade, rate);
            yield return null;
            rate = (Time.unscaledTime - startTime) / animateTime;
        }

        canvasGroup.alpha = endfade;
        // The object is deactivated only after the fade ends, so a show that interrupts a hide
        // leaves the object active.
        if (!fadeIn)
            gameObject.SetActive(false);
    }
}
