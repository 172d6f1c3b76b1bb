/*
 * Keeps the grain toggle button in step with the saved preference: enabling the button shows the
 * stored state, and clicking it flips the preference, applies it to the camera through
 * GraphicSettingsManager, saves, and redraws the button.
 */
using UnityEngine;

namespace Belbelia
{
    public class ButtonForGrainEffect : ToggleButton
    {
        private void OnEnable()
        {
            SetButton();
        }
        
        /// <summary>
        /// The button is redrawn from the stored preference, not from whether grain actually ended
        /// up enabled.
        /// </summary>
        public void ToggleGrainEffect()
        {
            GamePrefManager.ToggleGrainEffect();
            GraphicSettingsManager.instance.ToggleGrainEffect(GamePrefManager.GetGrainEffectEnabled());
            GamePrefManager.SaveGame();

            SetButton();
        }
        
        private void SetButton()
        {
            if (GamePrefManager.GetGrainEffectEnabled())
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
