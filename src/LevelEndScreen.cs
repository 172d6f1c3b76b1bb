/*
 * Shows the results screen at the end of a level. It lists the current and best score against the
 * level's Pair value, how many wiki unlock thresholds the best score meets, the level number and
 * the localized level name. It then fades in over half a second of real time. In demo builds the
 * last level swaps the next-level button for a reset-progress button, rewires explicit navigation
 * and plays a video. LevelEndShow reports true on show and false on hide, and Show and Hide share
 * one coroutine handle so a new fade cancels the running one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VeldeFen.GolfClubWasteland;
using UnityEngine;
using UnityEngine.UI;

public class LevelEndScreen : MonoBehaviour
{
    [SerializeField]
    private Text scoreText;
    [SerializeField]
    private Text bestScoreText;
    [SerializeField]
    private Text wikiText;
    [SerializeField]
    private Text levelName;
    [SerializeField]
    private Text levelIndex;
    [SerializeField]
    private Button resetLevelButton;
    [SerializeField]
    private Button wikiButton;
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private Image modeImage;
    [SerializeField]
    private Sprite ironModeSprite;
    [SerializeField]
    private Sprite challengeModeSprite;
    [SerializeField]
    private Button nextLevelButton;
    [SerializeField]
    private Button resetProgressButton;
    Coroutine coroutine;
    public static event Action<bool> LevelEndShow;
    [SerializeField]
    private VideoPlayerUtility videoPlayer;

    public void Show()
    {
        #region "Reset progress button for last level of SPECIAL DEMO BUILD"
        // In a demo build only the last level changes the start button here; earlier demo levels
        // keep theirs, and the button visibility is set further down.
        if (Utils.IsDemoBuild() && GameManager.instance.GetCurrentLevelIndex() == GameManager.Levels.Count - 1)
        {
            GetComponent<UIPanelNavigation>().ChangeStartButton(resetProgressButton.gameObject);
        }
        else if(!Utils.IsDemoBuild())
        {
            nextLevelButton.gameObject.SetActive(true);
            resetProgressButton.gameObject.SetActive(false);
            GetComponent<UIPanelNavigation>().ChangeStartButton(nextLevelButton.gameObject);
        }
        #endregion
        modeImage.sprite = GamePrefManager.IsIronModeSelected() ? ironModeSprite : challengeModeSprite;
        canvasGroup.alpha = 0;
        canvasGroup.interactable = true;
        // Iron mode disallows retrying, so the reset button is made non-interactable.
        resetLevelButton.interactable = !GamePrefManager.IsIronModeSelected();
        this.gameObject.SetActive(true);
        if (Utils.IsDemoBuild() && GameManager.instance.GetCurrentLevelIndex() == GameManager.Levels.Count - 1)
        {
            videoPlayer.Play("2.GCW_WIshlist","mp4");
        }
        LevelEndShow?.Invoke(true);
        int pairScore = GameManager.instance.GetCurrentLevel().Pair;
        int currenScore = GameManager.instance.GetLevelScore(GameManager.instance.GetCurrentLevel().FileName);
        int bestScore = GameManager.instance.GetBestLevelScore(GameManager.instance.GetCurrentLevel().FileName);

        int current_wikiScore = 0;
        int max_wikiScore = 0;

        // A threshold of zero or less means the level lacks that unlock, so it counts toward
        // neither total. Lower scores are better: with WikiUnlock1 = 5, WikiUnlock2 = 3 and a best
        // score of 4, only the first counts, giving "1 / 2".
        if (GameManager.instance.GetCurrentLevel().WikiUnlock1 > 0)
        {
            if (bestScore <= GameManager.instance.GetCurrentLevel().WikiUnlock1)
            {
                current_wikiScore++;
            }
            max_wikiScore++;
        }
        if (GameManager.instance.GetCurrentLevel().WikiUnlock2 > 0)
        {
            if (bestScore <= GameManager.instance.GetCurrentLevel().WikiUnlock2)
            {
                current_wikiScore++;
            }
            max_wikiScore++;
        }
        Debug.Log("Lvl index "+ GameManager.instance.GetCurrentLevelIndex().ToString());
        Debug.Log("Last Lvl index " + (GameManager.Levels.Count-1).ToString());

        if (Utils.IsDemoBuild())
        {
            if (GameManager.instance.GetCurrentLevelIndex() == GameManager.Levels.Count - 1)
            {
                Debug.Log("Is demo build "+ Utils.IsDemoBuild());
                Debug.Log("Last Level ? "+(GameManager.instance.GetCurrentLevelIndex() == GameManager.Levels.Count - 1));

                // Explicit navigation links the side buttons to whichever middle button is
                // visible, so controller focus never lands on a hidden one.
                resetLevelButton.navigation = new Navigation() { mode = Navigation.Mode.Explicit, selectOnRight = resetProgressButton, selectOnDown = resetProgressButton };
                wikiButton.navigation = new Navigation() { mode = Navigation.Mode.Explicit, selectOnLeft = resetProgressButton, selectOnUp = resetProgressButton };
                nextLevelButton.gameObject.SetActive(false);
                resetProgressButton.gameObject.SetActive(true);
            }
            else
            {
                resetLevelButton.navigation = new Navigation() { mode = Navigation.Mode.Explicit, selectOnRight = nextLevelButton, selectOnDown = nextLevelButton };
                wikiButton.navigation = new Navigation() { mode = Navigation.Mode.Explicit, selectOnLeft = nextLevelButton, selectOnUp = nextLevelButton };
                nextLevelButton.gameObject.SetActive(true);
                resetProgressButton.gameObject.SetActive(false);
            }
        }

        scoreText.text = "<b>" + currenScore + "</b>" + " / " + pairScore;
        bestScoreText.text = "<b>" + bestScore + "</b>" + " / " + pairScore;
        wikiText.text = "<b>" + current_wikiScore + "</b>" + " / " + max_wikiScore;

        // The index is zero-based, so level index 2 out of 5 levels shows as "3 / 5".
        levelIndex.text = "<b>" + (GameManager.instance.GetCurrentLevelIndex()+1).ToString() + "</b>" + " / " + GameManager.Levels.Count;
        levelName.text = LocalizationManager.instance.GetLocalizedValue(GameManager.instance.GetCurrentLevel().FileName);

        // Stops a fade already running so two coroutines don't fight over the alpha.
        if (coroutine != null)
            StopCoroutine(coroutine);

        coroutine = StartCoroutine(AnimateShowHide(1, null));
    }

    public void Hide()
    {
        // An inactive screen cannot start coroutines, and returning early also avoids raising
        // LevelEndShow(false) when nothing was shown.
        if (!this.gameObject.activeInHierarchy)
            return;
        canvasGroup.interactable = false;
        LevelEndShow?.Invoke(false);
        if (coroutine != null)
            StopCoroutine(coroutine);

        coroutine = StartCoroutine(AnimateShowHide(0, () =>
        {
            this.gameObject.SetActive(false);
        }));
    }

    /// <summary>
    /// Uses realtimeSinceStartup so the fade still runs when the time scale is zero. The loop ends
    /// before the ratio reaches 1, so the target alpha is set explicitly before the callback runs.
    /// </summary>
    private IEnumerator AnimateShowHide(float newAlpha, Action callback = null)
    {
        float animTime = 0.5f;
        float startTime = Time.realtimeSinceStartup;
        float startAlpha = canvasGroup.alpha;
        while (Time.realtimeSinceStartup - startTime < animTime)
        {
            canvasGroup.alpha = Mathf.Lerp(startAlpha, newAlpha, (Time.realtimeSinceStartup - startTime) / animTime);
            yield return null;
        }
        canvasGroup.alpha = newAlpha;
        callback?.Invoke();
    }
}
