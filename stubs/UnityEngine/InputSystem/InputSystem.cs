// Stand-in for the Input System's devices and controls (InputSystem, InputDevice, Mouse, Keyboard, Gamepad, XInput, DualShock, Controls): keeps devices and control values that the host sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
        /// <summary>
        /// The stub mouse has only these four controls; the real Mouse also has scroll, the middle
        /// button and more.
        /// </summary>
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

    public class Keyboard : InputDevice
    {
        public Keyboard()
        {
            // Only these seventeen keys exist in this stub, and Key throws for any other name,
            // while the real Keyboard has a control for every key.
            foreach (var key in new[] { "enter", "escape", "space", "backspace", "upArrow", "downArrow", "leftArrow", "rightArrow", "w", "a", "s", "d", "q", "e", "c", "pageUp", "pageDown" })
                Add(new KeyControl(), key);
        }

        public static Keyboard current { get; private set; }
        public KeyControl enterKey => Key("enter");
        public KeyControl escapeKey => Key("escape");
        public KeyControl upArrowKey => Key("upArrow");
        public KeyControl downArrowKey => Key("downArrow");
        public KeyControl rightArrowKey => Key("rightArrow");

        private KeyControl Key(string name) => (KeyControl)allControls.First(c => c.name == name);

        public override void MakeCurrent() => current = this;

        protected internal override void OnRemoved()
        {
            if (current == this)
                current = null;
        }
    }

    public class Gamepad : InputDevice
    {
        /// <summary>
        /// Only the controls added here exist; the real Gamepad also has buttonNorth, buttonWest,
        /// the triggers and more, and lists every stick axis and direction among its controls.
        /// </summary>
        public Gamepad()
        {
            buttonSouth = Add(new ButtonControl(), "buttonSouth");
            buttonEast = Add(new ButtonControl(), "buttonEast");
            startButton = Add(new ButtonControl(), "start");
            leftStick = Add(new Vector2Control(), "leftStick");
            Add(leftStick.x, "leftStick/x");
            Add(new Vector2Control(), "rightStick");
            Add(new ButtonControl(), "rightStickPress");
            leftShoulder = Add(new ButtonControl(), "leftShoulder");
            rightShoulder = Add(new ButtonControl(), "rightShoulder");
            dpad = Add(new DpadControl(), "dpad");
            Add(dpad.up, "dpad/up");
            Add(dpad.down, "dpad/down");
            Add(dpad.left, "dpad/left");
            Add(dpad.right, "dpad/right");
        }

        public static Gamepad current { get; private set; }
        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl startButton { get; }
        public ButtonControl leftShoulder { get; }
        public ButtonControl rightShoulder { get; }
        public Vector2Control leftStick { get; }
        public DpadControl dpad { get; }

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
    // Two axes; the x axis is its own control where a device lists it (a stick's "x").
    public class Vector2Control : InputControl<Vector2>
    {
        /// <summary>
        /// Only an x axis exists here; the real Vector2Control also has y.
        /// </summary>
        public AxisControl x { get; } = new AxisControl();

        public override void SetValue(Vector2 value)
        {
            base.SetValue(value);
            InputAction.Actuate(this, value, value != Vector2.zero);
            if (x.device != null)
                x.SetValue(value.x);
        }
    }

    public class AxisControl : InputControl<float>
    {
        public override void SetValue(float value)
        {
            base.SetValue(value);
            InputAction.Actuate(this, value, value != 0f);
        }
    }

    // A d-pad: four buttons whose state makes its direction.
    public class DpadControl : Vector2Control
    {
        public DpadControl()
        {
            up = new DpadButton(this);
            down = new DpadButton(this);
            left = new DpadButton(this);
            right = new DpadButton(this);
        }

        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }

        private class DpadButton : ButtonControl
        {
            private readonly DpadControl dpad;

            public DpadButton(DpadControl dpad) { this.dpad = dpad; }

            public override void SetValue(float value)
            {
                base.SetValue(value);
                dpad.SetValue(new Vector2(dpad.right.ReadValue() - dpad.left.ReadValue(), dpad.up.ReadValue() - dpad.down.ReadValue()));
            }
        }
    }

    public class KeyControl : ButtonControl { }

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
