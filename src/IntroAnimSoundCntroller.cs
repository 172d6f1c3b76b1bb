/*
 * Plays the opening-sequence FMOD event and keeps it in step with the intro. Start begins playback
 * 4000 ms into the timeline. SyncSound, given index 0 or 1, jumps the sound forward to 12600 or
 * 22000 ms if it lags behind, and never moves it back. The instance is static, so a second
 * component's Start replaces the shared handle. Disabling the component fades the sound out.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using VeldeFen.Debug;

public class IntroAnimSoundCntroller : MonoBehaviour
{
    private static EventInstance soundInstance;
    private const string OPENING_SEQUENCE = "event:/Opening/Sequence";


    void Start()
    {
        soundInstance = RuntimeManager.CreateInstance(OPENING_SEQUENCE);

        soundInstance.setTimelinePosition(4000);

        Log.D("OPENING SOUND!!");

        soundInstance.start();
        soundInstance.release();

    }

    internal int GetSoundTime()
    {
        soundInstance.getTimelinePosition(out int position);
        return position;
    }

    public void SyncSound(int syncIndex)
    {
        int current = GetSoundTime();
        if (syncIndex == 0 && current < 12600)
        {
            Log.D("Intro sound Out of sync!!");
            soundInstance.setTimelinePosition(12600);
        }
        if (syncIndex == 1 && current < 22000)
        {
            Log.D("Intro sound Out of sync!!");
            soundInstance.setTimelinePosition(22000);
        }
    }

    private void OnDisable()
    {
        soundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }



}
