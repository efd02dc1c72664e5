// Stand-in for VContainer (dependency-injection library): the namespace only; MakeAutoPlayView imports it and calls nothing in it.
namespace VContainer
{
    // A namespace of a referenced assembly exists only through a type in it.
    internal static class NamespaceMarker
    {
    }
}
