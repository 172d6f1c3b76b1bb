/*
 * Toggles its own GameObject to show or hide a UI Text, and writes the localized strokes label
 * followed by score and pair in rich-text markup.
 */
using UnityEngine;
using UnityEngine.UI;


public class IngameScoreText : MonoBehaviour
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

    public void UpdateScore(int score, int pair)
    {
        // For score 3 and pair 4, this shows the label, then a bold 3, then a slash and a colored
        // 4.
        scoreText.text =
            LocalizationManager.instance.GetLocalizedValue("strokesLabel") 
            + " <size=26><b> "
            + score.ToString()
            + "</b> /<color=#6BB1C6> "
            + pair.ToString()
            + "</color></size>";
    }

}
