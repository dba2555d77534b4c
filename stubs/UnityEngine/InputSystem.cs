// Stand-in for the Unity engine (UnityEngine.InputSystem: Keyboard, Mouse, Touchscreen, controls, UI input module): headless, no renderer. Not Unity's code.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    // Press() sets wasPressedThisFrame until the end of the next Engine.Frame.
    public class ButtonControl
    {
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }

        public void Press()
        {
            if (!isPressed)
            {
                wasPressedThisFrame = true;
            }
            isPressed = true;
        }

        public void Release() => isPressed = false;

        internal void EndFrame() => wasPressedThisFrame = false;
    }

    public class KeyControl : ButtonControl
    {
    }

    public class Vector2Control
    {
        private Vector2 value;

        public Vector2 ReadValue() => value;

        public void Set(Vector2 value) => this.value = value;
    }

    public class TouchControl
    {
        public ButtonControl press { get; } = new ButtonControl();
        public Vector2Control position { get; } = new Vector2Control();
    }
}

namespace UnityEngine.InputSystem
{
    public class Keyboard
    {
        private readonly List<KeyControl> keys = new List<KeyControl>();

        /// <summary>
        /// Only these ten keys exist here, whereas Unity's Keyboard has a key control for every
        /// key.
        /// </summary>
        public Keyboard()
        {
            escapeKey = Key();
            spaceKey = Key();
            rKey = Key();
            dKey = Key();
            digit1Key = Key();
            digit2Key = Key();
            digit3Key = Key();
            digit4Key = Key();
            digit5Key = Key();
            digit6Key = Key();
        }

        public static Keyboard current { get; set; } = new Keyboard();

        public KeyControl escapeKey { get; }
        public KeyControl spaceKey { get; }
        public KeyControl rKey { get; }
        public KeyControl dKey { get; }
        public KeyControl digit1Key { get; }
        public KeyControl digit2Key { get; }
        public KeyControl digit3Key { get; }
        public KeyControl digit4Key { get; }
        public KeyControl digit5Key { get; }
        public KeyControl digit6Key { get; }

        private KeyControl Key()
        {
            var k = new KeyControl();
            keys.Add(k);
            return k;
        }

        internal void EndFrame() => keys.ForEach(k => k.EndFrame());
    }

    public class Mouse
    {
        /// <summary>
        /// Here any code can assign Mouse.current, whereas in Unity's Input System the system sets
        /// it when a mouse is added or used.
        /// </summary>
        public static Mouse current { get; set; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl();

        internal void EndFrame() => leftButton.EndFrame();
    }

    public class Touchscreen
    {
        public static Touchscreen current { get; set; }

        public TouchControl primaryTouch { get; } = new TouchControl();

        internal void EndFrame() => primaryTouch.press.EndFrame();
    }
}

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
    }
}
