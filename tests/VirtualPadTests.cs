/*
 * Exercises the pad logic of the input handlers without the controller. Each test builds pads with
 * NewPad, passes them to InitializeVirtualPad, sets a frame of mouse or touch input and calls
 * VirtualPadUpdate itself. It then checks each pad's touchID, UI visibility and position, stick
 * offset, Direction and Distance. Pads keep their state between calls, so the order of frames
 * within a test matters. With virtualPadSize 160 the stick reaches at most 80 pixels, and Distance
 * is the offset over that radius.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Core.Input.Tests
{
    /// <summary>The pad snapshot, visibility, layout and on/off, and the rules by which Input.VirtualPadUpdate maps presses onto pads.</summary>
    public class VirtualPadTests : UnityHost
    {
        private static StandaloneInput Start(params VirtualPad[] pads)
        {
            var input = new StandaloneInput();
            input.InitializeVirtualPad(pads);
            return input;
        }

        [Fact]
        public void GetDataReportsThePadAndDoubleTapsWithinTheDelay()
        {
            var input = Start(NewPad());
            // A negative delay keeps the first press from counting as a double tap.
            input.SetDoubleTapDelay(-1);
            Mouse(200, 150, down: true);
            input.VirtualPadUpdate();
            Assert.False(input.GetData().isDoubleTap);

            Mouse(260, 150, held: true);
            input.VirtualPadUpdate();
            var held = input.GetData();
            // Distance .75 comes from the 60-pixel drag over the 80-pixel radius; the direction is
            // (1, 0) and the position is the held point (260, 150).
            Assert.Equal(new Input.PadData(.75f, new Vector2(1, 0), false, true, false, false, new Vector2(260, 150), false), held);

            // With a 5000 delay, a second press counts as a double tap even without a
            // VirtualPadUpdate call. Asking again reports false, so each double tap is reported
            // once.
            input.SetDoubleTapDelay(5000);
            Mouse(200, 150, down: true);
            Assert.True(input.GetData().isDoubleTap);
            Assert.False(input.GetData().isDoubleTap);

            // There is only one pad, so index 1 and index -1 both return the default PadData.
            Assert.Equal(default, input.GetData(1));
            Assert.Equal(default, input.GetData(-1));
        }

        [Fact]
        public void StaticPadsShowAndDynamicPadsHideWhenHideDynamicPadIsOn()
        {
            // Setting hideDynamicPad before InitializeVirtualPad makes the pad start hidden; it
            // shows only while pressed.
            Input.hideDynamicPad = true;
            var pad = NewPad();
            var input = Start(pad);
            Assert.False(pad.virtualPadUi.activeSelf);

            Mouse(200, 150, down: true);
            input.VirtualPadUpdate();
            Assert.True(pad.virtualPadUi.activeSelf);
            Mouse(200, 150, up: true);
            input.VirtualPadUpdate();
            Assert.False(pad.virtualPadUi.activeSelf);

            // Static pads stay visible and do not follow the press: the UI stays at (100, 100).
            // StopVirtualPad frees the touch but leaves the pad shown.
            input.ToggleStaticVirtualPads(true);
            Assert.True(pad.virtualPadUi.activeSelf);
            Mouse(200, 150, down: true);
            input.VirtualPadUpdate();
            Assert.Equal(new Vector2(100, 100), Position(pad.virtualPadUi.transform));
            input.StopVirtualPad();
            Assert.Equal(-1, pad.touchID);
            Assert.True(pad.virtualPadUi.activeSelf);

            // Back to dynamic, the pad hides at once and is hidden again after a press is stopped.
            input.ToggleStaticVirtualPads(false);
            Assert.False(pad.virtualPadUi.activeSelf);
            Mouse(200, 150, down: true);
            input.VirtualPadUpdate();
            input.StopVirtualPad();
            Assert.False(pad.virtualPadUi.activeSelf);
        }

        [Fact]
        public void HiddenAndLockedPadsKeepTheirVisibility()
        {
            var hidden = NewPad();
            var locked = NewPad(.5f);
            // The locked pad covers the right half, so the two pads do not overlap.
            locked.isLocked = true;
            var input = Start(hidden, locked);

            // RenderVirtualPads(false) hides only the unlocked pad. ToggleVirtualPads(true) does
            // not bring it back; RenderVirtualPads(true) does once static pads are on, and
            // ToggleVirtualPads(false) then leaves it shown. HideAllPads hides even the locked
            // pad.
            input.RenderVirtualPads(false);
            Assert.False(hidden.virtualPadUi.activeSelf);
            Assert.True(locked.virtualPadUi.activeSelf);
            input.ToggleVirtualPads(true);
            Assert.False(hidden.virtualPadUi.activeSelf);
            input.ToggleStaticVirtualPads(true);
            input.RenderVirtualPads(true);
            Assert.True(hidden.virtualPadUi.activeSelf);
            input.ToggleVirtualPads(false);
            Assert.True(hidden.virtualPadUi.activeSelf);

            input.HideAllPads();
            Assert.False(locked.virtualPadUi.activeSelf);
        }

        [Fact]
        public void LayoutResizesMovesAndResetsPads()
        {
            var pad = NewPad();
            var input = Start(pad);
            // Size 200 sets sizeDelta to (200, 200) and the radius to 100, so the 40-pixel drag
            // below gives Distance .4.
            Input.virtualPadSize = 200;
            input.UpdateVirtualPadSize();
            Assert.Equal(new Vector2(200, 200), ((RectTransform)pad.virtualPadUi.transform).sizeDelta);

            input.SetVirtualPadPosition(0, new Vector2(300, 50));
            // Index 1 has no pad; the call leaves pad 0 where index 0 put it.
            input.SetVirtualPadPosition(1, new Vector2(0, 0));
            Assert.Equal(new Vector2(300, 50), Position(pad.virtualPadUi.transform));

            Mouse(200, 150, down: true);
            input.VirtualPadUpdate();
            Mouse(240, 150, held: true);
            input.VirtualPadUpdate();
            // With false the drag survives (.4). The default call frees the touch, zeroes the
            // distance and returns the UI and the stick to their rest positions.
            input.ResetVirtualPadPosition(false);
            Assert.Equal(.4f, pad.Distance);
            input.ResetVirtualPadPosition();
            Assert.Equal(-1, pad.touchID);
            Assert.Equal(0, pad.Distance);
            Assert.Equal(new Vector2(100, 100), Position(pad.virtualPadUi.transform));
            Assert.Equal(Vector2.zero, Position(pad.virtualStick));
        }

        [Fact]
        public void DeactivatedOrBlockedInputMovesNoPad()
        {
            var pad = NewPad();
            var input = Start(pad);
            Mouse(200, 150, down: true);
            input.VirtualPadUpdate();
            // Deactivate releases and hides the pad, and while deactivated a press still held
            // takes no pad.
            input.Deactivate();
            Assert.Equal(-1, pad.touchID);
            Assert.False(pad.virtualPadUi.activeSelf);
            input.VirtualPadUpdate();
            Assert.Equal(-1, pad.touchID);

            input.Activate();
            // Block also stops pads from taking presses. After Unblocked, the same pressed mouse
            // takes the pad with touchID 0.
            input.Block();
            input.VirtualPadUpdate();
            Assert.Equal(-1, pad.touchID);
            input.Unblocked();
            input.VirtualPadUpdate();
            Assert.Equal(0, pad.touchID);
        }

        [Fact]
        public void PressesOutsideTheAreaInTheBlockedStripOrOverGuiTakeNoPad()
        {
            var pad = NewPad();
            var input = Start(pad);
            // (600, 150) lies right of the 400-pixel area; (200, 40) lies inside it but in the
            // blocked strip.
            foreach (var (x, y) in new[] { (600f, 150f), (200f, 40f) })
            {
                Mouse(x, y, down: true);
                input.VirtualPadUpdate();
                Assert.Equal(-1, pad.touchID);
            }

            EventSystem.current = new EventSystem();
            // The rectangle spans 150..250 by 100..200 and holds (200, 150), so a press inside the
            // pad area is still refused.
            EventSystem.current.uiRects.Add(new Rect(150, 100, 100, 100));
            Mouse(200, 150, down: true);
            input.VirtualPadUpdate();
            Assert.Equal(-1, pad.touchID);
        }

        [Fact]
        public void InvertedAndSnappedPadsBendTheDirectionAndTheStickStaysInTheRadius()
        {
            var pad = NewPad();
            pad.isInverted = true;
            pad.snapValues = true;
            var input = Start(pad);
            Mouse(200, 150, down: true);
            input.VirtualPadUpdate();
            // The drag offset is (100, 5). Inverting turns it leftward and snapping gives (-1, 0).
            // Its magnitude of about 100.1 exceeds 80, so Distance is 1 and the stick is clamped
            // to the 80-pixel radius.
            Mouse(300, 155, held: true);
            input.VirtualPadUpdate();

            Assert.Equal(new Vector2(-1, 0), pad.Direction);
            Assert.Equal(1, pad.Distance);
            Assert.Equal(80, Position(pad.virtualStick).magnitude, 4);
        }

        [Fact]
        public void EachTouchKeepsItsPadByFingerIdWhenAnotherLifts()
        {
            var left = NewPad();
            var right = NewPad(.5f);
            var input = new MobileInput();
            input.InitializeVirtualPad(left, right);

            // Finger 0 presses inside the left pad's area and finger 1 inside the right pad's
            // area, so each pad takes one touch.
            Touches(Touch(200, 150, TouchPhase.Began, 0), Touch(600, 150, TouchPhase.Began, 1));
            input.VirtualPadUpdate();
            Assert.Equal((0, 1), (left.touchID, right.touchID));

            // Finger 0 ending frees only the left pad, while finger 1 keeps moving the right one.
            Touches(Touch(200, 150, TouchPhase.Ended, 0), Touch(650, 150, TouchPhase.Moved, 1));
            input.VirtualPadUpdate();
            Assert.Equal(-1, left.touchID);

            // Finger 1 is now the only touch, at index 0; the right pad still follows it and its
            // touchID reads 0. The offset of 700 - 600 = 100 is clamped to 80, so the stick sits
            // at (80, 0).
            Touches(Touch(700, 150, TouchPhase.Moved, 1));
            input.VirtualPadUpdate();
            Assert.Equal(0, right.touchID);
            Assert.Equal(new Vector2(1, 0), right.Direction);
            Assert.Equal(new Vector2(80, 0), Position(right.virtualStick));
        }
    }
}
