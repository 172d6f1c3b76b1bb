using UnityEngine;
using VeldeFen.GolfClubWasteland;

/// <summary>
/// The menu scene: the title (SelectMode); once the player has passed it, the choice of a game
/// mode if none is chosen yet, then the story splash of the last played level with the level
/// scroll.
/// </summary>
public class MainMenu : MonoBehaviour
{
    public static MainMenu instance;

    public static bool IS_START_UP = true;

    [SerializeField]
    private SelectMode selectMode;

    private void Awake()
    {
        instance = this;
        ChooseGameModePanel.GameModeShow += OnGameModeShow;
    }

    private void OnDestroy()
    {
        ChooseGameModePanel.GameModeShow -= OnGameModeShow;
    }

    private void Start()
    {
        FadeInMain();
    }

    public void Restart()
    {
        IS_START_UP = true;
        DontDestroyCanvas.ResetingGame();
    }

    public void FadeInMain()
    {
        selectMode.gameObject.SetActive(true);
        selectMode.FadeInContent(OnTitlePassed);
    }

    private void OnTitlePassed()
    {
        selectMode.FadeOutContent();
        if (GamePrefManager.IsBallsTypeSelected())
        {
            ShowLevelSelect();
        }
        else
        {
            FindObjectOfType<ChooseGameModePanel>(true).Show();
        }
    }

    private void OnGameModeShow(bool shown)
    {
        if (!shown)
        {
            ShowLevelSelect();
        }
    }

    private void ShowLevelSelect()
    {
        InGameGui.instance.SetUpStorySplash(true, GamePrefManager.GetLastPlayedLevel());
    }
}
