// Stand-in for Unity's EventSystems (UnityEngine.EventSystems), part of the engine that these
// machines lack: the UI is a list of screen rectangles that the host sets.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; set; }

        /// <summary>The screen rectangles, in pixels, that the UI covers.</summary>
        public readonly List<Rect> uiRects = new List<Rect>();

        public bool IsPointerOverGameObject() => IsOverUi(UnityEngine.Input.mousePosition);

        /// <summary>Tests the touch whose fingerId is the pointer id.</summary>
        public bool IsPointerOverGameObject(int pointerId) =>
            System.Array.Exists(UnityEngine.Input.touches, touch => touch.fingerId == pointerId && IsOverUi(touch.position));

        /// <summary>Adds one result per UI rectangle that holds the event's position.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            foreach (var rect in uiRects)
                if (rect.Contains(eventData.position))
                    raycastResults.Add(new RaycastResult());
        }

        private bool IsOverUi(Vector2 position) => uiRects.Exists(rect => rect.Contains(position));
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
    }
}
