// Stand-in for the game engine's UI and purchasing namespaces, which NativeInApp.cs names in its
// usings; nothing in them is called yet.
namespace UnityEngine.UI
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Purchasing
{
    internal static class NamespaceMarker { }
}
