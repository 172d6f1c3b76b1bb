using System;
using UnityEngine;
using UnityEngine.UI;
using VeldeFen.GolfClubWasteland;

/// <summary>
/// The splash of a level's story: its title and text, slid in from the side, with a button that
/// plays the level. At the end of the story, over the end scene, it starts that scene.
/// </summary>
public class StorySplashScreen : MonoBehaviour
{
    public static event Action<bool> SplashShown;

    public bool isEndDemo;

    [SerializeField] private RectTransform content;
    [SerializeField] private Text levelTitle;
    [SerializeField] private Text storyText;
    [SerializeField] private Button playButton;

    private int level;

    private void Awake()
    {
        playButton.onClick.AddListener(Confirm);
    }

    private void OnEnable()
    {
        SplashShown?.Invoke(true);
    }

    private void OnDisable()
    {
        SplashShown?.Invoke(false);
    }

    public void SetUp(int level, bool showButton)
    {
        this.level = level;
        levelTitle.text = LocalizationManager.instance.GetLocalizedValue(GameManager.Levels[level].FileName);
        storyText.text = LocalizationManager.instance.GetLocalizedValue("StoryLevel" + level);
        playButton.gameObject.SetActive(showButton);
    }

    /// <summary>
    /// -1 is off screen to the left, 0 in the middle, 1 off screen to the right.
    /// </summary>
    public void SetPos(float pos)
    {
        content.anchoredPosition = new Vector2(pos * Screen.width, content.anchoredPosition.y);
    }

    public void Select(Vector2 direction)
    {
        playButton.Select();
    }

    public void Confirm()
    {
        var endScene = FindObjectOfType<EndSceneController>();
        if (endScene != null && level == GameManager.Levels.Count - 1)
        {
            endScene.StartLevel(InGameGui.instance.OnCameraMenu, InGameGui.instance.OnCameraMenuFinis, InGameGui.instance.CameraPanFinished);
        }
        else if (playButton.gameObject.activeInHierarchy)
        {
            Radio.instance.StartRadio();
            InGameGui.instance.OnLevelSelect(level);
        }
    }
}
