/*
 * Keeps the color grading toggle button in step with the saved preference: enabling the button
 * shows the stored state, and clicking it flips the preference, applies it to the scene through
 * GraphicSettingsManager, saves, and redraws the button.
 */
using UnityEngine;

namespace Belbelia
{
    public class ButtonForColorGrading : ToggleButton
    {
        private void OnEnable()
        {
            SetButton();
        }

        /// <summary>
        /// Redraws only after the preference changes, so the button shows the new stored value.
        /// </summary>
        public void ToggleColorGrading()
        {
            GamePrefManager.ToggleColorGrading();
            GraphicSettingsManager.instance.ToggleColorGrading(GamePrefManager.GetColorGradingEnabled());
            GamePrefManager.SaveGame();

            SetButton();
        }

        private void SetButton()
        {
            if (GamePrefManager.GetColorGradingEnabled())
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
