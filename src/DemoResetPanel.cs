/*
 * Shows a confirmation panel for wiping game progress and carries out the wipe. ShowResetPanel
 * remembers which UI element had focus, fades this panel in, hides the object in `panel` and turns
 * the tutorial toggle off. Close undoes that and gives focus back. ResetProgress reports totals to
 * analytics, clears saved level progress, stores the tutorial choice, pushes all levels to cloud
 * sync and ends with DontDestroyCanvas.ResetingGame, which returns to the menu.
 */
using System.Linq;
using UnityEngine;
using VeldeFen;
using UnityEngine.UI;
using VeldeFen.GolfClubWasteland;
 

 
public class DemoResetPanel : FadePanel
{
    [SerializeField]
    GameObject panel;

    [SerializeField] GameObject syncTextWarning;

    [SerializeField] ToggleButton enableTutorialButton;

    Selectable lastSelectable;
    private bool enableTutorial = false;

    public void ShowResetPanel()
    {
        // When nothing is selected right now, the last selected object is used instead, so Close
        // still has something to give focus back to.
        var current = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        if (current != null)
            lastSelectable = current.GetComponent<Selectable>();
        else
        {
            var last = UnityEngine.EventSystems.EventSystem.current.lastSelectedGameObject;
            lastSelectable = last != null ? last.GetComponent<Selectable>() : null;
        }

        AnayliticManager.ReportScreenVisit("reset_panel");
        syncTextWarning.SetActive(false);
        gameObject.SetActive(true);
        FadeInContent();
        panel.SetActive(false);
        // The toggle always opens in the off state, whatever was chosen the last time the panel
        // was shown.
        enableTutorial = false;
        UpdateButtonState();
    }

    public void ResetProgress()
    {
        int collectedBadgesCount = 0;
        int completeLevelCount = 0;
        // Only levels with a nonzero stored score count as complete. For each of those, score
        // minus Pair is added to the badge total. Example: a score of 5 on a level with Pair 3
        // adds 2 badges and 1 completed level.
        for (int i = 0; i < GameManager.instance.GetSceneListItems().Count; i++)
        {
            var currentLevelScore = GameManager.instance.GetLevelScore(GameManager.instance.GetSceneListItems()[i].FileName) - GameManager.instance.GetSceneListItems()[i].Pair;
            collectedBadgesCount += GameManager.instance.GetLevelScore(GameManager.instance.GetSceneListItems()[i].FileName) != 0 ? currentLevelScore : 0;
            if (GameManager.instance.GetLevelScore(GameManager.instance.GetSceneListItems()[i].FileName) != 0)
                completeLevelCount++;
        }

        // Analytics are sent before the reset, while the stored scores still hold the progress
        // that is about to be erased.
        AnayliticManager.ReportGameProgresReset(collectedBadgesCount, completeLevelCount);

        Radio.instance.StopRadio();
        GamePrefManager.ResetGameProgress(GameManager.Levels.Select(p => p.FileName).ToList());
        GamePrefManager.SetShowTutorial(enableTutorial);
        CloudSyncManager.instance.SetAllLevesToCloud();
        // Runs last because it leaves the current scene for the menu; the saved state above must
        // already be written by then.
        DontDestroyCanvas.ResetingGame();
    }

    public void Close()
    {
        panel.SetActive(true);
        gameObject.SetActive(false);
        if (lastSelectable != null)
            lastSelectable.Select();
    }

    public void EnableTutorialButton()
    {
      
       // Only flips the pending choice; nothing is saved until ResetProgress runs.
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
