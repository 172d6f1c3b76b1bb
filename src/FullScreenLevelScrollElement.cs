/*
 * One carousel entry: it shows the localized story and title for its stored level, and when
 * clicked it starts the radio, plays a menu sound and reports its level through the callback given
 * in SetUp. Text is reloaded on setup, on enable, on language change and whenever the level is
 * reassigned.
 */
using System;
using VeldeFen.GolfClubWasteland;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

public class FullScreenLevelScrollElement : ScrollListElement
{
    [SerializeField] Text storyText;

    [SerializeField] Text levelTitle;

    [SerializeField] RectTransform content;

    const string MENU_4 = "event:/UI/Menu_Button_4";

    private int level;

    private Action<int> closeAction;

    public void SetUp(int level, Action<int> closeAction)
    {
        this.level = level;
        this.closeAction = closeAction;
        ReloadText();
    }


    private void OnEnable()
    {
        ReloadText();
    }

    void Start()
    {
        LocalizationManager.instance.onLanguageChange += ReloadText;
    }

    void OnDestroy()
    {
        LocalizationManager.instance.onLanguageChange -= ReloadText;
    }

    public void ReloadText()
    {
        // Keys come from the level: the story key is StoryLevel plus the number, e.g. StoryLevel3,
        // and the title key is that level's file name.
        storyText.text = LocalizationManager.instance.GetLocalizedValue("StoryLevel" + level.ToString());
        levelTitle.text = LocalizationManager.instance.GetLocalizedValue(GameManager.Levels[level].FileName);
        Debug.Log("<color=green>Reloading</color>");
    }

    public void ReloadText(int level)
    {
        this.level = level;
        ReloadText();
    }

    public override void Clicked()
    {
        Radio.instance.StartRadio();

        EventInstance clickEvent = RuntimeManager.CreateInstance(MENU_4);
        // Released straight after starting, so FMOD frees the instance once the sound has
        // finished.
        clickEvent.start();
        clickEvent.release();

        closeAction?.Invoke(level);
    }

    public void EnableButton(bool enable)
    {
    }
}
