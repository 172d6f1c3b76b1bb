using UnityEngine;
using VeldeFen.GolfClubWasteland;

/// <summary>
/// The menu scene: the title (SelectMode) and, once the player has passed it, the story splash of
/// the last played level with the level scroll.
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
    }

    private void Start()
    {
        FadeInMain();
    }

    public void Restart()
    {
        IS_START_UP = true;
        GameManager.instance.OpenMenuScene();
    }

    public void FadeInMain()
    {
        selectMode.gameObject.SetActive(true);
        selectMode.FadeInContent(ShowLevelSelect);
    }

    private void ShowLevelSelect()
    {
        selectMode.FadeOutContent();
        InGameGui.instance.SetUpStorySplash(true, GamePrefManager.GetLastPlayedLevel());
    }
}
