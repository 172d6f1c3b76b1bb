/*
 * The zoomed-out level scroll. Refresh creates small elements up to the furthest level reached and
 * can be called again to add newly reached levels. Elements never get removed. SnapToElement can
 * play a click sound, and FadeIn and FadeOut fade the canvas group over 0.3 seconds of real time.
 */
using System;
using System.Collections;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using VeldeFen.GolfClubWasteland;

/// <summary>
/// The zoomed-out level scroll: a small element for each level reached, which hands its level to
/// the callback given in SetUp.
/// </summary>
public class SelectLevelScroll : SwipeScrollHorizontal
{
    const string MENU_4 = "event:/UI/Menu_Button_4";
    const float FADE_TIME = 0.3f;

    [SerializeField] FullScreenLevelScrollElement levelPrefab;
    [SerializeField] CanvasGroup canvasGroup;

    /// <summary>
    /// Every small element is made 300 by 300.
    /// </summary>
    private Vector3 elementSize = new Vector3(300, 300, 0);
    private Action<int> callback;
    /// <summary>
    /// The number of elements already created, so Refresh only adds the missing ones.
    /// </summary>
    private int levelCount;

    protected override bool IsFullscreenAndSnap() => false;

    public void SetUp(Action<int> callback)
    {
        this.callback = callback;
        Refresh();
    }

    public void Refresh()
    {
        var levels = GameManager.instance.GetSceneListItems();
        // Finds the index of the first level scoring 0. With scores [3, 5, 0, 0], reached is 2, so
        // elements 0 to 2 exist. With no zero, every level gets an element.
        int reached = levels.FindIndex(level => GameManager.instance.GetLevelScore(level.FileName) == 0);
        for (reached = reached < 0 ? levels.Count - 1 : reached; levelCount <= reached; levelCount++)
        {
            var listElement = Instantiate(levelPrefab);
            listElement.SetSize(elementSize);
            AddElements(listElement);
            listElement.gameObject.SetActive(true);
            listElement.SetUp(levelCount, callback);
        }
    }

    public void SnapToElement(int index, Action callback, bool playSound)
    {
        if (playSound)
        {
            // A one-shot sound: it is started, then released at once.
            EventInstance clickEvent = RuntimeManager.CreateInstance(MENU_4);
            clickEvent.start();
            clickEvent.release();
        }
        // Passes true to the base whatever playSound is.
        base.SnapToElement(index, callback, true);
    }

    public void FadeIn()
    {
        StartCoroutine(Fade(0f, 1f, null));
    }

    public void FadeOut(Action callback)
    {
        StartCoroutine(Fade(1f, 0f, callback));
    }

    private IEnumerator Fade(float from, float to, Action callback)
    {
        float startTime = Time.unscaledTime;
        // The rate is measured after each frame. With FADE_TIME 0.3, a frame at 0.33 s gives a
        // rate of 1.1 and ends the loop.
        for (float rate = 0f; rate <= 1f; rate = (Time.unscaledTime - startTime) / FADE_TIME)
        {
            canvasGroup.alpha = Mathf.Lerp(from, to, rate);
            yield return null;
        }
        // The last lerp may stop short of the target, so alpha is set to the exact end value.
        canvasGroup.alpha = to;
        callback?.Invoke();
    }
}
