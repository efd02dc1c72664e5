// Stand-in for UnityEngine.Assertions (Unity engine core): the namespace the project imports; no assertion is called.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
