// Stand-in for the game engine's UI namespace, which NativeInApp.cs names in its usings; nothing in
// it is called.
namespace UnityEngine.UI
{
    internal static class NamespaceMarker { }
}
