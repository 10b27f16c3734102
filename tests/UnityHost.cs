using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The stand-in's input state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Input.Tests
{
    /// <summary>Plays Unity's part: every test starts with a new scene and no input.</summary>
    public abstract class UnityHost
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private static InputController.InputData received;

        static UnityHost()
        {
            InputController.VirtualPadUpdate += data => received = data;
        }

        protected UnityHost()
        {
            UnityEngine.Input.Clear();
            Screen.width = 800;
            Screen.height = 600;
            Application.isMobilePlatform = false;
            EventSystem.current = null;
            Input.staticVirtualPads = false;
            Input.hideDynamicPad = false;
            Input.virtualPadSize = 160;
            ForgetHandler();
            typeof(InputController).GetField("previousDirection", Private).SetValue(null, Vector2.zero);
            typeof(InputController).GetField("previousTrigger", Private).SetValue(null, 0f);
        }

        /// <summary>Drops the shared input handler, so that the next GetInputHandler creates one.</summary>
        protected static void ForgetHandler()
        {
            typeof(Input).GetField("Handler", Private).SetValue(null, null);
        }

        /// <summary>A pad whose UI stands at (100, 100), taking presses in the lower left quarter.</summary>
        protected static VirtualPad NewPad(float left = 0)
        {
            var ui = new GameObject("VirtualPad", typeof(RectTransform));
            ui.transform.position = new Vector2(100 + left * Screen.width, 100);
            return new VirtualPad(ui, new GameObject("VirtualStick").transform, new Rect(left, 0, .5f, .5f), false);
        }

        /// <summary>Loads the scene's pad into a new InputController and calls Awake and Start.</summary>
        protected static InputController StartController(VirtualPad pad)
        {
            var controller = new InputController();
            typeof(InputController).GetField("virtualPad", Private).SetValue(controller, pad);
            typeof(InputController).GetMethod("Awake", Private).Invoke(controller, null);
            typeof(InputController).GetMethod("Start", Private).Invoke(controller, null);
            return controller;
        }

        /// <summary>Runs one frame of the controller and returns what its listeners received.</summary>
        protected static InputController.InputData Frame(InputController controller)
        {
            received = null;
            typeof(InputController).GetMethod("Update", Private).Invoke(controller, null);
            return received;
        }

        /// <summary>Sets this frame's input to the mouse alone.</summary>
        protected static void Mouse(float x, float y, bool down = false, bool held = false, bool up = false)
        {
            UnityEngine.Input.Clear();
            UnityEngine.Input.mousePosition = new Vector2(x, y);
            UnityEngine.Input.mouseButtonDown = down;
            UnityEngine.Input.mouseButtonHeld = held;
            UnityEngine.Input.mouseButtonUp = up;
        }

        /// <summary>Sets this frame's input to these touches, in this order.</summary>
        protected static void Touches(params Touch[] touches)
        {
            UnityEngine.Input.Clear();
            UnityEngine.Input.touches = touches;
        }

        protected static Touch Touch(float x, float y, TouchPhase phase, int fingerId = 0)
        {
            return new Touch { position = new Vector2(x, y), phase = phase, fingerId = fingerId };
        }

        protected static Vector2 Position(Transform transform) => transform.position;
    }
}
