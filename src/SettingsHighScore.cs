/*
 * High-score page of the settings scroller. It builds one list row per scene item and shows the
 * total net score against pair, with a "+" when the total is positive. Start creates the rows and
 * subscribes to language and cloud-sync events. A sync toggles the object off and on so that
 * OnEnable rebuilds the rows and the total from stored scores. RefreshText recomputes only the
 * total label. Start counts every nonzero score except -100. OnEnable and RefreshText count only
 * scores above 0.
 */
using VeldeFen.GolfClubWasteland;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SettingsHighScore : SettingsHorizontalScrollElement
{
    [SerializeField] private VerticalScroll verticalScroll;
    [SerializeField] private HighScoreListElement prefab;
    [SerializeField] private Text totalScore;
    private List<HighScoreListElement> scoreEleemnts;

    private void Start()
    {
        int totalNetScore = 0;
        scoreEleemnts = new List<HighScoreListElement>();
        for(int i = 0; i < GameManager.instance.GetSceneListItems().Count; i++)
        {
            HighScoreListElement scoreElement = GameObject.Instantiate(prefab);
            scoreElement.SetUp(i, GameManager.instance.GetSceneListItems()[i]);
            scoreElement.gameObject.SetActive(true);
            verticalScroll.AddElements(scoreElement);
            scoreEleemnts.Add(scoreElement);

            int score = GameManager.instance.GetLevelScore(GameManager.instance.GetSceneListItems()[i].FileName);
            int netScore = score - GameManager.instance.GetSceneListItems()[i].Pair;
            bool played = score != 0;
            // A score of 0 is treated as unplayed and a score of -100 adds 0. For example, score 6
            // on a pair of 4 adds +2.
            totalNetScore += played ? (score == -100 ? 0 : netScore) : 0;
        }

        // A total of 0 or below is shown without a sign, so negative totals show their own minus.
        if(totalNetScore > 0)
        {
            totalScore.text = LocalizationManager.instance.GetLocalizedValue("TotalScoreLabel") + "   <size=38><b>+" + totalNetScore.ToString()+ "</b></size>";
        }
        else
        {
            totalScore.text = LocalizationManager.instance.GetLocalizedValue("TotalScoreLabel") + "   <size=38><b>" + totalNetScore.ToString() + "</b></size>";
        }

        LocalizationManager.instance.onLanguageChange += RefreshText;
        CloudSyncManager.instance.onCouldSyncedChange += RefreshOnSync;

    }

    private void OnDestroy()
    {
        LocalizationManager.instance.onLanguageChange -= RefreshText;
        CloudSyncManager.instance.onCouldSyncedChange -= RefreshOnSync;
    }

    /// <summary>
    /// Toggling active state makes Unity call OnEnable, which reapplies every row and the total
    /// after synced data arrives.
    /// </summary>
    private void RefreshOnSync()
    {
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    private void OnEnable()
    {
        // On the first activation OnEnable runs before Start, while the list is still null, so
        // Start alone fills the rows that first time.
        if(scoreEleemnts != null)
        {
            int currentScore = 0;
            for(int i = 0; i < scoreEleemnts.Count; i ++)
            {
                // Row i is set up again from scene item i, so the row list and the scene list must
                // stay in the same order and length.
                scoreEleemnts[i].SetUp(i, GameManager.instance.GetSceneListItems()[i]);
                if (GameManager.instance.GetLevelScore(GameManager.instance.GetSceneListItems()[i].FileName) > 0)
                {
                    currentScore += GameManager.instance.GetLevelScore(GameManager.instance.GetSceneListItems()[i].FileName) - GameManager.instance.GetSceneListItems()[i].Pair;
                }
            }

            if (currentScore > 0)
            {
                totalScore.text = LocalizationManager.instance.GetLocalizedValue("TotalScoreLabel") + "   <size=38><b>+" + currentScore.ToString() + "</b></size>";
            }
            else
            {
                totalScore.text = LocalizationManager.instance.GetLocalizedValue("TotalScoreLabel") + "   <size=38><b>" + currentScore.ToString() + "</b></size>";
            }
        }
    }

    public void RefreshText()
    {
        if(scoreEleemnts != null)
        {
            int currentScore = 0;
            for (int i = 0; i < scoreEleemnts.Count; i++)
            {
                if (GameManager.instance.GetLevelScore(GameManager.instance.GetSceneListItems()[i].FileName) > 0)
                {
                    currentScore += GameManager.instance.GetLevelScore(GameManager.instance.GetSceneListItems()[i].FileName) - GameManager.instance.GetSceneListItems()[i].Pair;
                }
            }

            if (currentScore > 0)
            {
                totalScore.text = LocalizationManager.instance.GetLocalizedValue("TotalScoreLabel") + "   <size=38><b>+" + currentScore.ToString() + "</b></size>";
            } else
            {
                totalScore.text = LocalizationManager.instance.GetLocalizedValue("TotalScoreLabel") + "   <size=38><b>" + currentScore.ToString() + "</b></size>";
            }
        }
    }

    public override void PassTouchToVertical(Touch touch)
    {
        verticalScroll.HandleTouch(touch);
    }
}
