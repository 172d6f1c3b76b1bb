/*
 * Mirrors the saved bloom preference on a toggle button, refreshing it each time the button is
 * enabled; a click flips the preference, applies the new value to the graphics settings, saves,
 * then redraws the button.
 */
namespace Belbelia 
{
    public class ButtonForBloom : ToggleButton   
    {
        private void OnEnable()
        {
            SetButton();
        }
        public void ToggleBloom()
        {
            GamePrefManager.ToggleBloom();
            GraphicSettingsManager.instance.ToggleBloom(GamePrefManager.GetBloomEnabled());
            GamePrefManager.SaveGame();
            SetButton();
        }
        private void SetButton()
        {
            if (GamePrefManager.GetBloomEnabled())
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
