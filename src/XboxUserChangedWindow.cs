/*
 * Window component with a static isShowing flag that any code can read but only this class can
 * set; Awake resets it to false.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class XboxUserChangedWindow : MonoBehaviour
{
    InputActionMap disabledActionMap;
    PlayerInput playerInput;
    public Text pressInfo;

    public static bool isShowing { get; private set; }

    void Awake()
    {
        isShowing = false;
	}
}
