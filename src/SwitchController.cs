/*
 * Handles a switch that drives the carrying mechanism: each press asks the mechanism for a result
 * and picks the animation, sound and ball penalty from it. A beeping loop runs after a result of
 * 1. It is paused and resumed with the in-game menu through the MenuSwitch event, which is
 * unsubscribed in OnDestroy.
 */
using UnityEngine;

public class SwitchController : BaseSwitchController
{

    private const string BEEPING_SOUND = "event:/Props/Button_Beeping";


    [SerializeField] private TheBall ball = null;
    [SerializeField] private CarryingMechanismController carryingMechanism = null;

    /// <summary>
    /// Holds the beep started for result 1, so that result 0, ResetState and OnDestroy can stop it.
    /// </summary>
    private FMOD.Studio.EventInstance beepingEventInstance;

    protected override void Start()
    {
        base.Start();

        PlayOnAnimation();

        InGameGui.MenuSwitch += MenuSwitch;
    }

    private void MenuSwitch(bool paused) => beepingEventInstance.setPaused(paused);

    private void OnDestroy()
    {
        beepingEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        InGameGui.MenuSwitch -= MenuSwitch;
    }

    protected override void SwitchPressed()
    {
        // Only -1, 0 and 1 are handled. Any other value leaves the switch unchanged.
        int resultState = carryingMechanism.switchPressed();
        switch (resultState)
        {
            case -1:
                {
                    PlayOnAnimation();
                    ball.SetUnLuckyShot();
                    // The golfer receives -1 stroke for activating the switch incorrectly. 
                    ball.IsExtraUnlucky = true;
                    // We count +1 Wrong switch, like mislucky shot.
                    AchievementManager.instance.TryToTriggerAchievement(AchievementManager.AchievementID.ButtonHitBarrels);
                }
                break;
            case 0:
                {
                    PlayOffAnimation();
                    beepingEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                }
                break;
            case 1:
                {
                    PlaySwitchingAnimation();
                    beepingEventInstance = PlaySoundEvent(BEEPING_SOUND);
                }
                break;
        }
    }

    public override void ResetState()
    {
        // The mechanism is put back first, then the switch animation and sound.
        carryingMechanism.SetInitialPosition();
        PlayOnAnimation();
        beepingEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

}
