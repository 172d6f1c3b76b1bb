/*
 * Forwards Input System action callbacks to the InGameGui menu found at start, acting only on the
 * performed phase, or on cancel for navigation. Start initialises preferences and enables the
 * default player input object, then sets the control scheme one frame later.
 */
using System.Collections;
using com.veldefen.input;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.InputSystem;

public class QuarantineInputManager : MonoBehaviour
{
    private IMenuInput menu;

    [SerializeField] private GameObject playerInputManagerDefault;
    [SerializeField] private GameObject playerInputManagerAlternate;

    private IEnumerator Start()
    {
        // If no InGameGui exists, menu stays null and every callback does nothing.
        menu = FindObjectOfType<InGameGui>();

        GamePrefManager.Init();

        playerInputManagerDefault.SetActive(true);

        yield return new WaitForEndOfFrame();

        PlatformInputManager.SetCorrectControlSchemeForPlayer();

        yield return null;
    }


    [UsedImplicitly]
    public void Confirm(InputAction.CallbackContext context)
    {
        // Exceptions thrown by the menu's confirm are logged instead of escaping the input
        // callback.
        try
        {
            if (context.ReadValueAsButton())
            {
                if (context.performed)
                {
                    menu?.Confirm();
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
        
    }

    [UsedImplicitly]
    public void Select(InputAction.CallbackContext context)
    {

        if (context.performed)
        {
            menu?.Select(context.ReadValue<Vector2>());
            
        }
        else if(context.phase == InputActionPhase.Canceled)
        {
            // Releasing the navigation input tells the menu to stop selecting.
            menu?.SelectCancel();
        }

    }

    [UsedImplicitly]
    public void SecondarySelect(InputAction.CallbackContext context)
    {

        if (context.performed)
        {
            // Floors the axis value, so -0.5 becomes -1 and 0.9 becomes 0.
            menu?.SecondarySelect(Mathf.FloorToInt(context.ReadValue<float>()));
        }
        
    }

    [UsedImplicitly]
    public void Cancel(InputAction.CallbackContext context)
    {

        if (context.ReadValueAsButton())
        {
            if (context.performed)
            {
                menu?.Cancel();
            }

        }

    }
}
