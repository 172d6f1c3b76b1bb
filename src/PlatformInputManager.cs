using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Keeps the device the player used last and puts the player's input on that device's control
/// scheme: the gamepad's, or keyboard and mouse. A device plugged in becomes the one in use; when
/// the one in use goes, the first device left takes over.
/// </summary>
public class PlatformInputManager : MonoBehaviour
{
    private const string GAMEPAD_SCHEME = "Gamepad";
    private const string KEYBOARD_MOUSE_SCHEME = "Keyboard&Mouse";

    public static PlatformInputManager instance;

    private int activeDeviceUID = -1;

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void OnEnable()
    {
        InputSystem.onDeviceChange += OnDeviceChange;
    }

    private void OnDisable()
    {
        InputSystem.onDeviceChange -= OnDeviceChange;
    }

    private void OnDeviceChange(InputDevice device, InputDeviceChange change)
    {
        if (change == InputDeviceChange.Added || change == InputDeviceChange.Reconnected)
        {
            SetActiveDeviceUID(device.deviceId);
        }
        else if (device.deviceId == activeDeviceUID)
        {
            SetActiveDeviceUID(InputSystem.devices.Count > 0 ? InputSystem.devices[0].deviceId : -1);
        }

        SetCorrectControlSchemeForPlayer();
    }

    public void SetActiveDeviceUID(int deviceUID)
    {
        activeDeviceUID = deviceUID;
    }

    public static void SetCorrectControlSchemeForPlayer()
    {
        var playerInput = FindObjectOfType<PlayerInput>();
        var device = instance != null ? InputSystem.GetDeviceById(instance.activeDeviceUID) : null;
        if (playerInput == null || device == null)
            return;

        playerInput.SwitchCurrentControlScheme(device is Gamepad ? GAMEPAD_SCHEME : KEYBOARD_MOUSE_SCHEME, device);
    }
}
