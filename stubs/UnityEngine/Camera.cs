// Stand-in for UnityEngine.Camera: the view of the scene from its GameObject's position. The console prints a
// camera moved off the origin (the view shifted, as a screenshake shifts it).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
    }
}
