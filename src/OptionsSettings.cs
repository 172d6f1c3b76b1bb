/*
 * The options page. Awake wires the volume, radio and sensitivity controls to their setters. Each
 * time the page is enabled, the controls are loaded from the saved preferences. The two toggle
 * methods flip a preference, save it and redraw the toggle from what was stored.
 */
using UnityEngine;

public class OptionsSettings : SettingsHorizontalScrollElement
{
    [SerializeField] private ScaleButtonSound soundScale;
    [SerializeField] private ScaleButtonSound radioScale;
    [SerializeField] private RadioButton radioButton;
    [SerializeField] private ScaleButtonSensitivity sensitivityScale;
    [SerializeField] private ToggleButton invertedControlsButton;
    [SerializeField] private ToggleButton windowsModeButton;

    private void Awake()
    {
        soundScale.posChange = SoundManager.SetVolume;
        // Radio.instance is looked up on each change, not once in Awake.
        radioScale.posChange = vol => Radio.instance.SetRadioVolume(vol);
        radioButton.stateChangeCallback = state =>
        {
            // The radio is stopped before it is marked disabled, and it is started only after it
            // is marked enabled.
            if (state == RadioButton.State.OFF) Radio.instance.StopRadio();
            Radio.instance.SetRadioEnabled(state == RadioButton.State.ON);
            if (state == RadioButton.State.ON) Radio.instance.StartRadio();
        };
        sensitivityScale.posChange = GamePrefManager.SetSensitivity;
    }

    /// <summary>
    /// Runs each time the page opens, so values changed elsewhere show up again.
    /// </summary>
    private void OnEnable()
    {
        soundScale.SetInitialValue(GamePrefManager.GetSoundVol());
        radioScale.SetInitialValue(GamePrefManager.GetRadioVol());
        radioButton.SetInicalState(GamePrefManager.IsRadioOn() ? RadioButton.State.ON : RadioButton.State.OFF);
        sensitivityScale.SetInitialValue(GamePrefManager.GetSensitivity());
        SetToggle(invertedControlsButton, GamePrefManager.AreControlsInverted());
        SetToggle(windowsModeButton, GamePrefManager.IsWindowsMode());
    }

    public void SwitchInvertedControls()
    {
        // The toggle is redrawn from the saved preference, so it shows what was stored.
        GamePrefManager.SwitchInvertedControls();
        GamePrefManager.SaveGame();
        SetToggle(invertedControlsButton, GamePrefManager.AreControlsInverted());
    }

    public void SwitchWindowsMode()
    {
        GamePrefManager.SwitchWindowsMode();
        // The new mode is applied to the window before it is saved.
        WindowsModeSetup.instance.SetWindowsMode(GamePrefManager.IsWindowsMode());
        GamePrefManager.SaveGame();
        SetToggle(windowsModeButton, GamePrefManager.IsWindowsMode());
    }

    private static void SetToggle(ToggleButton button, bool value)
    {
        if (value)
            button.SetEnabled();
        else
            button.SetDisabled();
    }
}
