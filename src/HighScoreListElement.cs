/*
 * Fills one high-score row with a 1-based number, the localized level name, and the score minus
 * level.Pair.
 */
using UnityEngine;
using UnityEngine.UI;
using VeldeFen.GolfClubWasteland;

public class HighScoreListElement : ScrollListElement
{
    [SerializeField] private Text levelName;
    [SerializeField] private Text score;

    public void SetUp(int index, SceneListItem level)
    {
        levelName.text = (index + 1) + ". " + LocalizationManager.instance.GetLocalizedValue(level.FileName);
        int levelScore = GameManager.instance.GetLevelScore(level.FileName);
        int netScore = levelScore - level.Pair;
        // E.g. score 5 with Pair 4 shows "+1", 4 shows "0", 3 shows "-1"; a score of 0 or less
        // shows "-".
        score.text = levelScore > 0 ? (netScore > 0 ? "+" : "") + netScore : "-";
    }
}
