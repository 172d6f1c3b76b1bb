/*
 * Plays a club song as a 3D FMOD event at this object's position and eases its low-pass parameter
 * to 1 when the door opens and to 0 when it closes. A broken glass forces the parameter to 1 and
 * locks it until ResetState. The volume follows the camera's menu offset.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;

public class SomaMusicController : ResetableGameObject
{
    [SerializeField]
    private SwitchDoorController switchDoorController;

    [SerializeField]
    private GlassController glassController;

    private bool glassBroken;

    private const string SONG_EVENT = "event:/Club/Repetition";
    private const string LOW_PASS_PARAM = "Club Low Pass";
    private FMOD.Studio.EventInstance instance;
    private Coroutine switchCoroutine;

    private void Start()
    {
        switchDoorController.openAction += OpenDoor;
        switchDoorController.closeAction += CloseDoor;
        glassController.glassBroken += GlassBroken;

        glassBroken = false;
        PlaySound();
        instance.setVolume(0f);
        instance.setParameterByName(LOW_PASS_PARAM, 0f);

        // Integer Random.Range excludes the upper bound, so playback starts between 42 and 64
        // seconds in.
        instance.setTimelinePosition(Random.Range(42, 65) * 1000);

        CameraController.MenuOffset += MenuOffset;
    }
    
    private void MenuOffset(float menuValue)
    {
        instance.setVolume(menuValue);
    }

   private void OnDestroy()
   {
       CameraController.MenuOffset -= MenuOffset;
       instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
   }
   
   public override void ResetState()
   {
       instance.setParameterByName(LOW_PASS_PARAM, 0f);
       glassBroken = false;
       
       instance.setTimelinePosition(Random.Range(42, 65) * 1000);
   }

    private void CloseDoor()
    {
        if (glassBroken)
        {
            return;
        }

        SwitchMusic(false);
    }

    private void OpenDoor()
    {
        SwitchMusic(true);
    }

    private void SwitchMusic(bool loud)
    {
        if (glassBroken)
        {
            return;
        }

        // Starts from the current value so that an interrupted animation continues from where it
        // stopped.
        instance.getParameterByName(LOW_PASS_PARAM, out var startParamValue);
        var endParamValue = loud ? 1 : 0;
        var deltaParam = endParamValue - startParamValue;

        if (switchCoroutine != null)
        {
            StopCoroutine(switchCoroutine);
        }

        // Any running switch is stopped first; closing waits 1.2 s before damping, while opening
        // starts at once.
        switchCoroutine = StartCoroutine(AnimateValue(0.5f, movePerc =>
        {
            instance.setParameterByName(LOW_PASS_PARAM, startParamValue + deltaParam * movePerc);
        }, () => { instance.setParameterByName(LOW_PASS_PARAM, endParamValue); },
            loud ? 0 : 1.2f));
    }

    private void GlassBroken()
    {
        // Called before the flag is set because SwitchMusic returns early once glassBroken is
        // true.
        SwitchMusic(true);
        glassBroken = true;
    }

    private static IEnumerator AnimateValue
    (float moveTime, System.Action<float> update, System.Action finished = null, float delay = 0)
    {
        if (delay != 0)
        {
            yield return new WaitForSeconds(delay);
        }

        var startTime = Time.time;
        var movePerc = 0f;
        // Uses scaled Time, so the animation halts while timeScale is zero; finished sets the
        // exact end value after the last eased step.
        while (movePerc <= 1f)
        {
            var perc = Commons.CommonConstants.SMOOTH_ANIMATION_CURVE.Evaluate(movePerc);
            update.Invoke(perc);
            yield return null;
            movePerc = (Time.time - startTime) / moveTime;
        }

        finished?.Invoke();
    }

    private void PlaySound()
    {
        #region FMOD

        instance = RuntimeManager.CreateInstance(SONG_EVENT);
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
        instance.start();
        // Releasing right after start lets FMOD free the event once it stops, while this handle
        // keeps controlling it until then.
        instance.release();

        #endregion
    }
}
