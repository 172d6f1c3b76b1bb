/*
 * Keeps one instance across scenes that applies the saved sound volume to the main, reverb and UI
 * FMOD buses at startup; SetVolume saves and applies a new level.
 */
using FMODUnity;
using FMOD.Studio;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private static SoundManager instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            SetStartSound();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public static void DestroySoundManager()
    {
        if (instance != null)
        {
            DestroyImmediate(instance);
        }
    }
    
    private void OnDestroy()
    {
        // Only the registered instance clears the static field, so destroying a duplicate leaves
        // it intact.
        if (instance == this)
        {
            instance = null;
        }
    }

    private static void SetStartSound()
    {
        SetFMODGlobalVolume(GamePrefManager.GetSoundVol());
    }

    public static void SetVolume(float vol)
    {
        GamePrefManager.SetSoundVol(vol);
        SetFMODGlobalVolume(vol);
    }
    
    private static void SetFMODGlobalVolume(float volume)
    {
        // All three buses receive the same level.
        var mainBus = RuntimeManager.GetBus("bus:/Main Audio");
        mainBus.setVolume(volume);
        var reverb = RuntimeManager.GetBus("bus:/Reverb");
        reverb.setVolume(volume);
        var uiBus = RuntimeManager.GetBus("bus:/UI");
        uiBus.setVolume(volume);
    }
}
