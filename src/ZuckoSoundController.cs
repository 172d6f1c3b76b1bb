/*
 * Plays the character's FMOD sound events, attached to this transform so they follow it. Most
 * sounds are one-shots, but four handles are kept: flight, walking, the aim tone and the latest
 * extra sound. They can be retuned or stopped, and are paused and resumed when
 * InGameGui.MenuSwitch reports a menu opening or closing. OnDestroy unsubscribes and fades those
 * four out.
 */
using VeldeFen.GolfClubWasteland.Gameplay.Zucko;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class ZuckoSoundController : MonoBehaviour, IZuckoSound
{
    private const string WALKING = "event:/Zucko/Golfer_Walking";
    private const string AIM = "event:/UI/Play_Angle_4_32";
    private const string BALANCING = "event:/Zucko/Balancing";
    private const string DANCING = "event:/Zucko/Dancing";

    //Looking around
    private const string SCRATCHING_BALLS = "event:/Zucko/Scratching_Balls";
    private const string TAPPING_LEGS = "event:/Zucko/Tapping_Legs";
    private const string LOOKING_AROUND = "event:/Zucko/Looking_Around";
    private const string STRETCHING_BACK = "event:/Golfer/Golfer_Rest_Idle_Stretch";

    private const string HAPPY = "event:/Zucko/Happy";
    private const string FRUSTRATED = "event:/Zucko/Frustrated";
    private const string HEY = "event:/Zucko/Hey";
    private const string EH = "event:/Zucko/Eh";

    [Space(10)]
    [SerializeField] private EventReference flight;
    [ParamRef]
    [SerializeField] private string flightParam;


    private const string SAND_SPLASH = "event:/Zucko/Golfer_Lands_Sand";

    private const string ZUCKO_BALL_SWING_STRONG = "event:/Zucko/Golfer_Main_Swing";
    private const string ZUCKO_BALL_SWING_PUTT_75 = "event:/Zucko/Golfer_Putt_Swing_0.75";
    private const string ZUCKO_BALL_SWING_PUTT_9 = "event:/Zucko/Golfer_Putt_Swing_0.9";
    private const string ZUCKO_BALL_SWING_PUTT_13 = "event:/Zucko/Golfer_Putt_Swing_1.3";
    private const string ZUCKO_BALL_PREPARE_TO_HIT = "event:/Zucko/Golfer_Squaring_Up";


    /// <summary>
    /// Ranges into which PlayGeiger maps the power value for the aim tone's volume and pitch.
    /// </summary>
    private const float MIN_VOL_LOW_PRIO = 0.2f;
    private const float MAX_VOL_LOW_PRIO = 0.7f;
    private const float MIN_SPEED_LOW_PRIO = 0.5f;
    private const float MAX_SPEED_LOW_PRIO = 1.5f;

    /// <summary>
    /// The only instances kept here; one-shots from PlaySoundEvent that are not stored are neither
    /// paused by MenuSwitch nor stopped in OnDestroy.
    /// </summary>
    private EventInstance flightInstance, walkingInstance, aimInstance, extraInstance;


    private void Start()
    {
        // Subscribed here and removed in OnDestroy, so the static event stops calling this
        // controller once it is destroyed.
        InGameGui.MenuSwitch += MenuSwitch;
    }

    private void OnDestroy()
    {
        InGameGui.MenuSwitch -= MenuSwitch;
        flightInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        extraInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        walkingInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        aimInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    private void MenuSwitch(bool opened)
    {
        if (opened)
        {
            aimInstance.setPaused(true);
            flightInstance.setPaused(true);
            walkingInstance.setPaused(true);
            extraInstance.setPaused(true);
        }
        else
        {
            aimInstance.setPaused(false);
            flightInstance.setPaused(false);
            walkingInstance.setPaused(false);
            extraInstance.setPaused(false);
        }
    }

    public void PlayStartFlight()
    {
        PlayInFlight();
    }

    public void PlayInFlight()
    {
        // The flight event starts with its parameter at 0 and the handle is kept, so
        // PlayFlightLanding can later set the same parameter to 1 on this instance.
        flightInstance = RuntimeManager.CreateInstance(flight);
        RuntimeManager.AttachInstanceToGameObject(flightInstance, transform);
        flightInstance.setParameterByName(flightParam, 0);
        flightInstance.start();
        flightInstance.release();
    }

    public void PlayFlightLanding(bool isLandingInSand)
    {
        // A sand landing adds a separate one-shot splash on top of the parameter change.
        flightInstance.setParameterByName(flightParam, 1);
        if(isLandingInSand)
        {
            PlaySoundEvent(SAND_SPLASH);
        }
    }

    public void StopWithoutLand()
    {
        flightInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void PlayStartWalking()
    {
        // Fading out the previous walking loop first keeps only one walking instance tracked and
        // playing.
        walkingInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        walkingInstance = RuntimeManager.CreateInstance(WALKING);
        RuntimeManager.AttachInstanceToGameObject(walkingInstance, transform);
        walkingInstance.start();
        walkingInstance.release();
    }

    public void PlayStopWalking()
    {
        walkingInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void PlaySwingToBallStrong()
    {
        PlaySoundEvent(ZUCKO_BALL_SWING_STRONG);
    }

    public void PlaySwingToBallPut()
    {
        Debug.Log("PLAY SOUND LOW SWING1");
        PlaySoundEvent(ZUCKO_BALL_SWING_PUTT_75);

    }

    public void PlaySwingToBallLowAngle()
    {
        Debug.Log("PLAY SOUND LOW SWING2");
        PlaySoundEvent(ZUCKO_BALL_SWING_PUTT_13);
    }

    public void PlaySwingToBallMedium()
    {
        Debug.Log("PLAY SOUND LOW SWING3");
        PlaySoundEvent(ZUCKO_BALL_SWING_PUTT_9);
    }

    public void PlayPrepareForShot()
    {
        PlaySoundEvent(ZUCKO_BALL_PREPARE_TO_HIT);
    }
    /////////////RADAR////////////

    public void StopGeiger()
    {
        aimInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    /// <summary>
    /// Meant to be called repeatedly while aiming: a new instance is created and started only when
    /// the current one is not playing; otherwise the running tone is just retuned.
    /// </summary>
    public void PlayGeiger(float power)
    {
        PLAYBACK_STATE playbackState;
        aimInstance.getPlaybackState(out playbackState);
        if (playbackState != PLAYBACK_STATE.PLAYING)
        {
            aimInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            aimInstance = RuntimeManager.CreateInstance(AIM);
        }
        // Power is not clamped. Example: power 0.5 gives volume 0.2 + 0.5 × 0.5 = 0.45 and pitch
        // 0.5 + 1.0 × 0.5 = 1.0.
        aimInstance.setVolume(MIN_VOL_LOW_PRIO + (MAX_VOL_LOW_PRIO - MIN_VOL_LOW_PRIO) * power);
        aimInstance.setPitch(MIN_SPEED_LOW_PRIO + (MAX_SPEED_LOW_PRIO - MIN_SPEED_LOW_PRIO) * power);
        // Volume and pitch are set before start, so a new tone begins at the requested level.
        if (playbackState != PLAYBACK_STATE.PLAYING)
        {
            aimInstance.start();
            aimInstance.release();
        }
    }
    ///////////EXTRAS/////////

    public void PlayHappyAnim()
    {
        PlayExtraSound(HAPPY);
    }

    public void PlayAngryAnim()
    {
        PlayExtraSound(FRUSTRATED);
    }

    public void PlayBalance()
    {
        PlayExtraSound(BALANCING);
    }

    public void Yell()
    {
        PlayExtraSound(HEY);
    }

    public void PlayScratching()
    {
        PlayExtraSound(SCRATCHING_BALLS);
    }

    public void PlayLookAround()
    {
        PlayExtraSound(LOOKING_AROUND);
    }

    public void PlayStretching()
    {
        PlayExtraSound(STRETCHING_BACK);
    }

    public void PlayDancing()
    {
        PlayExtraSound(DANCING);
    }

    public void PaySteps()
    {
        PlayExtraSound(TAPPING_LEGS);
    }

    public void PlayEh()
    {
        PlayExtraSound(EH);
    }

    private void PlayExtraSound(string eventName)
    {
        // Only the most recent extra sound is kept for pausing and stopping; starting another does
        // not stop the earlier one.
        extraInstance = PlaySoundEvent(eventName);
    }

    private EventInstance PlaySoundEvent(string eventName)
    {
        var instance = RuntimeManager.CreateInstance(eventName);
        RuntimeManager.AttachInstanceToGameObject(instance, transform);
        // Releasing right after start lets FMOD free the instance when it ends, while the returned
        // handle is still stored by PlayExtraSound.
        instance.start();
        instance.release();
        return instance;
    }
}
