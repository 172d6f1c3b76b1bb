/*
 * Plays the end-game sequence in two independent parts started by callers. StartEndGameLines types
 * nine localized lines letter by letter so that they fit a given time. SetUpScrollCredits tweens
 * the credits text upward. When the scroll ends, the last played level is reset to 0, a logo fades
 * in, and after a wait level 0 loads through the story splash, with the artbook panel shown first
 * when firstTimeFinish was true.
 */
using System.Collections;
using System.Collections.Generic;
using VeldeFen.GolfClubWasteland;
using UnityEngine;
using UnityEngine.UI;

public class EngGameCreditsText : MonoBehaviour {
    [SerializeField]
    Text endGame;

    [SerializeField]
    Text scrollCredits;

    readonly string endGameLineKey = "GameEnd";

    List<string> endGameLines;
    public const string endGameCreditsKey = "endGameCredits";

    readonly float lineFadeoutTime = 1f;
    readonly float delatBeforeFadout = 1f;
    readonly float delatAfterFadout = 0.35f;

    float delayBetweenLetters;

    Coroutine endScrollCoroutineFinish;

    [SerializeField]
    CanvasGroup logoCanvas;

    bool shouldLoadArtbook;

    public void StartEndGameLines(float time, bool firstTimeFinish) {
        shouldLoadArtbook = firstTimeFinish;
        gameObject.SetActive(true);
        endGameLines = new List<string>();
        // Reads the keys GameEnd0 to GameEnd8.
        for (int i = 0; i < 9; i++) {
            endGameLines.Add(LocalizationManager.instance.GetLocalizedValue(endGameLineKey + i.ToString()));
        }

        CalculateSpeed(time);

        StartCoroutine(animateText());
    }

    /// <summary>
    /// Counts only characters other than spaces and newlines, because only those get a wait in
    /// animateText.
    /// </summary>
    void CalculateSpeed(float totalTime) {
        int count = 0;
        for (int i = 0; i < endGameLines.Count; i++) {
            for (int k = 0; k < endGameLines[i].Length; k++) {
                if (!endGameLines[i][k].Equals(' ')) {
                    if (!endGameLines[i][k].Equals('\n')) {
                        count++;
                    }
                }
            }
        }

        // Each line has a fixed cost of 1 + 1 + 0.35 = 2.35 s, and the rest of the budget is split
        // across the letters; for example, with 60 s, 9 lines and 300 letters, (60 - 21.15) / 300
        // ≈ 0.13 s per letter. The extra 4.5 s after the last line is not part of this sum.
        delayBetweenLetters = (totalTime - endGameLines.Count * (delatBeforeFadout + lineFadeoutTime + delatAfterFadout)) / count;
        VeldeFen.Debug.Log.D("COUNT =" + count.ToString());
    }

    IEnumerator animateText() {
        endGame.gameObject.SetActive(true);
        for (int i = 0; i < endGameLines.Count; i++) {
            endGame.text = "";
            // Restores full alpha at once after the previous line's fade-out.
            endGame.CrossFadeAlpha(1f, 0f, true);
            for (int k = 0; k < endGameLines[i].Length; k++) {
                // Spaces and newlines are appended with no pause.
                endGame.text += endGameLines[i][k].ToString();
                if (!endGameLines[i][k].Equals(' ')) {
                    if (!endGameLines[i][k].Equals('\n')) {
                        yield return new WaitForSeconds(delayBetweenLetters);
                    }
                }
            }

            yield return new WaitForSeconds(delatBeforeFadout);
            if (i == endGameLines.Count - 1) {
                yield return new WaitForSeconds(4.5f);
            }

            endGame.CrossFadeAlpha(0f, lineFadeoutTime, true);

            // Waits out the fade and then a short gap before the next line starts.
            yield return new WaitForSeconds(lineFadeoutTime + delatAfterFadout);
        }

        endGame.gameObject.SetActive(false);
    }

    public void SetUpScrollCredits(float time) {
        scrollCredits.gameObject.SetActive(true);
        scrollCredits.text = LocalizationManager.instance.GetLocalizedValue(endGameCreditsKey);
        // The layout is rebuilt first so that sizeDelta reflects the new credits text before it is
        // used for the tween distance.
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollCredits.rectTransform);

        TweenPos tween = scrollCredits.GetComponent<TweenPos>();

        tween.from = Vector2.zero;
        // Scrolls up by twice the text height plus 400; for example, a 1500-unit text moves 3400
        // units.
        tween.to = Vector2.up * (scrollCredits.rectTransform.sizeDelta.y * 2f + 400f);
        tween.time = time;

        tween.Play(ScrolCreditsEnd);
    }

    public void ScrolCreditsEnd() {
        GamePrefManager.SetLastPlayedLevel(0);
        // The handle is kept so that LoadFirstLevel can stop this coroutine.
        endScrollCoroutineFinish = StartCoroutine(afterEndCorutine());
    }

    void LoadFirstLevel() {
        if (endScrollCoroutineFinish != null) {
            StopCoroutine(endScrollCoroutineFinish);
        }

        // Hides the logo again before the splash appears.
        logoCanvas.alpha = 0f;
        if (shouldLoadArtbook) {
            InGameGui.instance.ShowArtbookPanel(() => {
                InGameGui.instance.SetUpStorySplash(true, 0, () => {
                    GameManager.instance.LoadLevel(0);
                }, ColorConsts.MenuColor.dark);
            });
        } else {
            InGameGui.instance.SetUpStorySplash(true, 0, () => {
                GameManager.instance.LoadLevel(0);
            }, ColorConsts.MenuColor.dark);
        }

        gameObject.SetActive(false);
    }

    IEnumerator afterEndCorutine() {
        scrollCredits.gameObject.SetActive(false);

        float p = 0f;
        float startTime = Time.time;
        // p is the fraction of 1.2 s that has passed; for example, at 0.6 s the alpha is 0.5.
        while (p < 1f) {
            logoCanvas.alpha = Mathf.Lerp(0f, 1f, p);
            yield return null;
            p = (Time.time - startTime) / 1.2f;
        }

        // The loop exits once p reaches 1 without writing that last value, so full alpha is set
        // here.
        logoCanvas.alpha = 1f;

        yield return new WaitForSeconds(5f);

        LoadFirstLevel();
    }
}
