/*
 * Runs the game's opening panel. Start either plays the intro animation or shows the title texts
 * at once, based on a saved preference. The first FadeIn after startup runs a timed sequence
 * instead of a plain fade: an optional demo video, the epilepsy warning, then the disclaimer.
 * During the warning the intro animator is frozen, and afterwards control passes to a "press any
 * key" screen. The callback given to FadeIn is stored and later attached to the intro animation's
 * end, so the caller continues only once the animation finishes.
 */
using FMODUnity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectMode : FadePanel
{
    [SerializeField]
    private CanvasGroup disclamer;
    [SerializeField]
    private CanvasGroup disclamerBckg;
    [SerializeField]
    private CanvasGroup epilepsy;
    [SerializeField]
    private CanvasGroup QuateviaLogo;
    [SerializeField]
    private IntroAnimation introAnim;
    [SerializeField]
    private PressAnyKeyToContinue pressAnyKeyToContinueScreen;
    [SerializeField]
    private FadeInOutText text1;
    [SerializeField]
    private FadeInOutText text2;
    [SerializeField]
    private GameObject textGameObject;
    [SerializeField]
    private VideoPlayerUtility videoPosDisclaimer;
    [SerializeField]
    private IntroAnimSoundCntroller introAnimSoundCntroller;
    private Action callback;

    void Start()
    {
        this.fadeTime = 0.5f;

        if(GamePrefManager.GetShouldPlayIntro())
        {
            introAnim.gameObject.SetActive(true);
            introAnim.animator.SetBool("PlayIntro", true);
        }
        else
        {
            textGameObject.gameObject.SetActive(true);
            text1.FadeInInstant();
            text2.FadeInInstant();
            introAnim.gameObject.SetActive(false);
        }
    }

    protected override IEnumerator FadeIn(Action callback = null)
    {
        AnayliticManager.ReportScreenVisit("intro_panel");
        Utils.TurnOffIntroIfNecesarry();
        GamePrefManager.ClearScoreForRateUs();
        if (MainMenu.IS_START_UP)
        {
            // Clearing the static flag makes this sequence run only once; later fade-ins take the
            // base path.
            MainMenu.IS_START_UP = false;
            float disclamersfadeTime = 2;

            QuateviaLogo.gameObject.SetActive(false);
            // A speed of 0 holds the intro animation still behind the warnings.
            introAnim.animator.speed = 0;

            if(Utils.IsDemoBuild() && AchievementManager.instance.platformTarget== SocialPlatformTarget.Steam)//(pc demo build)
            {
                videoPosDisclaimer.Play("1.GCW_Comercial_V01_Coming_Soon", "mp4");
                yield return new WaitForEndOfFrame();
                // Waits one frame before polling, then blocks until the video player reports the
                // state CheckVideoState checks for.
                yield return new WaitUntil(() => videoPosDisclaimer.CheckVideoState());

            }
            // The background fade is not awaited, so it runs alongside the warning. The warning
            // timeline is 2 s in, 3 s held and 2 s out, and the disclaimer repeats that, about 14
            // s in total.
            StartCoroutine(FadeInElement(disclamerBckg, 0, 1, fadeTime));
            yield return StartCoroutine(FadeInElement(epilepsy, 0, 1, disclamersfadeTime));
            yield return new WaitForSecondsRealtime(3);
            yield return StartCoroutine(FadeInElement(epilepsy, 1, 0, disclamersfadeTime));
            if (GamePrefManager.GetShouldPlayIntro())
            {
                introAnimSoundCntroller.gameObject.SetActive(true);
            }
            introAnim.animator.speed = 1;
            yield return StartCoroutine(FadeInElement(disclamer, 0, 1, disclamersfadeTime));
            yield return new WaitForSecondsRealtime(3);

            StartCoroutine(FadeInElement(disclamerBckg, 1, 0, fadeTime));
            yield return StartCoroutine(FadeInElement(disclamer, 1, 0, disclamersfadeTime));
            // When the intro is playing, its end opens the any-key screen. Otherwise the animation
            // is started with PlayIntro off, its end leads straight to the caller, and the any-key
            // screen opens after three frames.
            if (introAnim.gameObject.activeInHierarchy)
            {
                introAnim.onAnimationFinished = ShowAnyKeyScreen;
            }
            else
            {
                introAnim.onAnimationFinished = callback;
                introAnim.animator.SetBool("PlayIntro", false);
                introAnim.gameObject.SetActive(true);
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                ///show "press any key"
                ShowAnyKeyScreen();
            }
            disclamer.gameObject.SetActive(false);
            // Set by hand because the base FadeIn, which would normally mark the panel visible, is
            // skipped on this path.
            isVisible = true;
            this.callback = callback;
        }
        else
        {
            yield return StartCoroutine(base.FadeIn(callback));
        }
    }

    public void ShowAnyKeyScreen()
    {
        pressAnyKeyToContinueScreen.pressAnyKeyCallback = AnyKeyPressed;
        pressAnyKeyToContinueScreen.gameObject.SetActive(true);
        // Pauses the animator until a key is pressed.
        introAnim.animator.speed = 0;
    }

    public void AnyKeyPressed()
    {
        // Hands the stored callback to the animation's end, then resumes playback from the
        // trigger.
        introAnim.onAnimationFinished = callback;
        introAnim.animator.SetTrigger("PressAnyKey");
        introAnim.animator.speed = 1;
        text1.FadeOutText();
        text2.FadeOutText();
    }

    protected override IEnumerator FadeOut(Action callback = null)
    {
        // The base fade runs without the callback, so the callback fires only after the fade and
        // just before deactivation.
        yield return StartCoroutine(base.FadeOut());
        callback?.Invoke();
        this.gameObject.SetActive(false);
    }
}
