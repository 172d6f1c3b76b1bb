/*
 * Base class for UI panels that fade a CanvasGroup in and out using unscaled time. FadeInContent
 * and FadeOutContent set isVisible straight away, stop any fade still running and start a new one,
 * so each panel runs only one fade at a time. The content cannot be interacted with while it
 * fades. A fade-in activates the content first; a fade-out deactivates it at the end. The optional
 * callback runs after either fade.
 */
using System;
using System.Collections;
using Commons;
using UnityEngine;

public class FadePanel : MonoBehaviour
{
    [SerializeField]
    protected CanvasGroup fadeContent;
    [SerializeField]
    protected float fadeTime = 0.7f;

    private Coroutine fadeCoroutine;

    public bool isVisible { get; protected set; }

    protected virtual IEnumerator FadeIn(Action callback)
    {
        fadeContent.interactable = false;
        fadeContent.gameObject.SetActive(true);
        yield return FadeInElement(fadeContent, 0f, 1f, fadeTime);
        fadeContent.interactable = true;
        if (callback != null)
            callback();
    }

    protected virtual IEnumerator FadeOut(Action callback = null)
    {
        fadeContent.interactable = false;
        yield return FadeInElement(fadeContent, 1f, 0f, fadeTime);

        fadeContent.gameObject.SetActive(false);
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Moves alpha from fadeFrom to fadeTo by the share of fadeTime that has passed, one step at
    /// the end of each frame, then sets the exact target because the last step stops short of it.
    /// Example: with fadeTime 0.7, at 0.35 s a fade from 0 to 1 shows alpha 0.5. If fadeTime is 0,
    /// the first rate is 0/0 (NaN), the loop is skipped and alpha jumps straight to fadeTo.
    /// </summary>
    protected virtual IEnumerator FadeInElement(CanvasGroup canvasGroup, float fadeFrom, float fadeTo, float fadeTime, Action callback = null)
    {
        float StartTime = Time.unscaledTime;
        float rate = (Time.unscaledTime - StartTime) / fadeTime;
        while (rate <= 1f)
        {
            canvasGroup.alpha = Mathf.Lerp(fadeFrom, fadeTo, rate);
            yield return CommonConstants.WAIT_FOR_END_OF_FRAME;
            rate = (Time.unscaledTime - StartTime) / fadeTime;
        }
        canvasGroup.alpha = fadeTo;
        if (callback != null)
            callback();
    }

    public virtual void FadeInContent(Action callback = null)
    {
        isVisible = true;
        // Stopping the previous fade keeps an older fade-out from deactivating content that a new
        // fade-in has just shown. The stopped fade's callback never runs.
        if (fadeCoroutine != null)
            StopCoroutine(fadeCoroutine);
        fadeCoroutine = StartCoroutine(FadeIn(callback));
    }

    public virtual void FadeOutContent(Action callback = null)
    {
        isVisible = false;
        if (fadeCoroutine != null)
            StopCoroutine(fadeCoroutine);
        fadeCoroutine = StartCoroutine(FadeOut(callback));
    }
}
