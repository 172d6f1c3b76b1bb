/*
 * Fades an Image in from fully transparent when the object starts, and lets other code fade it out
 * or show it at once. Every CrossFadeAlpha call passes ignoreTimeScale true, so the fades keep
 * running while the game is paused.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FadeInOutText : MonoBehaviour
{

    [SerializeField]
    private Image fadeText; // текст который плавно выхходит
    [SerializeField]
    private float fadeInTime = 1.8f;
    [SerializeField]
    private float fadeOutDelayTime = 2f;
    [SerializeField]
    private float fadeOutTime = .5f;

    void Start () {

        // A duration of zero makes the image transparent at once, so the fade-in always starts
        // from invisible.
        fadeText.CrossFadeAlpha(0f, 0, true);
        StartCoroutine(fadeinText());
    }

    IEnumerator fadeinText(){
        fadeText.CrossFadeAlpha(1f, fadeInTime, true);
        yield return new WaitForSeconds(fadeInTime + fadeOutDelayTime);

    }

    public void FadeOutText()
    {
        fadeText.CrossFadeAlpha(0f, fadeOutTime, true);

    }

    public void FadeInInstant()
    {
        fadeText.CrossFadeAlpha(1f, 0f, true);

    }
}
