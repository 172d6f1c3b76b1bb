/*
 * Animates a level-select button with unscaled time, so it keeps playing while the game is paused.
 * Its arrow images are scaled: show grows them from 0 to 1, and active and inactive swing them
 * between -1 and 1, where a negative scale mirrors them. Show and hide also fade the canvas group.
 * Arrow scaling and fading keep separate coroutine handles, so each call cancels only the running
 * animation of the same kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectZoomButton : AnimatedButtons
{
    [SerializeField]
    private Image[] arrows;
    [SerializeField]
    private CanvasGroup canvasGroup;
    Coroutine coroutine;
    Coroutine fadeCoroutine;
    [SerializeField]
    private Button button;

    public override void AnimateToActive(Action callback = null)
    {
        if (coroutine != null)
            StopCoroutine(coroutine);
        
        // Going from -1 to 1 passes through zero halfway, at t = 0.5, so the arrows shrink and
        // reappear flipped.
        coroutine = StartCoroutine(animateArrows(-1, 1, 0.7f,0));
    }

    public override void AnimateShow(Action callback = null)
    {
        this.gameObject.SetActive(true);
        if (coroutine != null)
            StopCoroutine(coroutine);
        // The 0.6 s delay lets the fade get under way before the arrows start growing.
        coroutine = StartCoroutine(animateArrows(0, 1, 0.7f,0.6f));
        if (fadeCoroutine != null)
            StopCoroutine(fadeCoroutine);
        fadeCoroutine = StartCoroutine(fadeButton(0, 1, 0.7f));
    }

    public override void AnimateHide(Action callback = null)
    {
        // An inactive object can't start coroutines, so hiding it is a no-op.
        if (!this.gameObject.activeInHierarchy)
            return;
        if (coroutine != null)
            StopCoroutine(coroutine);
        coroutine = StartCoroutine(animateArrows(1,0, 0.7f,0));
        if(fadeCoroutine!=null)
            StopCoroutine(fadeCoroutine);
        // Deactivation waits for the fade to finish.
        fadeCoroutine = StartCoroutine(fadeButton(1, 0, 0.7f, () => {this.gameObject.SetActive(false); }));
    }

    public override void AnimateToInactive(Action callback = null)
    {
        if (coroutine != null)
            StopCoroutine(coroutine);
        coroutine = StartCoroutine(animateArrows(1, -1, 0.7f,0));
    }
    
    private IEnumerator animateArrows(float scaleFrom, float scaleTo, float animTime,float delay = 0)
    {
        yield return new WaitForSecondsRealtime(delay);
        float t = 0;
        float startTime = Time.unscaledTime;
        // t is updated after the yield, so the first frame draws scaleFrom. Once t reaches 1 the
        // loop stops, and the exact end scale is written afterwards because the last lerp may fall
        // short of it.
        while (t < 1)
        {
            float scale = Mathf.Lerp(scaleFrom, scaleTo, t);
            for (int i = 0; i < arrows.Length; i++)
            {
                arrows[i].rectTransform.localScale = Vector2.one * scale;
            }
            yield return null;
            t = (Time.unscaledTime - startTime) / animTime;
        }
        for (int i = 0; i < arrows.Length; i++)
        {
            arrows[i].rectTransform.localScale = Vector2.one * scaleTo;
        }
    }
    private IEnumerator fadeButton(float fadeStart, float fadeEnd, float animTime, Action callback = null)
    {
        float t = 0;
        float startTime = Time.unscaledTime;
        while (t < 1)
        {
            canvasGroup.alpha = Mathf.Lerp(fadeStart, fadeEnd, t);
            yield return null;
            t = (Time.unscaledTime - startTime) / animTime;
        }
        canvasGroup.alpha = fadeEnd;
        callback?.Invoke();
    }

    public override Button GetButton()
    {
        return button;
    }
}
