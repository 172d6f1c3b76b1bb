/*
 * Keeps the vignette toggle button in step with the saved preference: enabling the button shows
 * the stored state, and clicking it flips the preference, applies it to the post-process volume
 * through GraphicSettingsManager, saves, and redraws the button.
 */
using UnityEngine;

namespace Belbelia
{
    public class ButtonForVignetteEffect : ToggleButton
    {
        private void OnEnable()
        {
            SetButton();
        }

        public void ToggleVignetteEffect()
        {
            GamePrefManager.ToggleVignetteEffect();
            GraphicSettingsManager.instance.ToggleVignetteEffect(GamePrefManager.GetVignetteEffectEnabled());
            GamePrefManager.SaveGame();
            
            SetButton();
        }

        private void SetButton()
        {
            if (GamePrefManager.GetVignetteEffectEnabled())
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
