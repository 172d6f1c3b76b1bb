/*
 * Shows a press-any-button prompt, and on a button press from any device records that device as
 * the active one, applies the player's control scheme, hides itself and invokes
 * pressAnyKeyCallback. Start builds a pass-through action bound to every button, enables every
 * input device and then the action; OnEnable, OnDisable and OnDestroy keep the action in step with
 * the object's lifetime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using VeldeFen.Debug;

public class PressAnyKeyToContinue : MonoBehaviour
{
    [SerializeField]
    private Text pressAnyKey;
    private AsyncOperation loadsceneOperation;
    public Action pressAnyKeyCallback;

    InputAction anyInputAction;
    InputActionMap anyActionMap;

    [SerializeField]
    Text demoDisclaimer;

    void Awake()
    {
    }

    IEnumerator Start()
    {
        if (Utils.IsDemoBuild())
        {
            demoDisclaimer.gameObject.SetActive(true);
        }

        // Lowers the thread priority Unity uses for asynchronous background loading.
        Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;

        anyActionMap = new InputActionMap();

        anyInputAction = new InputAction(null, InputActionType.PassThrough, "/*/<button>");

        Log.D("Controls Count ==> " + anyInputAction.controls.Count.ToString());

        anyInputAction.performed += AnyInputAction_performed;

        foreach (var device in InputSystem.devices)
        {
            InputSystem.EnableDevice(device);
        }

        anyInputAction.Enable();

        yield return true;
    }

    private void AnyInputAction_performed(InputAction.CallbackContext context)
    {
        Log.D("Pressed!");


        Log.D("value type=> " + context.valueType);
        Log.D("action => " + context.action);
        Log.D("Called from controller => " + context.control);

        PlatformInputManager.instance.SetActiveDeviceUID(context.control.device.deviceId);
        PlatformInputManager.SetCorrectControlSchemeForPlayer();

        ContinueProgress();
    }

    /// <summary>
    /// SetActive(false) runs OnDisable, which already disables the action, before the callback; the
    /// later Disable still turns it off if the callback reactivated this object.
    /// </summary>
    void ContinueProgress()
    {
        gameObject.SetActive(false);

        pressAnyKeyCallback?.Invoke();

        anyInputAction?.Disable();
    }

    private void OnDestroy()
    {
        anyInputAction?.Disable();
    }

    private void OnDisable()
    {
        anyInputAction?.Disable();
    }

    private void OnEnable()
    {
        anyInputAction?.Enable();
    }
}
