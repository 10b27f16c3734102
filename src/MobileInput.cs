/*
 * Answers the Input touch queries from Unity's touch list, using each id as an index into it.
 * Out-of-range indices give false or the last accepted position. Touches below blockBottom are
 * refused, which also leaves lastTouchPosition unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Core.Input
{
    public class MobileInput : Input
    {
        /// <summary>
        /// With no touches, the last accepted position is reported.
        /// </summary>
        public override Vector2 touchPosition => UnityEngine.Input.touchCount > 0 ? UnityEngine.Input.touches[0].position : lastTouchPosition;

        protected override bool GetTouch(int id)
        {
            if (UnityEngine.Input.touchCount <= id || id < 0)
                return false;
            var touch = UnityEngine.Input.GetTouch(id);
            var check = touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary;
            
            if (check)
            {
                // A held touch below blockBottom returns false even though the finger is still
                // down.
                if (touch.position.y < blockBottom) return false;
                lastTouchPosition = touch.position;
            }
            return check;
        }

        protected override bool GetTouchDown(int id)
        {
            if (UnityEngine.Input.touchCount <= id || id < 0)
                return false;
            var touch = UnityEngine.Input.GetTouch(id);
            var check = touch.phase == TouchPhase.Began;
            
            if (check)
            {
                if (touch.position.y < blockBottom) return false;
                lastTouchPosition = touch.position;
            }
            return check;
        }

        protected override bool GetTouchUp(int id)
        {
            if (UnityEngine.Input.touchCount <= id || id < 0)
                return false;
            var touch = UnityEngine.Input.GetTouch(id);
            // Ended and Canceled both count as lifting, and no blockBottom check applies, so a pad
            // is released wherever the finger lifts.
            return touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended;
        }

        protected override bool IsOverGUI(int id)
        {
            if (EventSystem.current == null || UnityEngine.Input.touchCount <= id || id < 0)
                return false;
            // The check uses the finger id, which the event system expects for touches.
            return EventSystem.current.IsPointerOverGameObject(UnityEngine.Input.GetTouch(id).fingerId);
        }

        public override bool IsOverGUICast(int id)
        {
            // Raycasts through every registered raycaster at the touch position and counts any
            // hit, instead of relying on the event system's pointer tracking.
            var eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = GetSpecificTouchPosition(id);
            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            return results.Count > 0;
        }

        protected override Vector2 GetSpecificTouchPosition(int id)
        {
            // Out-of-range ids fall back to the last accepted touch position.
            return id >= UnityEngine.Input.touchCount || id < 0 ? lastTouchPosition : UnityEngine.Input.GetTouch(id).position;
        }
    }
}
