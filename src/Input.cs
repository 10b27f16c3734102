/*
 * Turns touches or the left mouse button into virtual joystick state for on-screen pads. A
 * concrete subclass, chosen once by GetInputHandler, answers the per-touch queries.
 * VirtualPadUpdate gives each new touch to a free pad whose activation area holds it, moves that
 * pad's stick while the same finger stays down, and resets the pad when the finger lifts. GetData
 * copies one pad's direction and distance, together with the touch flags, into a PadData snapshot.
 * InitializeVirtualPad stores the pad array that most other pad methods read, and the static
 * settings are shared by every instance.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Core.Input
{
    public abstract class Input
    {
        /// <summary>
        /// Snapshot returned by GetData for one pad per call; direction and distance come from the
        /// pad, while the flags and the position come from the touch queries.
        /// </summary>
        public struct PadData
        {
            public float distance;
            public Vector2 direction;
            public bool isTouchDown;
            public bool isTouch;
            public bool isTouchUp;
            public bool isOverGUI;
            public Vector2 specificTouchPosition;
            public bool isDoubleTap;

            public PadData(float distance, Vector2 direction, bool isTouchDown, bool isTouch, bool isTouchUp, bool isOverGUI, Vector2 specificTouchPosition, bool isDoubleTap)
            {
                this.distance = distance;
                this.direction = direction;
                this.isTouchDown = isTouchDown;
                this.isTouch = isTouch;
                this.isTouchUp = isTouchUp;
                this.isOverGUI = isOverGUI;
                this.specificTouchPosition = specificTouchPosition;
                this.isDoubleTap = isDoubleTap;
            }
        }
        
        /// <summary>
        /// These settings are static, so every Input instance shares them; ToggleStaticVirtualPads
        /// rewrites staticVirtualPads.
        /// </summary>
        public static bool staticVirtualPads = false;
        /// <summary>
        /// Pad width and height in UI units; half of it is the stick radius in FollowTouch, so 160
        /// gives a radius of 80.
        /// </summary>
        public static float virtualPadSize = 160;
        public static bool hideDynamicPad = false;

        /// <summary>
        /// Touches whose screen y is below this many pixels are refused by the subclasses'
        /// touch-down and touch queries (in the standalone handler only outside the editor).
        /// </summary>
        public float blockBottom = 65;
        public bool isActive = true;
        /// <summary>
        /// Either isActive false or isBlocked true makes VirtualPadUpdate return at once; only
        /// Deactivate also clears the pads.
        /// </summary>
        public bool isBlocked;

        /// <summary>
        /// Shared lazily created instance; GetInputHandler creates MobileInput on a mobile platform
        /// and StandaloneInput elsewhere.
        /// </summary>
        private static Input Handler;

        /// <summary>
        /// Updated by the subclasses when a touch is accepted, and returned as a fallback position
        /// when a touch index is out of range.
        /// </summary>
        protected Vector2 lastTouchPosition = Vector2.zero;
        protected bool touchDown;
        
        /// <summary>
        /// Starting at MinValue makes the elapsed time on the first touch-down huge, so the first
        /// tap never counts as a double tap.
        /// </summary>
        private DateTime lastTouchTime = DateTime.MinValue;
        private double maxDoubleTapDelayInMilliseconds = 50;

        /// <summary>
        /// Assigned by InitializeVirtualPad; until then only StopVirtualPad tolerates it being
        /// null.
        /// </summary>
        public VirtualPad[] virtualPads;
        public abstract Vector2 touchPosition { get; }

        protected abstract bool GetTouchDown(int id);
        protected abstract bool GetTouch(int id);
        protected abstract bool GetTouchUp(int id);
        protected abstract bool IsOverGUI(int id);
        public abstract bool IsOverGUICast(int id);
        protected abstract Vector2 GetSpecificTouchPosition(int id);

        /// <summary>
        /// Creates the handler on the first call and returns that same object afterwards, so all
        /// callers share one pad state.
        /// </summary>
        public static Input GetInputHandler()
        {
            if (Handler == null)
                Handler = Application.isMobilePlatform ? new MobileInput() : new StandaloneInput();

            return Handler;
        }

        /// <summary>Generates PadData based on PadID</summary>
        /// <param name="padID"></param>
        public PadData GetData(int padID = 0)
        {
            // Rejects indices outside the array and returns a PadData with every field zero or
            // false.
            if (padID < 0 || virtualPads.Length <= padID)
            {
                Debug.LogError("Defaulting due to invalid virtual pad id.");
                return default;
            }

            var pad = virtualPads[padID];
            var isTouchDown = GetTouchDown(padID);
            // The double-tap check runs here and not in VirtualPadUpdate, so a tap is only seen if
            // GetData is called on the frame of the touch-down.
            var isDoubleTap = GetDoubleTap(isTouchDown);
            return new PadData(pad.Distance, pad.Direction, isTouchDown, GetTouch(padID), GetTouchUp(padID), IsOverGUI(padID),
                GetSpecificTouchPosition(padID), isDoubleTap);
        }

        /// <summary>Initializes the passed virtual pad objects and prepares them for input mapping</summary>
        public void InitializeVirtualPad(params VirtualPad[] pads)
        {
            virtualPads = pads;
            foreach (var pad in virtualPads)
            {
                pad.touchID = -1;
                // The local position is stored first because ToggleStaticVirtualPads below moves
                // each pad back to it; Reset and ResetVirtualPadPosition also return pads to it.
                pad.startPosition = pad.virtualPadUi.transform.localPosition;
                var padTransform = pad.virtualPadUi.transform as RectTransform;
                padTransform.sizeDelta = Vector2.one * virtualPadSize;

                // Only a dynamic, unlocked pad with hideDynamicPad set is switched on here; the
                // other pads keep their active state until the call below.
                if (staticVirtualPads || !hideDynamicPad || pad.isLocked) continue;
                pad.virtualPadUi.SetActive(true);
            }

            // Applies the current static setting: it sets visibility from that setting when
            // hideDynamicPad is on and puts the pads at their start positions.
            ToggleStaticVirtualPads(staticVirtualPads);
        }

        /// <summary>Hides all virtual pad objects</summary>
        public void HideAllPads()
        {
            foreach (var pad in virtualPads)
                pad.virtualPadUi.SetActive(false);
        }

        private int GetAmountOfTouches()
        {
            // The mouse counts as exactly one touch, with index 0.
            return this is MobileInput ? UnityEngine.Input.touchCount : 1;
        }

        private int GetFingerID(int touchID)
        {
            // Touch indices shift as fingers lift, so pads match on fingerId, which stays with one
            // finger; for the mouse the index serves as the id.
            return this is MobileInput ? UnityEngine.Input.GetTouch(touchID).fingerId : touchID;
        }

        /// <summary>Maps the current touches, or the left mouse button, onto the virtual pads</summary>
        public void VirtualPadUpdate()
        {
            if (!isActive || isBlocked)
                return;

            for (var touchID = 0; touchID < GetAmountOfTouches(); touchID++)
            {
                var fingerID = GetFingerID(touchID);
                var position = GetSpecificTouchPosition(touchID);
                var isTouchDown = GetTouchDown(touchID);
                // A new touch that starts over UI takes no pad.
                if (isTouchDown && !IsOverGUI(touchID))
                    TakeVirtualPad(touchID, fingerID, position);

                // A touch that just began also counts as held, so a pad taken on this frame is
                // updated straight away.
                var isTouch = isTouchDown || GetTouch(touchID);
                var isTouchUp = GetTouchUp(touchID);
                foreach (var pad in virtualPads)
                {
                    // Only the pad owned by this finger reacts; a pad with touchID -1 is free.
                    if (pad.touchID == -1 || pad.fingerID != fingerID) continue;
                    if (isTouch)
                        FollowTouch(pad, touchID, position);
                    else if (isTouchUp)
                        ReleaseVirtualPad(pad);
                }
            }
        }

        /// <summary>Gives the touch to the first free pad whose activation area holds it</summary>
        private void TakeVirtualPad(int touchID, int fingerID, Vector2 position)
        {
            // Pixel position is divided by screen size so it can be tested against activationRect
            // in 0..1 units; for example (480, 270) on a 1920x1080 screen becomes (0.25, 0.25),
            // inside the default rect covering the lower left quarter.
            var screenPosition = new Vector2(position.x / Screen.width, position.y / Screen.height);
            foreach (var pad in virtualPads)
            {
                // Pads are tried in array order and taken pads are skipped, so where activation
                // areas overlap the earliest free pad wins.
                if (pad.touchID != -1 || !pad.activationRect.Contains(screenPosition)) continue;
                pad.touchID = touchID;
                pad.fingerID = fingerID;

                // A dynamic pad appears where the touch begins; a static pad stays where it is.
                if (!staticVirtualPads && !pad.isLocked)
                {
                    pad.virtualPadUi.transform.position = position;
                    if (hideDynamicPad && !pad.isHidden)
                        pad.virtualPadUi.SetActive(true);
                }
                return;
            }
        }

        /// <summary>Moves the pad's stick towards the touch and sets its direction and distance</summary>
        private void FollowTouch(VirtualPad pad, int touchID, Vector2 position)
        {
            // The index of a touch shifts when another finger lifts.
            pad.touchID = touchID;
            var offset = position - (Vector2)pad.virtualPadUi.transform.position;
            var radius = virtualPadSize / 2;
            // The offset is in screen pixels from the pad centre and the length is clamped to the
            // radius: with radius 80, an offset of (40, 30) gives length 50 and distance 0.625,
            // while (120, 0) gives length 80 and distance 1.
            var length = Math.Min(offset.magnitude, radius);
            var towardsTouch = offset.normalized;
            pad.virtualStick.localPosition = towardsTouch * length;
            pad.distance = length / radius;

            var direction = pad.isInverted ? towardsTouch * -1 : towardsTouch;
            // Snapping zeroes a small axis and renormalises, so with threshold 0.1 a direction of
            // (0.05, 0.999) becomes (0, 1); a zero offset leaves the direction at zero.
            if (pad.snapValues)
            {
                if (Math.Abs(direction.x) < pad.snapValueThreshold) direction.x = 0;
                if (Math.Abs(direction.y) < pad.snapValueThreshold) direction.y = 0;
                direction = direction.normalized;
            }
            pad.direction = direction;
        }

        /// <summary>Resets the pad and hides it again when it is dynamic</summary>
        private void ReleaseVirtualPad(VirtualPad pad)
        {
            pad.Reset();
            // Only dynamic, unlocked pads are hidden on release, and only when hideDynamicPad is
            // set; the others stay visible at their start position.
            if (staticVirtualPads || !hideDynamicPad || pad.isLocked) return;
            pad.virtualPadUi.SetActive(false);
        }

        /// <summary>Toggles every virtual pad that is not hidden or locked, does not apply to static pads.</summary>
        /// <param name="on"></param>
        public void ToggleVirtualPads(bool on)
        {
            foreach (var pad in virtualPads)
            {
                // Every pad loses its touch and output, even those whose visibility is left alone
                // below.
                pad.direction = Vector2.zero;
                pad.distance = 0;
                pad.touchID = -1;

                if (staticVirtualPads || pad.isLocked) continue;
                // Turning on skips pads marked hidden by RenderVirtualPads, while turning off
                // hides every unlocked pad in dynamic mode.
                if (on && pad.isHidden) continue;
                pad.virtualPadUi.SetActive(on);
            }
        }

        /// <summary>Releases the touches of all virtual pads and hides dynamic pads</summary>
        public void StopVirtualPad()
        {
            if (virtualPads == null)
                return;

            foreach (var pad in virtualPads)
            {
                // Unlike ToggleVirtualPads, direction and distance are kept, so GetData still
                // reports the last values.
                pad.touchID = -1;

                // If virtual pad should not be static, pad should be hidden and pad itself is not locked we deative the pad and hide it from the user.
                if (staticVirtualPads || !hideDynamicPad || pad.isLocked) continue;
                pad.virtualPadUi.SetActive(false);
            }
        }

        /// <summary>Hides or shows a virtual pad depending on the on value.</summary>
        /// <param name="on"></param>
        public void RenderVirtualPads(bool on)
        {
            foreach (var pad in virtualPads)
            {
                // isHidden is recorded for every pad, locked ones included, so later
                // ToggleVirtualPads and ToggleStaticVirtualPads calls respect it.
                pad.isHidden = !on;

                if (pad.isLocked) continue;
                // Showing applies only in static mode, because dynamic pads are left for touches
                // to reveal; hiding applies to any unlocked pad.
                if (on && !staticVirtualPads) continue;

                pad.virtualPadUi.SetActive(on);
            }
        }

        /// <summary>Toggle whether the pads are static</summary>
        public void ToggleStaticVirtualPads(bool isStatic)
        {
            staticVirtualPads = isStatic;
            foreach (var pad in virtualPads)
            {
                if (!pad.isLocked)
                {
                    // A static-mode pad marked hidden keeps both its active state and its
                    // position.
                    if (isStatic && pad.isHidden)
                        continue;

                    if (hideDynamicPad)
                        pad.virtualPadUi.SetActive(isStatic);
                }

                // Apart from that skip, every pad, locked or not, returns to the position recorded
                // at initialization.
                pad.virtualPadUi.transform.localPosition = pad.startPosition;
            }
        }

        /// <summary>Deactivates the input, disables every virtual pad</summary>
        public void Deactivate()
        {
            // Clearing the pads first means no pad keeps a direction while updates are stopped.
            ToggleVirtualPads(false);
            isActive = false;
        }

        /// <summary>Activates the input</summary>
        public void Activate()
        {
            isActive = true;
        }

        /// <summary>Blocks the input</summary>
        public void Block()
        {
            isBlocked = true;
        }

        /// <summary>Unblocks the input</summary>
        public void Unblocked()
        {
            isBlocked = false;
        }

        /// <summary>Updates the virtual pads' UI size</summary>
        public void UpdateVirtualPadSize()
        {
            foreach (var pad in virtualPads)
            {
                var padTransform = pad.virtualPadUi.transform as RectTransform;
                padTransform.sizeDelta = Vector2.one * virtualPadSize;
            }
        }

        /// <summary>Moves the virtual pad with the given id to the given position</summary>
        public void SetVirtualPadPosition(int id, Vector2 position)
        {
            // Out-of-range ids are ignored silently, unlike GetData, which logs an error.
            if (id < 0 || id >= virtualPads.Length) return;
            
            virtualPads[id].virtualPadUi.transform.position = position;
        }

        /// <summary>Resets virtual pads without an active touch to their initial position</summary>
        public void ResetVirtualPadPosition(bool resetTouch = true)
        {
            foreach (var pad in virtualPads)
            {
                // With resetTouch false, a pad still held by a finger keeps its position and
                // stick, so only idle pads are recentred; direction is not cleared either way.
                if (resetTouch) pad.touchID = -1;
                if (pad.touchID != -1)
                    continue;

                pad.virtualPadUi.transform.localPosition = pad.startPosition;
                pad.virtualStick.transform.localPosition = Vector3.zero;
                pad.distance = 0;
            }
        }
        
        /// <summary>Checks if a pad has been doubletapped</summary>
        private bool GetDoubleTap(bool isTouchDown)
        {
            if (!isTouchDown)
                return false;

            DateTime now = DateTime.Now;
            // With the default 50 ms, touch-downs 30 ms apart give a double tap, and 80 ms apart
            // start a new window; the timestamp is shared by all pads.
            if ((now - lastTouchTime).TotalMilliseconds <= maxDoubleTapDelayInMilliseconds)
            {
                // Clearing the timestamp stops a third quick tap from counting as another double
                // tap.
                lastTouchTime = DateTime.MinValue;
                return true;
            }

            lastTouchTime = now;
            return false;
        }

        public void SetDoubleTapDelay(double delay)
        {
            maxDoubleTapDelayInMilliseconds = delay;
        }
    }

    /// <summary>
    /// Per-pad settings editable in the Unity inspector, plus runtime state that Input writes.
    /// </summary>
    [Serializable]
    public class VirtualPad
    {
        public GameObject virtualPadUi;
        public Transform virtualStick;
        /// <summary>
        /// Area in screen fractions (0..1, origin bottom left) where a touch may take this pad; the
        /// default is the lower left quarter.
        /// </summary>
        public Rect activationRect = new Rect(0, 0, .5f, .5f);
        public float snapValueThreshold = .1f;
        public bool isInverted;
        public bool snapValues;
        public bool isLocked;
        public bool isHidden;

        /// <summary>
        /// -1 marks a free pad; touchID is the current touch index, and fingerID is the id that
        /// matches it across frames.
        /// </summary>
        public int touchID = -1;
        public int fingerID = -1;

        /// <summary>
        /// Internal, so outside the assembly they are read only through Direction and Distance.
        /// </summary>
        internal Vector2 direction;
        internal float distance;
        internal Vector2 startPosition;

        public VirtualPad(GameObject padUiObject, Transform stick, Rect rect, bool isInverted)
        {
            virtualPadUi = padUiObject;
            virtualStick = stick;
            activationRect = rect;
            this.isInverted = isInverted;
        }

        public Vector2 Direction => direction;
        public float Distance => distance;

        /// <summary>
        /// Frees the pad, clears its output and puts pad and stick back at rest; visibility is left
        /// to the caller.
        /// </summary>
        public void Reset()
        {
            touchID = -1;
            fingerID = -1;
            direction = Vector2.zero;
            distance = 0;
            virtualPadUi.transform.localPosition = startPosition;
            virtualStick.transform.localPosition = Vector2.zero;
        }
    }
}
