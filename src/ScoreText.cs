/*
 * Toggles its own GameObject and fills a two-line UI Text: the localized current-level label with
 * a one-based level number and name, then a smaller line with the strokes score and pair.
 */
using UnityEngine;
using UnityEngine.UI;


public class ScoreText : MonoBehaviour
{
    [SerializeField] Text scoreText;

    public void ShowScore()
    {
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void UpdateScore(int score, int pair, string levelName, int levelIndex)
    {
        // levelIndex is zero-based, so index 0 is shown as level 1.
        scoreText.text = 
            LocalizationManager.instance.GetLocalizedValue("currentLevelLabel")
            + "   "
            + (levelIndex + 1)
            + " - "
            + levelName 
            +"\n<size=14>"
            + LocalizationManager.instance.GetLocalizedValue("strokesLabel") 
            + "   "
            + score.ToString()
            + " /<color=#6BB1C6> "
            + pair.ToString()
            + "</color></size>";
        
    }


}
