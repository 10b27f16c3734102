using UnityEngine;
using UnityEngine.EventSystems;

namespace Core.Input
{
    public class StandaloneInput : Input
    {
        public override Vector2 touchPosition => UnityEngine.Input.mousePosition;

        protected override bool GetTouch(int id)
        {
#if !UNITY_EDITOR
                if (touchPosition.y < blockBottom) return false;
#endif
            lastTouchPosition = touchPosition;
            return UnityEngine.Input.GetMouseButton(id);
        }

        protected override bool GetTouchDown(int id)
        {
#if !UNITY_EDITOR
                if (touchPosition.y < blockBottom) return false;
#endif
            lastTouchPosition = touchPosition;
            return UnityEngine.Input.GetMouseButtonDown(id);
        }

        protected override bool GetTouchUp(int id)
        {
            return UnityEngine.Input.GetMouseButtonUp(id);
        }

        protected override bool IsOverGUI(int id)
        {
            return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        }

        public override bool IsOverGUICast(int id)
        {
            return IsOverGUI(id);
        }

        protected override Vector2 GetSpecificTouchPosition(int id)
        {
            return UnityEngine.Input.mousePosition;
        }
    }
}
