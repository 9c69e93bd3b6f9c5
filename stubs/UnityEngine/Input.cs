// Stand-in for Unity's Input System (devices, button controls, actions), UnityEvents and
// TextMeshPro: the host sets the device state before a frame, and "this frame" is the frame after.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Only these keys exist. Unity's Key enum starts with None, so the numeric value of every key
    /// here differs from Unity's.
    /// </summary>
    public enum Key { Space, Tab, Escape, LeftShift, W, A, S, D, F, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12 }

    public class ButtonControl
    {
        bool target, down, up;
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }
        public bool wasReleasedThisFrame { get; private set; }
        public float ReadValue() => isPressed ? 1 : 0;

        /// <summary>For the host: the button is held or let go from the next frame on.</summary>
        public void Set(bool pressed)
        {
            if (pressed && !target) down = true;
            if (!pressed && target) up = true;
            target = pressed;
        }

        internal void Tick()
        {
            wasPressedThisFrame = down;
            wasReleasedThisFrame = up;
            isPressed = target;
            down = up = false;
        }
    }

    public class Vector2Control
    {
        Vector2 value, next;
        readonly bool isDelta;
        internal Vector2Control(bool isDelta) { this.isDelta = isDelta; }
        public Vector2 ReadValue() => value;

        /// <summary>For the host: a position holds; a delta is added up for the next frame only.</summary>
        public void Set(Vector2 v) { if (isDelta) next += v; else value = next = v; }
        internal void Tick() { value = next; if (isDelta) next = Vector2.zero; }
        internal void EndFrame() { if (isDelta) value = Vector2.zero; }
    }

    public class Mouse
    {
        /// <summary>
        /// Always a device here, replaced only by InputSystem.Reset; in Unity, Mouse.current is
        /// null when no mouse is present.
        /// </summary>
        public static Mouse current { get; internal set; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control(false);
        public Vector2Control delta { get; } = new Vector2Control(true);
        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();
    }

    public class Keyboard
    {
        /// <summary>
        /// Always a device here; in Unity, Keyboard.current is null when no keyboard is present.
        /// </summary>
        public static Keyboard current { get; internal set; } = new Keyboard();
        readonly Dictionary<Key, ButtonControl> keys = Enum.GetValues<Key>().ToDictionary(k => k, k => new ButtonControl());
        public ButtonControl this[Key key] => keys[key];
        internal IEnumerable<ButtonControl> all => keys.Values;
        public ButtonControl wKey => keys[Key.W];
        public ButtonControl aKey => keys[Key.A];
        public ButtonControl sKey => keys[Key.S];
        public ButtonControl dKey => keys[Key.D];
        public ButtonControl fKey => keys[Key.F];
        /// <summary>
        /// Bound to the left shift key only; Unity's shiftKey also reacts to the right shift key.
        /// </summary>
        public ButtonControl shiftKey => keys[Key.LeftShift];
        public ButtonControl spaceKey => keys[Key.Space];
        public ButtonControl tabKey => keys[Key.Tab];
        public ButtonControl escapeKey => keys[Key.Escape];
        public ButtonControl f1Key => keys[Key.F1];
        public ButtonControl f2Key => keys[Key.F2];
        public ButtonControl f3Key => keys[Key.F3];
        public ButtonControl f4Key => keys[Key.F4];
        public ButtonControl f5Key => keys[Key.F5];
        public ButtonControl f6Key => keys[Key.F6];
        public ButtonControl f11Key => keys[Key.F11];
        public ButtonControl f12Key => keys[Key.F12];
    }

    /// <summary>A button action bound to one key, as "&lt;Keyboard&gt;/space".</summary>
    public class InputAction
    {
        readonly ButtonControl control;
        public string name { get; }
        public bool enabled { get; private set; }
        /// <summary>
        /// Only started and canceled exist; there is no performed event, which Unity's actions also
        /// raise.
        /// </summary>
        public event Action<CallbackContext> started, canceled;

        public InputAction(string name = null, string binding = null)
        {
            this.name = name;
            // Only the text after the first slash is read, as a key name in any letter case, so
            // the device part is ignored. A null binding throws NullReferenceException, and a name
            // that is not in Key throws ArgumentException. Unity accepts actions with no binding
            // or bound to other devices.
            control = Keyboard.current[Enum.Parse<Key>(binding.Substring(binding.IndexOf('/') + 1), true)];
            InputSystem.actions.Add(this);
        }

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        internal void Tick()
        {
            if (!enabled) return;
            if (control.wasPressedThisFrame) Fire(started);
            if (control.wasReleasedThisFrame) Fire(canceled);
        }

        void Fire(Action<CallbackContext> callbacks)
        {
            try { callbacks?.Invoke(new CallbackContext { action = this }); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public struct CallbackContext
        {
            public InputAction action { get; internal set; }
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }
        public static InputActionReference Create(InputAction action)
        {
            InputActionReference r = CreateInstance<InputActionReference>();
            r.action = action;
            return r;
        }
    }

    public static class InputSystem
    {
        internal static readonly List<InputAction> actions = new List<InputAction>();

        static IEnumerable<ButtonControl> Buttons => Keyboard.current.all.Concat(new[] { Mouse.current.leftButton, Mouse.current.rightButton });

        internal static void Reset()
        {
            actions.Clear();
            Mouse.current = new Mouse();
            Keyboard.current = new Keyboard();
        }

        public static void Update()
        {
            foreach (ButtonControl b in Buttons) b.Tick();
            Mouse.current.position.Tick();
            Mouse.current.delta.Tick();
            foreach (InputAction a in actions.ToArray()) a.Tick();
        }

        internal static void EndFrame() => Mouse.current.delta.EndFrame();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Component
    {
        public string text = "";
        public UnityEngine.Color color = UnityEngine.Color.white;
    }
}
