/*
 * Ties the volume of a sibling FMOD event emitter to the camera controller's static MenuOffset
 * broadcast. The emitter starts muted, and each broadcast then sets the event instance's volume to
 * the value received. The subscription is removed when the component is destroyed, so the static
 * event does not keep calling a dead object.
 */
using VeldeFen.GolfClubWasteland.Gameplay;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.Serialization;

namespace VeldeFen.GolfClubWasteland.Audio
{
    [RequireComponent(typeof(StudioEventEmitter))]
    public class EventEmitterVolumeController : MonoBehaviour
    {
        StudioEventEmitter eventEmitter;

        private void Start()
        {
            TryGetComponent(out eventEmitter);
            eventEmitter.EventInstance.setVolume(0);
            CameraController.MenuOffset += MenuOffset;
        }

        private void OnDestroy()
        {
            CameraController.MenuOffset -= MenuOffset;
        }

        private void MenuOffset(float menuValue)
        {
            eventEmitter.EventInstance.setVolume(menuValue);
        }
    }
}
