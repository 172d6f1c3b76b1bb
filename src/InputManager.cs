/*
 * Picks one input handler for the level in Awake, then feeds it the frame time, HUD switches and
 * the player's Input System actions. On a device that reports touch support the handler is
 * TouchInput. Otherwise forceTouchControls picks MouseInput over StandaloneInput. The guide is
 * passed on only when it says it should load, else the handler gets null. The action callbacks
 * reach only handlers that also implement IExtendedInput, and Pause goes to the in-game menu
 * instead.
 */
using com.veldefen.input;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The level's input: creates the input class that the device calls for (touch, touch controls
/// with the mouse, or mouse, keys and gamepad), runs it every frame and hands it the player's
/// actions. The tutorial guide takes part only in the levels it has instructions for.
/// </summary>
public class InputManager : MonoBehaviour, InputInterface
{
    /// <summary>
    /// Read only when the device reports no touch support; then it picks MouseInput over
    /// StandaloneInput.
    /// </summary>
    [SerializeField] private bool forceTouchControls;

    private IInput input;
    private IMenuInput menu;

    private void Awake()
    {
        var cameraController = FindObjectOfType<CameraController>();
        var player = FindObjectOfType<ZuckoController>();
        // The true argument also finds a guide whose object is inactive.
        IGuide guide = FindObjectOfType<GuideController>(true);
        if (guide != null && !guide.ShouldLoadGuide())
        {
            guide = null;
        }

        // Real touch support is checked first, so on a touch device the serialized flag has no
        // effect.
        if (Input.touchSupported)
        {
            input = new TouchInput(cameraController, player, guide);
        }
        else if (forceTouchControls)
        {
            input = new MouseInput(cameraController, player, guide);
        }
        else
        {
            input = new StandaloneInput(cameraController, player, guide);
        }

        menu = FindObjectOfType<InGameGui>();
        // A static event; the handler is removed in OnDestroy so that a destroyed manager is not
        // called.
        InGameGui.MenuSwitch += MenuSwitch;
    }

    private void OnDestroy()
    {
        InGameGui.MenuSwitch -= MenuSwitch;
    }

    private void Update()
    {
        input.InputUpdate(Time.deltaTime);
    }

    private void MenuSwitch(bool opened)
    {
        // An open menu turns HUD input off, and a closed one turns it back on.
        InputEnabledHUD(!opened);
    }

    public void InputEnabledHUD(bool enabled)
    {
        input.EnableHUD(enabled);
    }

    public void EnableInput()
    {
        input.EnableInput();
    }

    public void EnableShotInput(bool enable)
    {
        input.EnableShotInput(enable);
    }

    [UsedImplicitly]
    public void Aim(InputAction.CallbackContext context)
    {
        // Handlers that do not implement IExtendedInput ignore every action callback below.
        if (input is IExtendedInput extendedInput)
        {
            // The started phase gives AimStart the first value and later performed phases go to
            // Aim; canceled is ignored.
            if (context.started)
            {
                extendedInput.AimStart(context.ReadValue<Vector2>());
            }
            else if (context.performed)
            {
                extendedInput.Aim(context.ReadValue<Vector2>());
            }
        }
    }

    [UsedImplicitly]
    public void Shot(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            (input as IExtendedInput)?.Shot();
        }
    }

    [UsedImplicitly]
    public void AimCancel(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            (input as IExtendedInput)?.AimCancel();
        }
    }

    /// <summary>
    /// Zoom and Move forward every phase, canceled included, with no phase check.
    /// </summary>
    [UsedImplicitly]
    public void Zoom(InputAction.CallbackContext context)
    {
        (input as IExtendedInput)?.Zoom(context.ReadValue<float>());
    }

    [UsedImplicitly]
    public void Move(InputAction.CallbackContext context)
    {
        (input as IExtendedInput)?.Move(context.ReadValue<Vector2>());
    }

    [UsedImplicitly]
    public void CenterCamera(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            (input as IExtendedInput)?.CenterCamera();
        }
    }

    [UsedImplicitly]
    public void Pause(InputAction.CallbackContext context)
    {
        // Opens the menu once, on the performed press, and only if no menu is open and pause is
        // allowed.
        if (context.ReadValueAsButton() && context.performed && !menu.IsInMenu && menu.IsPauseAvailable)
        {
            menu.ShowMenu();
        }
    }
}
