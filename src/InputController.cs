/*
 * Builds one InputData per frame and broadcasts it through a static event. Keyboard or controller
 * axes and buttons take priority: when any of them is active, the virtual pads are hidden and the
 * keyboard data is sent. Otherwise the shared Input handler updates its pads, and pad 0 is
 * converted instead. Awake registers the serialized pad and the double-tap delay before Start
 * activates the handler.
 */
using System;
using TeppichsTools.Creation;
using UnityEngine;

namespace Core.Input
{
    public class InputController : Monoton<InputController>
    {
        /// <summary>
        /// Passed to the handler only in Awake.
        /// </summary>
        [SerializeField] [Range(0, 5000)] private double maxDoubleTapDelayInMilliseconds = 50;
        [SerializeField] private VirtualPad virtualPad;

        /// <summary>Returns an instance of the input class</summary>
        private Input input = Input.GetInputHandler();

        // Input data derived by keyboard used for computer mouse and keyboard.
        private static Vector2 previousDirection = Vector2.zero;
        /// <summary>
        /// Previous-frame values that turn held axes into edge events; being static, they are
        /// shared by all controllers.
        /// </summary>
        private static float previousTrigger = 0f;

        /// <summary>
        /// Per-frame result sent to listeners; isUltimate and isPause are only set from keyboard or
        /// controller input.
        /// </summary>
        public class InputData
        {
            public Vector2 direction;
            public bool isTouchDown;
            public bool isTouchUp;
            public bool isUltimate;
            public bool isPause;

            /// <summary>Returns true if direction is set to 0,0 (no directional input)</summary>
            public bool IsStandingStill => direction == Vector2.zero;
        }

        /// <summary>
        /// Raised every frame, even when nothing is pressed, so listeners receive the idle state
        /// too.
        /// </summary>
        public static event Action<InputData> VirtualPadUpdate;

        private void Awake()
        {
            input.InitializeVirtualPad(virtualPad);
            input.SetDoubleTapDelay(maxDoubleTapDelayInMilliseconds);
        }

        private void Start()
        {
            input.Activate();
        }

        private void Update()
        {
            var data = GetInputDataFromKeyboard();
            // Any keyboard or controller activity wins, so the pads are neither updated nor read
            // on that frame.
            if (data.IsStandingStill && !data.isTouchDown && !data.isTouchUp && !data.isUltimate && !data.isPause)
            {
                input.VirtualPadUpdate();
                // Only direction and the touch flags carry over; ultimate and pause stay false for
                // pad input.
                data = PadDataToInputData(input.GetData());
            }
            else
            {
                // Hides every pad, locked or not, while the keyboard is in use; touch state and
                // pad output are left as they were.
                input.HideAllPads();
            }

            VirtualPadUpdate?.Invoke(data);
        }

        /// <summary>Converts pad data to input data</summary>
        private static InputData PadDataToInputData(Input.PadData padData)
        {
            return new InputData
            {
                direction = padData.direction,
                isTouchDown = padData.isTouchDown,
                isTouchUp = padData.isTouchUp,
            };
        }

        /// <summary>Converts keyboard input into input data</summary>
        private static InputData GetInputDataFromKeyboard()
        {
            // Normalising keeps diagonal input at unit length, so (1, 1) becomes about (0.71,
            // 0.71).
            var direction = new Vector2(UnityEngine.Input.GetAxisRaw("Horizontal"), UnityEngine.Input.GetAxisRaw("Vertical")).normalized;
            var trigger = UnityEngine.Input.GetAxis("Ultimate");

            // Touch-down fires on the frame the direction leaves zero: pressing right moves it
            // from (0, 0) to (1, 0) and gives true once, then false while the key is held.
            var isTouchDown = previousDirection == Vector2.zero && previousDirection != direction;
            // Touch-up fires on the frame the direction returns to zero.
            var isTouchUp = direction == Vector2.zero && previousDirection != direction;
            // The trigger axis counts only on the frame it leaves zero, like a button press.
            var isUltimate = UnityEngine.Input.GetKeyDown(KeyCode.Space) || (previousTrigger == 0 && trigger != 0);
            var isPause = UnityEngine.Input.GetButtonDown("Pause") || UnityEngine.Input.GetKeyDown(KeyCode.P);

            previousDirection = direction;
            previousTrigger = trigger;

            return new InputData
            {
                direction = direction,
                isTouchDown = isTouchDown,
                isTouchUp = isTouchUp,
                isUltimate = isUltimate,
                isPause = isPause
            };
        }

        /// <summary>Returns an instance of the InputController's input handler</summary>
        public Input GetInputHandler()
        {
            // Falls back to a new standalone handler if the field is null; that object is not the
            // shared one from Input.GetInputHandler.
            if (input == null)
                input = new StandaloneInput();

            return input;
        }
    }
}
