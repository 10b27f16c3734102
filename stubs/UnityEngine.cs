// Stand-in for the Unity engine (UnityEngine), which these machines lack and no registry serves:
// only the members that the code of src/ calls, plus the state that the host (the example or a
// test) sets for the current frame. It renders nothing.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => new Vector3(0, 0, 0);
    }

    public record struct Rect(float x, float y, float width, float height)
    {
        public bool Contains(Vector2 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
    }

    public class GameObject
    {
        /// <summary>A RectTransform among the components gives the object a RectTransform.</summary>
        public GameObject(string name, params Type[] components)
        {
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;
    }

    /// <summary>
    /// No hierarchy: position and localPosition are one value, as for an object at the root of a
    /// screen-space canvas at the origin.
    /// </summary>
    public class Transform
    {
        public Vector3 position { get; set; }
        public Vector3 localPosition { get => position; set => position = value; }
        public Transform transform => this;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    public class MonoBehaviour
    {
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    /// <summary>Set by the host.</summary>
    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
    }

    /// <summary>Set by the host.</summary>
    public static class Application
    {
        public static bool isMobilePlatform { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public enum KeyCode
    {
        Space,
        P
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
        public int fingerId;
    }

    /// <summary>Answers from the state that the host sets for the current frame.</summary>
    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static readonly HashSet<string> buttonsDown = new HashSet<string>();
        public static Vector3 mousePosition;
        /// <summary>The left mouse button; a press counts as held on its first frame too.</summary>
        public static bool mouseButtonDown, mouseButtonHeld, mouseButtonUp;
        public static Touch[] touches = new Touch[0];

        /// <summary>Clears the frame's state: no axis, key, button, mouse press or touch.</summary>
        public static void Clear()
        {
            axes.Clear();
            keysDown.Clear();
            buttonsDown.Clear();
            mousePosition = Vector3.zero;
            mouseButtonDown = mouseButtonHeld = mouseButtonUp = false;
            touches = new Touch[0];
        }

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
        public static bool GetMouseButton(int button) => button == 0 && (mouseButtonHeld || mouseButtonDown);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseButtonDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseButtonUp;
    }
}
