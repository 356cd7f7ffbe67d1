// Stand-in for UnityEngine.Input: the mouse position that the console's clicks and hovers move, the keys
// that its `key` command presses, and no touches.
namespace UnityEngine
{
    public enum KeyCode
    {
        I
    }

    public enum TouchPhase
    {
        Began, Stationary, Ended
    }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }

        public static int touchCount => 0;

        public static Touch GetTouch(int index) => throw new System.ArgumentException("Index out of bounds.");

        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
    }
}
