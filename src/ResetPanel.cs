/*
 * Shows a confirmation panel for wiping saved level progress, with a toggle that chooses whether
 * the tutorial shows again afterwards. ShowResetPanel keeps the current toggle value, turns the
 * toggle off, fades the panel in and disables the settings panel behind it. Close puts the kept
 * value back and re-enables the settings panel. ResetProgress reports the net score of played
 * levels to analytics, stops the radio and clears stored progress. It then saves the tutorial
 * choice, pushes levels to the cloud, restarts the main menu and hides the panel.
 */
using VeldeFen.GolfClubWasteland;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class ResetPanel : FadePanel
{
    [SerializeField] private SettingsPanel settingsPanel;
    [SerializeField] private GameObject syncTextWarning;
    [SerializeField] private ToggleButton enableTutorialButton;
    private bool enableTutorial;

    public void ShowResetPanel()
    {
        // The value is kept before being forced to false, so the panel always opens with the
        // toggle off and Close can restore the earlier value.
        _tempEnableTutorial = enableTutorial;
        enableTutorial = false;
        AnayliticManager.ReportScreenVisit("reset_panel");
        syncTextWarning.SetActive(false);
        gameObject.SetActive(true);
        FadeInContent(null);
        settingsPanel.enabled = false;
        enableTutorial = false;
        UpdateButtonState();
    }

    private bool _tempEnableTutorial;
    public void ResetProgress()
    {
        int totalNetScore = 0;
        int playedLevelCount = 0;
        for(int i = 0; i < GameManager.instance.GetSceneListItems().Count; i++)
        {
            int score = GameManager.instance.GetLevelScore(GameManager.instance.GetSceneListItems()[i].FileName);
            int netScore = score - GameManager.instance.GetSceneListItems()[i].Pair;
            // Levels with a score of 0 count as unplayed and add nothing. For example, score 5 on
            // a pair of 4 adds +1, and score 3 on a pair of 4 adds -1.
            totalNetScore += score != 0 ? netScore : 0;
            if(score != 0)
            {
                playedLevelCount += 1;
            }
        }
        AnayliticManager.ReportGameProgresReset(totalNetScore, playedLevelCount);
        Radio.instance.StopRadio();
        GamePrefManager.ResetGameProgress(GameManager.Levels.Select(p => p.FileName).ToList());
        // Runs after the progress reset so that the toggle value chosen on this panel is what gets
        // stored.
        GamePrefManager.SetShowTutorial(enableTutorial);
        CloudSyncManager.instance.SetAllLevesToCloud();
        MainMenu.instance.Restart();
        gameObject.SetActive(false);
    }

    public void Close()
    {
        // Undoes any toggling done while the panel was open, because nothing was saved.
        enableTutorial = _tempEnableTutorial;
        settingsPanel.enabled = true;
        gameObject.SetActive(false);
    }

    public void EnableTutorialButton()
    {
        enableTutorial = !enableTutorial;
        UpdateButtonState();
    }

    private void UpdateButtonState()
    {
        if(enableTutorial)
            enableTutorialButton.SetEnabled();
        else
            enableTutorialButton.SetDisabled();
    }
}
