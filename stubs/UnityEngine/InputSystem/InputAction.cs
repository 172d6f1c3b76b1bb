// Stand-in for the Input System's actions (InputAction, CallbackContext, InputActionMap, InputActionAsset): raises started/performed/canceled when the host performs an action or presses a bound button.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    public class InputAction
    {
        private static readonly List<InputAction> enabledActions = new List<InputAction>();
        private readonly string binding;

        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            this.name = name;
            this.type = type;
            this.binding = binding;
        }

        public string name { get; }
        public InputActionType type { get; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public bool enabled => phase != InputActionPhase.Disabled;

        public ReadOnlyArray<InputControl> controls => new ReadOnlyArray<InputControl>(
            binding == null ? new InputControl[0] : InputSystem.devices.SelectMany(d => d.allControls).Where(Binds).ToArray());

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (enabled)
                return;
            phase = InputActionPhase.Waiting;
            enabledActions.Add(this);
        }

        public void Disable()
        {
            if (!enabled)
                return;
            Cancel();
            phase = InputActionPhase.Disabled;
            enabledActions.Remove(this);
        }

        public void Perform(object value, InputControl control = null)
        {
            if (!enabled)
                return;
            if (type != InputActionType.PassThrough && phase == InputActionPhase.Waiting)
                Raise(started, InputActionPhase.Started, value, control);
            Raise(performed, InputActionPhase.Performed, value, control);
        }

        public void Cancel(InputControl control = null)
        {
            if (phase == InputActionPhase.Started || phase == InputActionPhase.Performed)
                Raise(canceled, InputActionPhase.Canceled, null, control);
        }

        private void Raise(Action<CallbackContext> handlers, InputActionPhase newPhase, object value, InputControl control)
        {
            phase = newPhase;
            handlers?.Invoke(new CallbackContext(this, newPhase, value, control));
            if (newPhase == InputActionPhase.Canceled && phase == InputActionPhase.Canceled)
                phase = InputActionPhase.Waiting;
        }

        internal static void Actuate(InputControl control, object value, bool actuated)
        {
            foreach (var action in enabledActions.ToList())
            {
                if (!control.device.enabled || !action.Binds(control))
                    continue;
                if (action.type == InputActionType.PassThrough || actuated)
                    action.Perform(value, control);
                else
                    action.Cancel(control);
            }
        }

        private bool Binds(InputControl control)
        {
            var parts = binding?.TrimStart('/').Split('/');
            return parts?.Length == 2 && Matches(parts[0], control.device) && Matches(parts[1], control);
        }

        private static bool Matches(string part, InputControl control)
        {
            if (part == "*")
                return true;
            if (!part.StartsWith("<"))
                return string.Equals(part, control.name, StringComparison.OrdinalIgnoreCase);
            for (var t = control.GetType(); t != null; t = t.BaseType)
                if (string.Equals(part.Trim('<', '>'), t.Name.EndsWith("Control") ? t.Name[..^7] : t.Name, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        public struct CallbackContext
        {
            private readonly object value;

            internal CallbackContext(InputAction action, InputActionPhase phase, object value, InputControl control)
            {
                this.action = action;
                this.phase = phase;
                this.value = value;
                this.control = control;
            }

            public InputAction action { get; }
            public InputControl control { get; }
            public InputActionPhase phase { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;
            public Type valueType => value?.GetType();

            public TValue ReadValue<TValue>() where TValue : struct
                => value == null ? default : value is TValue v ? v : (TValue)Convert.ChangeType(value, typeof(TValue));

            public bool ReadValueAsButton() => value is IConvertible c && c.ToSingle(null) >= 0.5f;
        }
    }

    public sealed class InputActionMap
    {
        private readonly List<InputAction> actionList = new List<InputAction>();

        public InputActionMap(string name = null) { this.name = name; }

        public string name { get; }

        public InputAction AddAction(string name, InputActionType type = default, string binding = null)
        {
            var action = new InputAction(name, type, binding);
            actionList.Add(action);
            return action;
        }

        public void Enable() => actionList.ForEach(a => a.Enable());

        public void Disable() => actionList.ForEach(a => a.Disable());
    }

    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> maps = new List<InputActionMap>();

        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name);
            maps.Add(map);
            return map;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var map = maps.Find(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound)
                throw new ArgumentException($"Cannot find action map '{nameOrId}'");
            return map;
        }
    }
}
