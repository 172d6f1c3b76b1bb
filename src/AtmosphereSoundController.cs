/*
 * Drives one FMOD atmosphere event whose sound variant is picked by a single named parameter.
 * Start creates the instance and resolves the parameter ID once, but it does not start playback:
 * StartSound and StopSound do that, while SetSound only moves the parameter. Two static events
 * feed it. The camera going up switches to the loading variant and coming down restores the game's
 * current atmosphere. The artbook panel mutes and unmutes it. OnDestroy stops and releases the
 * instance and unsubscribes both handlers.
 */
using VeldeFen.GolfClubWasteland;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class AtmosphereSoundController : MonoBehaviour
{
    private const string ATMOS_PARAMETER = "Atmos 1-6";
    [SerializeField] public EventReference MyEvent1;
    private PARAMETER_ID atmosParamId;
    private EventInstance eventInstance;

    private void Start()
    {
        eventInstance = RuntimeManager.CreateInstance(MyEvent1);
        eventInstance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));

        eventInstance.getDescription(out EventDescription desc);
        desc.getParameterDescriptionByName(ATMOS_PARAMETER, out PARAMETER_DESCRIPTION paramDesc);
        // The ID is cached so SetSound can set the parameter without a lookup by name on each
        // call.
        atmosParamId = paramDesc.id;

        // Both subscriptions are to static events, so OnDestroy must remove them or the events
        // would keep calling into a destroyed component.
        CameraController.CameraUp += CameraUp;
        ArtbookPanel.Visible += ArtBookOpen;
    }

    private void OnDestroy()
    {
        eventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        eventInstance.release();
        CameraController.CameraUp -= CameraUp;
        ArtbookPanel.Visible -= ArtBookOpen;
    }

    private void CameraUp(bool up)
    {
        // Leaving the camera-up state reads the atmosphere from GameManager again rather than
        // restoring a remembered value.
        SetSound(up ? AthmosSoundType.Loading : GameManager.instance.GetCurrentAtmosphere());
    }

    private void ArtBookOpen(bool opened)
    {
        // Volume is a multiplier: 0 mutes while the artbook is open and 1 restores full level.
        // Playback and the parameter keep running underneath.
        eventInstance.setVolume(opened ? 0:1);
    }

    public void StartSound()
    {
        // Start Sound
        eventInstance.start();
    }

    public void StopSound()
    {
        // Stop Sound
        eventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void SetSound(AthmosSoundType type)
    {
        float paramValue;

        // Determine the parameter value based on the type
        switch (type)
        {
            case AthmosSoundType.Regular:
                paramValue = 0.5f;
                break;
            case AthmosSoundType.Dogs:
                paramValue = 1.5f;
                break;
            case AthmosSoundType.Crows:
                paramValue = 2.5f;
                break;
            case AthmosSoundType.CrowsNBirds:
                paramValue = 3.5f;
                break;
            case AthmosSoundType.Thunder:
                paramValue = 4.5f;
                break;
            case AthmosSoundType.Loading:
                paramValue = 5.5f;
                break;
            // Any type without its own case falls back to the Regular value 0.5.
            default:
                paramValue = 0.5f;
                break;
        }

        // Set the parameter value
        eventInstance.setParameterByID(atmosParamId, paramValue);
    }
}

internal class AyncOperationHandle
{
}
