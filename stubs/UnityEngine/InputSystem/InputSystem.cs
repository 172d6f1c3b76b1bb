// Stand-in for the Input System's devices and controls (InputSystem, InputDevice, Mouse, Gamepad, XInput, DualShock, Controls): keeps devices and control values that the host sets.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange
    {
        Added,
        Removed,
        Disconnected,
        Reconnected
    }

    public static class InputSystem
    {
        private static readonly List<InputDevice> deviceList = new List<InputDevice>();

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        internal static void RemoveListeners() => onDeviceChange = null;

        public static ReadOnlyArray<InputDevice> devices => new ReadOnlyArray<InputDevice>(deviceList.ToArray());

        public static void EnableDevice(InputDevice device) => device.enabled = true;

        public static InputDevice GetDeviceById(int deviceId) => deviceList.Find(d => d.deviceId == deviceId);

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice, new()
        {
            var device = new TDevice();
            if (name != null)
                device.name = name;
            RaiseDeviceChange(device, InputDeviceChange.Added);
            return device;
        }

        public static void RaiseDeviceChange(InputDevice device, InputDeviceChange change)
        {
            if (change == InputDeviceChange.Added || change == InputDeviceChange.Reconnected)
            {
                if (!deviceList.Contains(device))
                    deviceList.Add(device);
                device.MakeCurrent();
            }
            else if (deviceList.Remove(device))
                device.OnRemoved();
            onDeviceChange?.Invoke(device, change);
        }
    }

    public abstract class InputControl
    {
        public string name { get; internal set; }
        public InputDevice device { get; internal set; }
    }

    public abstract class InputControl<TValue> : InputControl
    {
        private TValue value;

        public TValue ReadValue() => value;

        public virtual void SetValue(TValue value) => this.value = value;
    }

    public class InputDevice : InputControl
    {
        private static int nextId = 1;
        private readonly List<InputControl> controls = new List<InputControl>();

        public InputDevice()
        {
            device = this;
            name = GetType().Name;
            deviceId = nextId++;
        }

        public int deviceId { get; }
        public bool enabled { get; internal set; } = true;
        public ReadOnlyArray<InputControl> allControls => new ReadOnlyArray<InputControl>(controls.ToArray());

        public virtual void MakeCurrent() { }

        protected internal virtual void OnRemoved() { }

        protected TControl Add<TControl>(TControl control, string name) where TControl : InputControl
        {
            control.name = name;
            control.device = this;
            controls.Add(control);
            return control;
        }
    }

    public class Mouse : InputDevice
    {
        public Mouse()
        {
            position = Add(new Vector2Control(), "position");
            delta = Add(new Vector2Control(), "delta");
            leftButton = Add(new ButtonControl(), "leftButton");
            rightButton = Add(new ButtonControl(), "rightButton");
        }

        public static Mouse current { get; private set; }
        public Vector2Control position { get; }
        public Vector2Control delta { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }

        public override void MakeCurrent() => current = this;

        protected internal override void OnRemoved()
        {
            if (current == this)
                current = null;
        }
    }

    public class Gamepad : InputDevice
    {
        public Gamepad()
        {
            buttonSouth = Add(new ButtonControl(), "buttonSouth");
            leftStick = Add(new Vector2Control(), "leftStick");
        }

        public static Gamepad current { get; private set; }
        public ButtonControl buttonSouth { get; }
        public Vector2Control leftStick { get; }

        public override void MakeCurrent() => current = this;

        protected internal override void OnRemoved()
        {
            if (current == this)
                current = null;
        }
    }
}

namespace UnityEngine.InputSystem.XInput
{
    public class XInputController : Gamepad { }
}

namespace UnityEngine.InputSystem.DualShock
{
    public class DualShockGamepad : Gamepad { }
}

namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control : InputControl<Vector2>
    {
        public override void SetValue(Vector2 value)
        {
            base.SetValue(value);
            InputAction.Actuate(this, value, value != Vector2.zero);
        }
    }

    public class ButtonControl : InputControl<float>
    {
        private int pressFrame = -1;
        private int releaseFrame = -1;

        public bool isPressed => ReadValue() >= 0.5f;
        public bool wasPressedThisFrame => pressFrame == Time.frameCount;
        public bool wasReleasedThisFrame => releaseFrame == Time.frameCount;

        public override void SetValue(float value)
        {
            bool was = isPressed;
            base.SetValue(value);
            if (was == isPressed)
                return;
            if (isPressed)
                pressFrame = Time.frameCount + 1;
            else
                releaseFrame = Time.frameCount + 1;
            InputAction.Actuate(this, value, isPressed);
        }
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] array;

        public ReadOnlyArray(TValue[] array) { this.array = array; }

        public int Count => array?.Length ?? 0;
        public TValue this[int index] => array[index];

        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)(array ?? new TValue[0])).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
