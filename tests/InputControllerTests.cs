using UnityEngine;
using Xunit;

namespace Core.Input.Tests
{
    /// <summary>InputController as Unity runs it, and the handler it uses.</summary>
    public class InputControllerTests : UnityHost
    {
        [Fact]
        public void KeyboardDirectionIsNormalizedAndHidesThePads()
        {
            var pad = NewPad();
            var controller = StartController(pad);
            // Horizontal and Vertical at 1 give (1, 1), whose magnitude is about 1.414, so each
            // normalized component is 1 / 1.414 ≈ .7071.
            UnityEngine.Input.axes["Horizontal"] = 1;
            UnityEngine.Input.axes["Vertical"] = 1;

            var pressed = Frame(controller);
            Assert.Equal(.7071f, pressed.direction.x, 4);
            Assert.Equal(.7071f, pressed.direction.y, 4);
            // A direction appearing counts as a press only on its first frame: the same axes on
            // the next frame report no new touch-down. While the keyboard drives, the pad UI is
            // hidden.
            Assert.True(pressed.isTouchDown);
            Assert.False(pad.virtualPadUi.activeSelf);
            Assert.False(Frame(controller).isTouchDown);

            // Clearing drops both axes to 0, so the direction falls back to zero and the frame
            // reports a release and standing still.
            UnityEngine.Input.Clear();
            var released = Frame(controller);
            Assert.True(released.isTouchUp);
            Assert.True(released.IsStandingStill);
        }

        [Fact]
        public void UltimateAndPauseComeFromKeysButtonsAndTheUltimateAxisEdge()
        {
            var controller = StartController(NewPad());
            // Ultimate at .5 fires on the frame it rises from 0 but not on the next frame at the
            // same value, because the controller compares it with previousTrigger.
            UnityEngine.Input.axes["Ultimate"] = .5f;
            Assert.True(Frame(controller).isUltimate);
            Assert.False(Frame(controller).isUltimate);

            UnityEngine.Input.Clear();
            UnityEngine.Input.keysDown.Add(KeyCode.Space);
            Assert.True(Frame(controller).isUltimate);

            UnityEngine.Input.Clear();
            UnityEngine.Input.keysDown.Add(KeyCode.P);
            Assert.True(Frame(controller).isPause);

            UnityEngine.Input.Clear();
            UnityEngine.Input.buttonsDown.Add("Pause");
            var paused = Frame(controller);
            Assert.True(paused.isPause);
            // Pause alone leaves ultimate off, so the two flags come from separate inputs.
            Assert.False(paused.isUltimate);
        }

        [Fact]
        public void MouseDragMovesThePadFromPressToRelease()
        {
            var pad = NewPad();
            var controller = StartController(pad);

            // (200, 150) lies inside the lower left quarter (0..400 by 0..300 on the 800×600
            // screen), so the pad UI jumps from (100, 100) to the press point.
            Mouse(200, 150, down: true);
            Assert.True(Frame(controller).isTouchDown);
            Assert.Equal(new Vector2(200, 150), Position(pad.virtualPadUi.transform));

            // 60 pixels right of the press gives direction (1, 0) and a stick at (60, 0). Distance
            // is .75, which is 60 over 80, half the 160 virtualPadSize that UnityHost sets.
            Mouse(260, 150, held: true);
            Assert.Equal(new Vector2(1, 0), Frame(controller).direction);
            Assert.Equal(new Vector2(60, 0), Position(pad.virtualStick));
            Assert.Equal(.75f, pad.Distance);

            // On release the direction returns to zero, the pad frees its touch (touchID -1), and
            // both the UI and the stick go back to their rest positions.
            Mouse(260, 150, up: true);
            var released = Frame(controller);
            Assert.True(released.isTouchUp);
            Assert.Equal(Vector2.zero, released.direction);
            Assert.Equal(-1, pad.touchID);
            Assert.Equal(new Vector2(100, 100), Position(pad.virtualPadUi.transform));
            Assert.Equal(Vector2.zero, Position(pad.virtualStick));
        }

        [Fact]
        public void OneHandlerIsSharedMobileOnAMobilePlatform()
        {
            // Input and every InputController return one shared handler. ForgetHandler clears it,
            // so the next call reads isMobilePlatform again and creates a MobileInput.
            var handler = Input.GetInputHandler();
            Assert.IsType<StandaloneInput>(handler);
            Assert.Same(handler, Input.GetInputHandler());
            Assert.Same(handler, new InputController().GetInputHandler());

            ForgetHandler();
            Application.isMobilePlatform = true;
            Assert.IsType<MobileInput>(new InputController().GetInputHandler());
        }
    }
}
