using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Core.Input.Tests
{
    /// <summary>The mouse and touch handlers, read through Input.GetData.</summary>
    public class PlatformInputTests : UnityHost
    {
        /// <summary>
        /// A new EventSystem each call leaves exactly one covered rectangle in place.
        /// </summary>
        private static void CoverWithGui(Rect rect)
        {
            EventSystem.current = new EventSystem();
            EventSystem.current.uiRects.Add(rect);
        }

        [Fact]
        public void MouseLeftButtonIsReadAboveTheBlockedStrip()
        {
            var input = new StandaloneInput();
            input.InitializeVirtualPad(NewPad());
            // A press at (300, 200) above the strip sets down and touch together on its first
            // frame and stores the press position.
            Mouse(300, 200, down: true);
            var down = input.GetData();
            Assert.True(down.isTouchDown && down.isTouch && !down.isTouchUp && !down.isOverGUI);
            Assert.Equal(new Vector2(300, 200), input.touchPosition);

            // At y 40 the press is blocked and sets neither down nor touch, yet the release at the
            // same spot is still reported.
            Mouse(300, 40, down: true);
            var blocked = input.GetData();
            Assert.False(blocked.isTouchDown || blocked.isTouch);
            Mouse(300, 40, up: true);
            Assert.True(input.GetData().isTouchUp);

            // The rectangle spans 250..350 by 150..250 and holds (300, 200), so the mouse counts
            // as over the GUI even with no button pressed.
            CoverWithGui(new Rect(250, 150, 100, 100));
            Mouse(300, 200);
            Assert.True(input.GetData().isOverGUI);
            Assert.True(input.IsOverGUICast(0));
        }

        [Fact]
        public void TouchPhasesAreReadAboveTheBlockedStrip()
        {
            var input = new MobileInput();
            input.InitializeVirtualPad(NewPad());
            // Began maps to down, Moved and Stationary to touch, and Ended and Canceled to up; the
            // up phases are reported even inside the strip.
            Touches(Touch(300, 200, TouchPhase.Began));
            Assert.True(input.GetData().isTouchDown);
            foreach (var phase in new[] { TouchPhase.Moved, TouchPhase.Stationary })
            {
                Touches(Touch(300, 200, phase));
                Assert.True(input.GetData().isTouch);
            }
            foreach (var phase in new[] { TouchPhase.Ended, TouchPhase.Canceled })
            {
                Touches(Touch(300, 40, phase));
                Assert.True(input.GetData().isTouchUp);
            }

            Touches(Touch(300, 40, TouchPhase.Began));
            Assert.False(input.GetData().isTouchDown);
            Touches(Touch(300, 40, TouchPhase.Moved));
            Assert.False(input.GetData().isTouch);
            // With no touches, both positions still read (300, 200): the presses at y 40 never
            // replaced the last position above the strip.
            Touches();
            Assert.Equal(new Vector2(300, 200), input.GetData().specificTouchPosition);
            Assert.Equal(new Vector2(300, 200), input.touchPosition);
        }

        [Fact]
        public void TouchOverGuiIsFoundByFingerIdAndByRaycast()
        {
            var input = new MobileInput();
            input.InitializeVirtualPad(NewPad());
            CoverWithGui(new Rect(250, 150, 100, 100));
            Touches(Touch(300, 200, TouchPhase.Began, 5), Touch(600, 500, TouchPhase.Began, 0));

            Assert.True(input.GetData().isOverGUI);
            Assert.True(input.IsOverGUICast(0));
            Assert.False(input.IsOverGUICast(1));
        }
    }
}
