/*
 * Shows a panel for picking a play mode and locks or unlocks the iron mode button, which is usable
 * only once challenge mode is finished and the build is not a demo; this check reruns on Start and
 * on every enable. Each selection writes its setting through GamePrefManager, invokes
 * OnModeSelected and then closes the panel. Close hides it, brings back the in-game score and
 * raises GameModeShow with false, while Show raises it with true.
 */
using VeldeFen.Debug;
using VeldeFen.GolfClubWasteland;
using UnityEngine;
using UnityEngine.UI;

public class ChooseGameModePanel : MonoBehaviour {
    public static event System.Action<bool> GameModeShow;

    [SerializeField] ChooseGameModeButton ironModeButton;
    [SerializeField] Text unlockedText;
    [SerializeField] Text lockedText;

    /// <summary>
    /// Invoked after the mode setting is written and before Close runs, so listeners already see
    /// the new setting.
    /// </summary>
    public System.Action OnModeSelected;

    void Start() {
        UpdateChooseModePanel();
    }

    void OnEnable() {
        UpdateChooseModePanel();
    }

    public void UpdateChooseModePanel() {
        if (GamePrefManager.HasFinishedChallengeMode() && !Utils.IsDemoBuild()) {
            ironModeButton.interactable = true;
            lockedText.gameObject.SetActive(false);
            unlockedText.gameObject.SetActive(true);
        } else {
            ironModeButton.interactable = false;
            lockedText.gameObject.SetActive(true);
            unlockedText.gameObject.SetActive(false);
        }

        ironModeButton.SetInticColor();
    }

    public void SelectStoryMode() {
        GamePrefManager.SetSmartBalls(false);

        OnModeSelected?.Invoke();

        Close();
    }

    public void SelectChallengeMode() {
        GamePrefManager.SetSmartBalls(true);

        OnModeSelected?.Invoke();

        Close();
    }

    public void SetIronMode() {
        GamePrefManager.SetIronMode();

        OnModeSelected?.Invoke();

        Close();
    }

    public void Close() {
        gameObject.SetActive(false);
        InGameGui.instance.ShowIngameScore();
        GameModeShow(false);
    }

    public void Show() {
        gameObject.SetActive(true);
        GameModeShow(true);
    }
}
