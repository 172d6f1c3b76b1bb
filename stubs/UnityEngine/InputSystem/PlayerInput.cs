// Stand-in for the Input System's PlayerInput and InputUser: keeps the player's action map and control scheme and raises InputUser.onChange when the scheme changes.
using System;
using UnityEngine.InputSystem.Users;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        private static uint nextUserId = 1;
        private InputActionMap actionMap;

        public InputActionAsset actions { get; set; }
        public string defaultActionMap { get; set; }
        public string currentControlScheme { get; private set; }
        public InputUser user { get; } = new InputUser(nextUserId++);
        public ReadOnlyArray<InputDevice> devices { get; private set; }

        public InputActionMap currentActionMap
        {
            get => actionMap;
            set
            {
                if (enabledCalled)
                    actionMap?.Disable();
                actionMap = value;
                if (enabledCalled)
                    actionMap?.Enable();
            }
        }

        public void SwitchCurrentControlScheme(string controlScheme, params InputDevice[] devices)
        {
            // The devices are only stored for devices; unlike the real PlayerInput, nothing is
            // paired to the user.
            this.devices = new ReadOnlyArray<InputDevice>(devices);
            if (currentControlScheme == controlScheme)
                return;
            currentControlScheme = controlScheme;
            InputUser.Notify(user, InputUserChange.ControlSchemeChanged, null);
        }

        private void OnEnable()
        {
            if (actionMap == null && actions != null && defaultActionMap != null)
                actionMap = actions.FindActionMap(defaultActionMap);
            actionMap?.Enable();
        }

        private void OnDisable() => actionMap?.Disable();
    }
}

namespace UnityEngine.InputSystem.Users
{
    public enum InputUserChange
    {
        ControlSchemeChanged
    }

    public struct InputUser
    {
        internal InputUser(uint id) { this.id = id; }

        public uint id { get; }

        public static event Action<InputUser, InputUserChange, InputDevice> onChange;

        internal static void Notify(InputUser user, InputUserChange change, InputDevice device) => onChange?.Invoke(user, change, device);
    }
}
