// Stand-in for UnityEngine (Unity engine core): Event, the immediate-mode GUI event; the project only creates instances.
namespace UnityEngine
{
    public sealed class Event
    {
    }
}
