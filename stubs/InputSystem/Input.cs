// Stand-in for the Input System package: Keyboard, Mouse, Gamepad, InputActions, fed by the host's SimulatedInput.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        protected InputControl(string name) { this.name = name; }
        public string name { get; }
    }

    public class Keyboard
    {
        /// <summary>
        /// This keyboard, like Mouse.current below, always exists here as a fresh device and is
        /// never null, whereas the Input System gives null when no such device is connected.
        /// </summary>
        public static Keyboard current { get; internal set; } = new Keyboard();

        internal readonly Dictionary<string, KeyControl> keys = new Dictionary<string, KeyControl>(StringComparer.OrdinalIgnoreCase);
        public AnyKeyControl anyKey { get; } = new AnyKeyControl();

        internal Keyboard()
        {
            var names = new List<string> { "escape", "space", "enter", "tab", "backspace", "leftShift", "rightShift", "leftCtrl", "rightCtrl",
                "leftAlt", "rightAlt", "upArrow", "downArrow", "leftArrow", "rightArrow" };
            for (char c = 'a'; c <= 'z'; c++) names.Add(c.ToString());
            for (char c = '0'; c <= '9'; c++) names.Add(c.ToString());
            foreach (string n in names) keys[n] = new KeyControl(n);
        }

        public KeyControl escapeKey => keys["escape"];
        public KeyControl eKey => keys["e"];

        internal KeyControl Key(string name) => keys.TryGetValue(name ?? "", out KeyControl k) ? k
            : throw new ArgumentException("unknown key '" + name + "' (keys: " + string.Join(", ", keys.Keys) + ")");

        /// <summary>Applies a key change; the any-key control goes down with the first key held and up with the last released.</summary>
        internal void Apply(KeyControl key, bool down)
        {
            bool anyBefore = keys.Values.Any(k => k.isPressed);
            key.Apply(down ? 1f : 0f);
            bool anyAfter = keys.Values.Any(k => k.isPressed);
            if (anyBefore != anyAfter) anyKey.Apply(anyAfter ? 1f : 0f);
        }
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control("position");
        public ButtonControl leftButton { get; } = new ButtonControl("leftButton");
        public ButtonControl rightButton { get; } = new ButtonControl("rightButton");
        public ButtonControl middleButton { get; } = new ButtonControl("middleButton");

        internal Mouse() { }

        internal ButtonControl Button(string name) => name switch
        {
            "left" => leftButton,
            "right" => rightButton,
            "middle" => middleButton,
            _ => throw new ArgumentException("unknown mouse button '" + name + "' (left, right, middle)"),
        };
    }

    public class Gamepad
    {
        /// <summary>Null until the host's first gamepad input connects one.</summary>
        public static Gamepad current { get; internal set; }

        public ButtonControl buttonSouth { get; } = new ButtonControl("buttonSouth");
        public ButtonControl buttonNorth { get; } = new ButtonControl("buttonNorth");
        public ButtonControl buttonEast { get; } = new ButtonControl("buttonEast");
        public ButtonControl buttonWest { get; } = new ButtonControl("buttonWest");
        public ButtonControl aButton => buttonSouth;
        public ButtonControl bButton => buttonEast;
        public ButtonControl startButton { get; } = new ButtonControl("start");
        public ButtonControl selectButton { get; } = new ButtonControl("select");
        public ButtonControl leftShoulder { get; } = new ButtonControl("leftShoulder");
        public ButtonControl rightShoulder { get; } = new ButtonControl("rightShoulder");
        public ButtonControl leftTrigger { get; } = new ButtonControl("leftTrigger");
        public ButtonControl rightTrigger { get; } = new ButtonControl("rightTrigger");
        public StickControl leftStick { get; } = new StickControl("leftStick");
        public StickControl rightStick { get; } = new StickControl("rightStick");
        public DpadControl dpad { get; } = new DpadControl("dpad");

        internal Gamepad() { }

        /// <summary>What pressing (or releasing) the named control does: a button goes down, a stick is pushed up.</summary>
        internal Action<bool> Control(string name)
        {
            ButtonControl b = name?.ToLowerInvariant() switch
            {
                "a" or "south" => buttonSouth,
                "b" or "east" => buttonEast,
                "x" or "west" => buttonWest,
                "y" or "north" => buttonNorth,
                "start" => startButton,
                "select" => selectButton,
                "leftshoulder" => leftShoulder,
                "rightshoulder" => rightShoulder,
                "lefttrigger" => leftTrigger,
                "righttrigger" => rightTrigger,
                "dpad/up" => dpad.up,
                "dpad/down" => dpad.down,
                "dpad/left" => dpad.left,
                "dpad/right" => dpad.right,
                _ => null,
            };
            if (b != null) return down => b.Apply(down ? 1f : 0f);
            StickControl stick = name?.ToLowerInvariant() switch { "leftstick" => leftStick, "rightstick" => rightStick, _ => null };
            if (stick != null) return down => stick.value = down ? Vector2.up : Vector2.zero;
            throw new ArgumentException("unknown gamepad control '" + name + "' (a, b, x, y, south, north, east, west, start, select, "
                + "leftShoulder, rightShoulder, leftStick, rightStick, leftTrigger, rightTrigger, dpad/up, dpad/down, dpad/left, dpad/right)");
        }
    }

    [Serializable]
    public sealed class InputAction
    {
        internal static readonly List<InputAction> all = new List<InputAction>();

        float value;
        int releaseFrame = -1;

        public InputAction(string name = null)
        {
            this.name = name;
            all.Add(this);
        }

        public string name { get; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> started, performed, canceled;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        public bool IsPressed() => enabled && value >= 0.5f;
        public bool WasReleasedThisFrame() => enabled && releaseFrame == Time.frameCount;
        public override string ToString() => name;

        /// <summary>The bound control goes down or up: the frame is recorded and, while enabled, the callbacks run.</summary>
        internal void Apply(bool down)
        {
            if (down == value >= 0.5f) return;
            value = down ? 1f : 0f;
            if (!down) releaseFrame = Time.frameCount;
            if (!enabled) return;
            if (down) { Fire(started); Fire(performed); }
            else Fire(canceled);
        }

        void Fire(Action<CallbackContext> callbacks)
        {
            if (callbacks == null) return;
            foreach (Action<CallbackContext> call in callbacks.GetInvocationList())
            {
                try { call(new CallbackContext(this)); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public struct CallbackContext
        {
            internal CallbackContext(InputAction action) { this.action = action; }
            public InputAction action { get; }
        }
    }

    public class InputActionReference : Object
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action)
            => new InputActionReference { action = action, name = action?.name ?? "" };
    }

    /// <summary>The host's side of input (the typed commands): device and action changes, applied at the start of the next frame.</summary>
    public static class SimulatedInput
    {
        static readonly List<Action> pending = new List<Action>();

        public static void SetKey(string key, bool down)
        {
            Keyboard keyboard = Keyboard.current;
            KeyControl k = keyboard.Key(key);
            pending.Add(() => keyboard.Apply(k, down));
        }

        public static void SetMouseButton(string button, bool down)
        {
            ButtonControl b = Mouse.current.Button(button);
            pending.Add(() => b.Apply(down ? 1f : 0f));
        }

        /// <summary>Presses or releases a gamepad control by name; the first call connects the gamepad.</summary>
        public static void SetGamepad(string control, bool down)
        {
            Gamepad pad = Gamepad.current ?? new Gamepad();
            Action<bool> apply = pad.Control(control);
            Gamepad.current = pad;
            pending.Add(() => apply(down));
        }

        /// <summary>Presses or releases every input action created with that name.</summary>
        public static void SetAction(string actionName, bool down)
        {
            List<InputAction> actions = InputAction.all.Where(a => a.name == actionName).ToList();
            if (actions.Count == 0)
                throw new ArgumentException("unknown input action '" + actionName + "' (actions: " + string.Join(", ", InputAction.all.Select(a => a.name).Distinct()) + ")");
            pending.Add(() => actions.ForEach(a => a.Apply(down)));
        }

        /// <summary>A fresh run: everything released, the gamepad disconnected, the actions made before forgotten.</summary>
        public static void Reset()
        {
            pending.Clear();
            Keyboard.current = new Keyboard();
            Mouse.current = new Mouse();
            Gamepad.current = null;
            InputAction.all.Clear();
        }

        internal static void BeginFrame()
        {
            List<Action> changes = pending.ToList();
            pending.Clear();
            foreach (Action change in changes) change();
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl
    {
        float value;
        int pressFrame = -1, releaseFrame = -1;

        internal ButtonControl(string name) : base(name) { }

        public float ReadValue() => value;
        public bool isPressed => value >= 0.5f;
        public bool wasPressedThisFrame => pressFrame == Time.frameCount;
        public bool wasReleasedThisFrame => releaseFrame == Time.frameCount;

        internal void Apply(float newValue)
        {
            bool was = isPressed;
            value = newValue;
            if (!was && isPressed) pressFrame = Time.frameCount;
            else if (was && !isPressed) releaseFrame = Time.frameCount;
        }
    }

    public class KeyControl : ButtonControl { internal KeyControl(string name) : base(name) { } }
    public class AnyKeyControl : ButtonControl { internal AnyKeyControl() : base("anyKey") { } }

    public class Vector2Control : InputControl
    {
        internal Vector2 value;
        internal Vector2Control(string name) : base(name) { }
        public virtual Vector2 ReadValue() => value;
    }

    public class StickControl : Vector2Control { internal StickControl(string name) : base(name) { } }

    public class DpadControl : Vector2Control
    {
        public ButtonControl up { get; } = new ButtonControl("up");
        public ButtonControl down { get; } = new ButtonControl("down");
        public ButtonControl left { get; } = new ButtonControl("left");
        public ButtonControl right { get; } = new ButtonControl("right");
        internal DpadControl(string name) : base(name) { }
        public override Vector2 ReadValue() => new Vector2(right.ReadValue() - left.ReadValue(), up.ReadValue() - down.ReadValue());
    }
}

namespace UnityEngine
{
    public static partial class Engine
    {
        static partial void InputBeginFrame() => InputSystem.SimulatedInput.BeginFrame();
    }
}
