/*
 * Toggle button that flips the subtitle preference, saves it, notifies listeners, and redraws
 * itself from the stored setting whenever it is enabled or pressed.
 */
using System;

public class ButtonForSubtitles : ToggleButton
{
    public static event Action OnSubtitleSwitch;

    private void OnEnable()
    {
        SetButton();
    }

    public void SwitchSubtitles()
    {
        GamePrefManager.SwitchSubtitles();
        GamePrefManager.SaveGame();
        OnSubtitleSwitch?.Invoke();

        SetButton();
    }

    private void SetButton()
    {
        if (GamePrefManager.AreSubtitlesOn())
        {
            SetEnabled();
        }
        else
        {
            SetDisabled();
        }
    }
}
