/*
 * Keeps the particle systems toggle button in step with the saved preference: enabling the button
 * shows the stored state, and clicking it flips the preference, plays or stops the scene's
 * particles through GraphicSettingsManager, saves, and redraws the button.
 */
using UnityEngine;

namespace Belbelia
{
    public class ButtonForParticlesSystem : ToggleButton
    {
        private void OnEnable()
        {
            SetButton();
        }
        
        public void ToggleParticlesSystem()
        {
            GamePrefManager.ToggleParticlesSystem();
            GraphicSettingsManager.instance.ToggleParticlesSystem(GamePrefManager.GetParticlesSystemEnabled());
            GamePrefManager.SaveGame();
            
            SetButton();
        }
        
        private void SetButton()
        {
            if (GamePrefManager.GetParticlesSystemEnabled())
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
