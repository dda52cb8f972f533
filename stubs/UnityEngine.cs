// Stand-in for the engine's UnityEngine: the behaviour base class and the frame time, which the host
// sets each frame.
namespace UnityEngine
{
    public class MonoBehaviour
    {
    }

    public static class Time
    {
        public static float deltaTime;
    }
}
