/*
 * Mirrors the saved chromatic aberration preference on a toggle button, refreshing it each time
 * the button is enabled; a click flips the preference, applies the new value to the graphics
 * settings, saves, then redraws the button.
 */
namespace Belbelia 
{
    public class ButtonForChromaticAberration : ToggleButton   
    {
        private void OnEnable()
        {
            SetButton();
        }

        public void ToggleChromaticAberration()
        {
            GamePrefManager.ToggleChromaticAberration();
            GraphicSettingsManager.instance.ToggleChromaticAberration(GamePrefManager.GetChromaticAberrationEnabled());
            GamePrefManager.SaveGame();
            SetButton();
        }
        private void SetButton()
        {
            if (GamePrefManager.GetChromaticAberrationEnabled())
            {
                SetEnabled();
            }
            else
            {
                SetDisabled();
            }
        }

    }
}
