// Stand-in for the Input System's actions (InputAction, CallbackContext, InputActionMap, InputActionAsset): raises started/performed/canceled when the host performs an action or presses a bound button (or a part of a composite).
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
        // Each binding's path; a part of a composite also has its direction and the composite's other parts.
        private readonly List<(string path, Vector2 direction, CompositeSyntax composite)> bindings = new List<(string, Vector2, CompositeSyntax)>();

        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null)
                AddBinding(binding);
        }

        public string name { get; }
        public InputActionType type { get; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public bool enabled => phase != InputActionPhase.Disabled;

        public ReadOnlyArray<InputControl> controls => new ReadOnlyArray<InputControl>(
            InputSystem.devices.SelectMany(d => d.allControls).Where(c => bindings.Any(b => Binds(b.path, c))).ToArray());

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void AddBinding(string path) => bindings.Add((path, Vector2.zero, null));

        // A "2DVector" (Up, Down, Left, Right) or "1DAxis" (Negative, Positive) made of buttons.
        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this, composite == "1DAxis");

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
                if (!control.device.enabled || !action.bindings.Any(b => Binds(b.path, control)))
                    continue;
                var composite = action.bindings.First(b => Binds(b.path, control)).composite;
                var (actionValue, isActuated) = composite == null ? (value, actuated) : composite.Read();
                if (action.type == InputActionType.PassThrough || isActuated)
                    action.Perform(actionValue, control);
                else
                    action.Cancel(control);
            }
        }

        private static bool Binds(string path, InputControl control)
        {
            // This stub splits the path only into a device part and one control name. A nested
            // path such as "<Gamepad>/leftStick/x" never matches here, while the Input System
            // resolves nested control paths.
            var parts = path.TrimStart('/').Split('/', 2);
            return parts.Length == 2 && Matches(parts[0], control.device) && Matches(parts[1], control);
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

        public class CompositeSyntax
        {
            private readonly InputAction action;
            private readonly bool axis;

            internal CompositeSyntax(InputAction action, bool axis)
            {
                this.action = action;
                this.axis = axis;
            }

            public CompositeSyntax With(string name, string binding)
            {
                var direction = name switch { "Up" => Vector2.up, "Down" => -Vector2.up, "Left" or "Negative" => -Vector2.right, _ => Vector2.right };
                action.bindings.Add((binding, direction, this));
                return this;
            }

            // The sum of the directions of the parts held: a Vector2, or its x for an axis.
            internal (object value, bool actuated) Read()
            {
                var sum = Vector2.zero;
                foreach (var part in action.bindings.Where(b => b.composite == this))
                    if (InputSystem.devices.SelectMany(d => d.allControls).OfType<ButtonControl>().Any(c => c.device.enabled && c.isPressed && Binds(part.path, c)))
                        sum += part.direction;
                // This stub returns the raw sum, so Up plus Right gives (1, 1). The Input System's
                // 2DVector composite normalizes digital input by default, giving about (0.707,
                // 0.707).
                return (axis ? sum.x : sum, sum != Vector2.zero);
            }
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
            // This stub matches only by name, ignoring case. The Input System's FindActionMap also
            // accepts the map's ID.
            var map = maps.Find(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound)
                throw new ArgumentException($"Cannot find action map '{nameOrId}'");
            return map;
        }
    }
}
